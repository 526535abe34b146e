using UnityEngine;

/// <summary>
/// Its renderer is hidden at play time while the object itself stays.
/// </summary>
public class SunBlocker : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (renderer != null)
			renderer.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
