using UnityEngine;




/// <summary>
/// Sign for stops without a BusStop component. Start subscribes to the per-instance events of each
/// such StopSituation. The sign animates in when the bus touches a stop and out when it leaves or
/// drives in. Touching the sign asks the current situation to drive the bus in, at most once per
/// situation.
/// </summary>
public class NormalStopSign : MonoBehaviour {
	
	private State state;
	
	enum State {
		In,
		Out
	}
	
	
	
	public Animation animation;
	
	public AnimationClip inClip;
	
	public AnimationClip outClip;
	
	
	private StopSituation currentStopSituation;
	
	private bool clicked;
	
	private Bus bus;
	
	
	void Start() {
		bus = Bus.GetInstance();

		// Only situations that exist when Start runs are subscribed.
		StopSituation[] stopSituations = UnityObjectHelper.FindObjectsByType<StopSituation>();
		
		foreach (StopSituation stopSituation in stopSituations) {
			if (stopSituation.GetComponent<BusStop>() == null) {
				stopSituation.onBusTouch += OnBusTouch;
				stopSituation.onBusLeave += OnBusLeave;
				stopSituation.onBusDrivingIn += OnBusDrivingIn;
			}
		}
		
		animation.RemoveClip(inClip);
		animation.RemoveClip(outClip);
		
		animation.AddClip(inClip, inClip.name);
		animation.AddClip(outClip, outClip.name);
		
		AnimationHelper.SetToPercentage(animation, 0);
		
		state = State.Out;

	}
	
	
	
	void OnTouch(UnityInputDetectorTouch touch) {
		Debug.Log("click " + clicked + " " + currentStopSituation);
		// clicked is cleared on each bus touch, and currentStopSituation is null after a leave, so
		// touches between stops do nothing.
		if (!clicked && currentStopSituation != null) {
			clicked = true;
			currentStopSituation.DriveInBus();
		}
	}
	
	void OnBusTouch(StopSituation situation) {
        clicked = false;

        currentStopSituation = situation;
        TryAnimate(true);
	}
	
	void OnBusLeave(StopSituation situation) {
		currentStopSituation = null;
		TryAnimate(false);
	}
	
	void OnBusDrivingIn(StopSituation situation) {
		TryAnimate(false);
	}
	
	private void TryAnimate(bool animateIn) {
		
		// Repeated requests for the current state are ignored, so the clip is not restarted.
		if (animateIn && state == State.In) {
			return;
		}
		
		if (!animateIn && state == State.Out) {
			return;
		}
		
		state = animateIn ? State.In : State.Out;
        // PlayMode.StopAll stops the opposite clip before this one plays.
        animation.Play(animateIn ? inClip.name : outClip.name, PlayMode.StopAll);
	}
	
	
	void Update() {
	}
}
