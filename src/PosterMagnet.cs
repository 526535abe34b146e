using UnityEngine;

public class PosterMagnet : DispatchingMonoBehaviour {
	
	Drag drag;
	Vector3 initialPosition;
	
	float distanceFromInitialPosition;
	
	int fingerid = -1;
	
	// Use this for initialization
	void Start () {
		initialPosition = transform.position;
		drag = GetComponent<Drag>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTouch( UnityInputDetectorTouch touch ){
		// The finger is remembered so that only its release dispatches TearPaper.
		fingerid = touch.fingerId;
		DispatchMessage( "OnHoldPaper", null );
	}
	
	void OnDrag(){
		distanceFromInitialPosition = Vector3.Distance( initialPosition, transform.position );
	}
	
	void OnTouchReleaseAnywhere( UnityInputDetectorTouch touch ){
		// fingerid is cleared so that only the release of the holding finger dispatches TearPaper.
		if( fingerid == touch.fingerId ){
			fingerid = -1;
			DispatchMessage( "TearPaper", null );
		}
	}
	
	public float DistanceFromInitialPosition{
		get{ return distanceFromInitialPosition; }
	}
	
	/// <summary>
	/// Stops the drag, puts the poster back and sets the distance to zero before the handler is
	/// told to release.
	/// </summary>
	public void SetToInitialPosition(){
		StopDragging();
		transform.position = initialPosition;
		distanceFromInitialPosition = 0;
		DispatchMessage( "OnReleasePaper", null );
	}
	
	public void StopDragging(){
		drag.StopDragging();
	}
	
	public void Activate(){
		collider.enabled = true;
	}
	
	public void Deactivate(){
		collider.enabled = false;
	}
}
