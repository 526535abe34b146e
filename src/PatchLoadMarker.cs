/*
 * A hidden trigger that raises onTrigger when a collider with a Bus component enters heading
 * within 90 degrees of the marker's forward.
 */
using UnityEngine;

public class PatchLoadMarker : MonoBehaviour {

	public event OnTrigger onTrigger;

	[SerializeField]
	private EntryMarker attachPoint;

	// Use this for initialization
	void Start () {
		renderer.enabled = false;
	}
	
	public EntryMarker GetAttachPoint () {
		return attachPoint;
	}

	void OnTriggerEnter (Collider c) {

		if (c.GetComponent<Bus>() == null)
			return;

		if (Vector3.Angle(c.transform.forward, this.transform.forward) < 90 && onTrigger != null)
			onTrigger(this);

	}
}
