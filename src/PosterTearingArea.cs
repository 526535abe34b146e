using UnityEngine;

public class PosterTearingArea : DispatchingMonoBehaviour {
	
	Vector3 initialPosition;
	float distanceFromInitialPosition;
	
	int fingerid = -1;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTouch( UnityInputDetectorTouch touch ){
		// The finger is tracked so that only its moves and its release affect the tear.
		fingerid = touch.fingerId;
		DispatchMessage( "OnHoldPaper", null );
	}
	
	void OnTouchMove( UnityInputDetectorTouch touch ){
		if( fingerid == touch.fingerId ){
			DispatchMessage( "OnHoldPaper", null );
		}
	}
	
	void OnTouchReleaseAnywhere( UnityInputDetectorTouch touch ){
		if( fingerid == touch.fingerId ){
			// fingerid is cleared before dispatching so one release tears only once.
			fingerid = -1;
			DispatchMessage( "TearPaper", null );
		}
	}
	
	void OnTouchMoveAnywhere( UnityInputDetectorTouch touch ){
		// A move with no source object ends tracking. More than 0.5 units from the area tears the
		// poster; for example 0.6 tears and 0.3 releases it. The touch is seen at the area's depth.
		if( fingerid != -1 && touch.source == null ){
			fingerid = -1;
			Vector3 screen = Camera.mainCamera.WorldToScreenPoint( transform.position );
			Vector3 position = Camera.mainCamera.ScreenToWorldPoint( new Vector3( touch.position.x, touch.position.y, screen.z ) );
			distanceFromInitialPosition = Vector3.Distance( transform.position, position );
			if( distanceFromInitialPosition > 0.5f ){
				DispatchMessage( "TearPaper", null );
			}
			else{
				DispatchMessage( "OnReleasePaper", null );
			}
		}
	}
	
	public void Activate(){
		collider.enabled = true;
	}
	
	public void Deactivate(){
		collider.enabled = false;
	}
}
