/*
 * Plays the poster tearing animation in response to hold, release and tear messages from the
 * tearing area. TearPaper runs once per tear: it dispatches OnStartTearPaper and plays the sound
 * and animation. After the clip's length, NotifyAnimationCompletion clears the flags, returns to
 * the idle clip and dispatches OnTearingPaper.
 */
using UnityEngine;

public class PosterAnimationHandler : DispatchingMonoBehaviour {
	
	const float DRAGGING_THRESHOLD = 0.5f;
	
	PosterTearingArea area;
	
	bool tearing;
	bool reseting;
	bool teared;
	
	AudioSource paperSound;
	
	void Awake(){
		area = GetComponentInChildren<PosterTearingArea>();
		area.AddEventListener( gameObject );
		
		paperSound = transform.Find("SoundPaper").audio;
	}	
	
	void Start () {
	
	}
	
	public void ActivateTearingPaper(){
		area.Activate();
	}
	
	public void DeactivateTearingPaper(){
		area.Deactivate();
	}
	
	void Update () {
	
	}
	
	void TearPaper(){
		if( !teared ){
			DispatchMessage( "OnStartTearPaper", null );
			
			teared = true;
			
			paperSound.Play();
			animation.Play();
			Invoke("NotifyAnimationCompletion", animation.clip.length);
			
			reseting = true;
		}
	}
	
	void OnHoldPaper(){
		tearing = true;
		// Holding switches to the tear clip and freezes it at its first frame.
		animation.clip = animation["tear"].clip;
		AnimationHelper.SetToPercentage( animation, 0);
	}
	
	void OnReleasePaper(){
		// Once TearPaper has set reseting, a release no longer returns to the idle clip until
		// NotifyAnimationCompletion clears it.
		if( !reseting ){
			tearing = false;
			animation.clip = animation["tear_idle"].clip;
			animation.Play();
		}
	}
	
	void NotifyAnimationCompletion(){
		tearing = false;
		teared = false;
		reseting = false;
		animation.clip = animation["tear_idle"].clip;
		animation.Play();
		
		DispatchMessage("OnTearingPaper", null);
	}
}
