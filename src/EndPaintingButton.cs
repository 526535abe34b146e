/*
 * A button that ends the painting. On touch it plays a punch-scale effect and dispatches
 * OnEndProcessCalled with itself. Show and Hide slide it 2 units along x and track isShown, so
 * repeated calls don't stack moves. While shake is activated, its animation plays once no finger
 * has moved for over INACTIVE_THRESHOLD seconds, and it stops when a finger moves again.
 */
using UnityEngine;

public class EndPaintingButton : DispatchingMonoBehaviour {
	
	const float INACTIVE_THRESHOLD = 0.5f;
	
	bool isShown = false;
	bool shakeActivated = false;
	
	float timeInactive = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// AssertTouchMoving returns true while any touch is in the Moved phase, so idle time
		// only builds up when nothing is being dragged.
		if( shakeActivated && !AssertTouchMoving() ){
			timeInactive += Time.deltaTime;
			if( timeInactive > INACTIVE_THRESHOLD && !animation.isPlaying ){
				animation.Play();
			}
		}
		else{
			// Any touch movement, or turning shake off, stops the animation and restarts the idle
			// count.
			if( animation.isPlaying ){
				animation.Stop();
			}
			
			timeInactive = 0;
		}
	}
	
	void OnTouch( UnityInputDetectorTouch touch ){
		Animate();
		DispatchMessage( "OnEndProcessCalled", this );
	}
	
	public void Show(){
		if( !isShown ){
			iTweenParams tween = new iTweenParams();
			tween.time = 0.5f;
			tween.amount = new Vector3( 2, 0, 0 );
			
			iTween.MoveAdd( gameObject, tween.ToHash() );
			isShown = true;
		}
	}
	
	public void Hide(){
		if( isShown ){
			iTweenParams tween = new iTweenParams();
			tween.time = 0.5f;
			tween.amount = new Vector3( -2, 0, 0 );
			
			iTween.MoveAdd( gameObject, tween.ToHash() );
			isShown = false;
		}
	}
	
	public void Activate(){
		// Activate and Deactivate only toggle the collider; visibility is handled separately by
		// Show and Hide.
		collider.enabled = true;
	}
	
	public void Deactivate(){
		collider.enabled = false;
	}
	
	public void ActivateShakeOnDraw(){
		shakeActivated = true;
	}
	
	public void DeactivateShakeOnDraw(){
		shakeActivated = false;
	}
	
	void Animate(){
		iTweenParams tween = new iTweenParams();
		tween.amount = new Vector3(2.0f, 3f, 2f);
		tween.time = 2.0f;
		iTween.PunchScale(gameObject, tween.ToHash());
	}
	
	bool AssertTouchMoving(){
		for( int i = 0; i < Input.touches.Length; ++i ){
			if( Input.touches[i].phase == TouchPhase.Moved ){
				return true;
			}
		}
		return false;
	}
}
