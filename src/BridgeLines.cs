using UnityEngine;

/// <summary>
/// Keeps this transform at the hinge point and turns it towards the look-at point,
/// also while editing.
/// </summary>
[ExecuteInEditMode]
public class BridgeLines : MonoBehaviour {

	public Transform hingePoint;
	public Transform lookAtPoint;

    Transform ownTransform;

	// Use this for initialization
	void Start () {
        ownTransform = this.transform;
	}
	
	// Update is called once per frame
	void Update () {
        // With ExecuteInEditMode this also runs in the editor, and both transforms must be
        // assigned or every frame throws.
        ownTransform.position = hingePoint.position;
        ownTransform.LookAt(lookAtPoint);
	}
}
