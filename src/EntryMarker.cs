/*
 * Trigger that reports the bus passing through it, at most once until Reset. The bus's heading
 * against the marker's forward decides whether this marker's delegates and the static any-marker
 * delegates hear an enter or an exit.
 */
using UnityEngine;

public class EntryMarker : MonoBehaviour {
	
	public delegate void OnBusEnter(EntryMarker marker);
	public delegate void OnBusExit(EntryMarker marker);

	public static EntryMarker.OnBusEnter onBusEnterAny = null;
	public static OnBusExit onBusExitAny;

	public OnBusEnter onBusEnter;
	public OnBusExit onBusExit;
	
	private Transform busTransform;
	private Transform ownTransform;

	private int startFrameCount;

	[SerializeField]
	private SpeedBump speedBump;

	public bool dispatchedEvent;


	private float enterTime = float.NegativeInfinity;

	private static int markerCount;

	void Start() {
		markerCount++;
		name = "EntryMarker " + markerCount;
		ownTransform = transform;
		busTransform = Bus.GetInstance().GetTransform();
		GetComponentInChildren<Renderer>().enabled = false;
		startFrameCount = Time.renderedFrameCount;
	}

	void Update () {
	}

	public void ToggleSpeedBump(bool on) {
		speedBump.Toggle(on);
	}

	public Transform GetTransform() {
		return ownTransform;
	}

	void OnDrawGizmos() {
		Debug.DrawLine(transform.position, transform.position + Vector3.one * 20, Color.magenta);
	}

	void OnTriggerEnter(Collider c) {

		if (dispatchedEvent) {
			return;
		}
	

		// Contacts in the first five rendered frames after Start are ignored. If Start ran at
		// frame 100, a contact at frame 103 does nothing.
		if (Time.renderedFrameCount - startFrameCount < 5) {
			return;
		}

		if (c.transform == busTransform) {
			float angle = Vector3.Angle(ownTransform.forward, busTransform.forward);
			// Over 90 degrees means the bus faces against the marker's forward, which counts as
			// entering: 180 is an enter and 0 is an exit.
			if (angle > 90) {
				enterTime = Time.time;
				if (onBusEnter != null) {
					onBusEnter(this);
				}
				if (onBusEnterAny != null) {
					onBusEnterAny(this);
				}
				dispatchedEvent = true;
				return;
			}

			if (Time.time - enterTime <= 3) {
				Debug.LogError("Quick enter exit?");
			}
			
			if (onBusExit != null) {
				onBusExit(this);
			}
			if (onBusExitAny != null) {
				onBusExitAny(this);
			}
			dispatchedEvent = true;
		}
	}
	
	public void Reset() {
		Debug.Log("RESET " + name);
		dispatchedEvent = false;

		// Switching the collider off and on makes its trigger contacts register afresh, so a bus
		// still inside can raise OnTriggerEnter again after the reset.
		collider.enabled = false;
		collider.enabled = true;
	}

	void OnTriggerExit(Collider c) {
		if (dispatchedEvent) {
			return;
		}
		float angle = Vector3.Angle(ownTransform.forward, busTransform.forward);
		
	}


	void OnDestroy() {
		// The static delegates are shared, so destroying any one marker clears them for every
		// marker.
		onBusEnterAny = null;
		onBusExitAny = null;
	}
	
}
