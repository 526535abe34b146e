/*
 * Animates the pop-up sign for stops of one kind: it folds in with a blinking light when the bus
 * touches a matching stop situation, and a touch on the sign then drives the bus into that
 * situation once. Driving in or leaving folds it out again, with the faces showing happy or sad.
 * The state field keeps a clip from replaying when the sign is already in place.
 */
using UnityEngine;

public class BusStopSign : MonoBehaviour {

    State state = State.Out;

	public new Animation animation;

	public AnimationClip inClip;
	public AnimationClip outClip;

	StopSituation currentStopSituation = null;

	bool clicked = false;

    Bus bus;

    [SerializeField]
    Renderer happyFace;

    [SerializeField]
    Renderer sadFace;

   public enum Kind {
        BusStop,
        NormalStop,
        ServiceBuilding
    }

    [SerializeField]
    Kind kind;

    [SerializeField]
    new Renderer light;

    AudioSource signFall;
    AudioSource signFlip;

    void Awake() {
        signFall = transform.Find("signFallSound").audio;
        signFlip = transform.Find("signFlipSound").audio;
    }

    // Use this for initialization
    void Start () {
        bus = Bus.GetInstance();

        StopSituation[] situations = UnityObjectHelper.FindObjectsByType<StopSituation>();

        bool connect = false;

        // Types map to kinds: BusStop to BusStop, ServiceBuilding to ServiceBuilding, and any
        // other type to NormalStop; only matching situations are wired.
        foreach(StopSituation situation in situations) {

            connect = false;

            switch(situation.GetSituationType()) {
                case StopSituation.SituationType.BusStop:
                    if(kind == Kind.BusStop) {
                        connect = true;
                    }
                    break;
                case StopSituation.SituationType.ServiceBuilding:
                    if(kind == Kind.ServiceBuilding) {
                        connect = true;
                    }
                    break;
                default:
                    if(kind == Kind.NormalStop) {
                        connect = true;
                    }
                    break;
            }

            if(connect) {
                situation.onBusTouch += OnBusTouch;
                situation.onBusLeave += OnBusLeave;
                situation.onBusDrivingIn += OnBusDrivingIn;
            }
        }


        // Clips are removed and re-added under their own names so CrossFade can find them by name.
        animation.RemoveClip(inClip);
        animation.RemoveClip(outClip);
        animation.AddClip(inClip, inClip.name);
        animation.AddClip(outClip, outClip.name);

        AnimationHelper.SetToPercentage(animation, 0);

        // The collider follows the sign, so it cannot be touched while folded out.
        collider.enabled = false;

        state = State.Out;

         
    }

	void OnTouch(UnityInputDetectorTouch touch) {

		// A second touch during the same stop does nothing; OnBusTouch resets the flag.
		if(!clicked) {

            if(currentStopSituation != null) {
                clicked = true;
                currentStopSituation.DriveInBus();
                signFlip.Play();
			}
		}

	}

	void OnBusTouch(StopSituation situation) {

        // Situations that do not wait for a stop never move the sign.
        if(situation.dontWaitForStop)
            return;

        SetFace(true);

		clicked = false;
		currentStopSituation = situation;

        signFall.Play();
		TryAnimate(true);
	}

	void OnBusLeave(StopSituation situation) {

        if(situation.dontWaitForStop)
            return;

        SetFace(false);

        currentStopSituation = null;
		TryAnimate(false);
	}

    void SetFace(bool happy) {
        happyFace.enabled = happy;
        sadFace.enabled = !happy;
    }

    void OnBusDrivingIn(StopSituation situation) {

        if(situation.dontWaitForStop)
            return;

        SetFace(true);
        TryAnimate(false);
    }

	void TryAnimate(bool animateIn) {

        // Set on every call, even when the animation below is skipped.
        collider.enabled = animateIn;

        // Without this guard a repeat call in the same direction would start a second SwitchLight
        // chain and the light would flip twice as often.
        if(animateIn && state == State.In)
            return;
        if(!animateIn && state == State.Out)
            return;

        state = animateIn ? State.In : State.Out;

		animation.CrossFade(animateIn ? inClip.name : outClip.name, 0.2f, PlayMode.StopAll);

        ToggleBlinking(animateIn);
	}

    void ToggleBlinking(bool on) {
        if(on) {
            SwitchLight();
        }
        else {
            // Stops the pending self-reschedule and leaves the light off.
            CancelInvoke("SwitchLight");
            light.enabled = false;
        }
    }

    void SwitchLight() {
        light.enabled = !light.enabled;

        // Reschedules itself, so the light flips every 0.7 seconds until cancelled.
        Invoke("SwitchLight", 0.7f);
    }

	// Update is called once per frame
	void Update () {
		
	}

    enum State {
        In,
        Out
    }

}
