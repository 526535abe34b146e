/*
 * Roadside sign that reacts to the static StopSituation events, ignoring situations marked
 * dontWaitForStop. When the bus touches a stop, the sign animates in, shows the part of its
 * texture chosen for the situation type, plays a fall sound and blinks its light. Touching the
 * sign drives the bus in once per situation. Leaving or driving in animates it out, which also
 * disables its collider.
 */
using UnityEngine;
using System.Collections.Generic;


public class NewBusStopSign : MonoBehaviour {

	[SerializeField]
    private SituationSignUV[] uvs;


	/// <summary>
	/// Built in Start from uvs, where a later entry with the same type replaces an earlier one. A
	/// situation type with no entry makes the lookup in OnBusTouch throw.
	/// </summary>
	private Dictionary<StopSituation.SituationType, SituationSignUV> type2uv;

    private State state;

	public enum Kind {
		BusStop,
		NormalStop,
		ServiceBuilding
	}

	private StopSituation currentStopSituation;

	private AudioSource signFall;
	private AudioSource signFlip;

    enum State {
        In,
        Out
    }



    public Animation animation;

    public AnimationClip inClip;

    public AnimationClip outClip;


    private bool clicked;

    private Bus bus;

	[SerializeField]
	private Renderer light;

	[SerializeField]
	private Material material;

	private Vector3 origLightScale;

	void Awake() {
		signFall = transform.Find("signFallSound").audio;
		signFlip = transform.Find("signFlipSound").audio;


	}


    void Start() {
        bus = Bus.GetInstance();

        StopSituation.onBusTouchAny += OnBusTouch;
        StopSituation.onBusLeaveAny += OnBusLeave;
        StopSituation.onBusDrivingInAny += OnBusDrivingIn;

        // Removing and re-adding registers each clip under its own name, which TryAnimate passes
        // to CrossFade.
        animation.RemoveClip(inClip);
        animation.RemoveClip(outClip);

        animation.AddClip(inClip, inClip.name);
        animation.AddClip(outClip, outClip.name);

        AnimationHelper.SetToPercentage(animation, 0);

        // The collider stays off while the sign is out; TryAnimate turns it on only when animating
        // in, so touches reach OnTouch only while the sign is shown.
        collider.enabled = false;

		light.enabled = false;
		
		state = State.Out;


		type2uv = new Dictionary<StopSituation.SituationType, SituationSignUV>();
        for (int i = 0; i < uvs.Length; i++) {
            type2uv[uvs[i].type] = uvs[i];
        }
		

		origLightScale = light.transform.localScale;
        // The light is scaled to nothing until blinking first starts. Stopping blinking only
        // disables the renderer and leaves the scale restored.
        light.transform.localScale = Vector3.zero;

    }

	

    void OnTouch(UnityInputDetectorTouch touch) {
        if (!clicked && currentStopSituation != null) {
            clicked = true;
            currentStopSituation.DriveInBus();
			
            signFlip.Play();
        }
    }

    void OnBusTouch(StopSituation situation) {
		if (situation.dontWaitForStop) {
			return;
		}
		
		// Cleared for each new situation so that OnTouch can call DriveInBus once for it.
		clicked = false;
		
		currentStopSituation = situation;
		
		TryAnimate(true);

		StopSituation.SituationType situationType = currentStopSituation.GetSituationType();
		SituationSignUV uv = type2uv[situationType];
		// The y offset is negated: an entry with x 0.25 and y 0.5 gives an offset of (0.25, -0.5).
		material.mainTextureOffset = new Vector2(uv.x, -uv.y);


		signFall.Play();
	}


	

    void OnBusLeave(StopSituation situation) {

        if (situation.dontWaitForStop) {
            return;
        }

        currentStopSituation = null;
        TryAnimate(false);
    }

    void OnBusDrivingIn(StopSituation situation) {
        if (situation.dontWaitForStop) {
            return;
        }
        
        TryAnimate(false);
    }

    private void TryAnimate(bool animateIn) {
        Debug.Log("TryAnimate " + animateIn);
		
		// The collider follows the request even when the state check below returns early.
		this.collider.enabled = animateIn;

        // These two checks stop a repeated request from replaying the clip or restarting the
        // blinking.
        if (animateIn && state == State.In) {
            return;
        }

        if (!animateIn && state == State.Out) {
            return;
        }

        state = animateIn ? State.In : State.Out;
        Debug.Log("TryAnimate animation.Play");

		string anim = animateIn ? inClip.name : outClip.name;

		animation.CrossFade(anim, 0.2f, PlayMode.StopAll);

		ToggleBlinking(animateIn);

    }

	private void ToggleBlinking(bool on) {
		if (on) {
			light.transform.localScale = origLightScale;
			SwitchLight();
		} else {
			CancelInvoke("SwitchLight");
			light.enabled = false;
		}
	}

	/// <summary>
	/// Each call flips the light and schedules the next flip in 0.7 seconds, giving one on-off
	/// cycle every 1.4 seconds until ToggleBlinking(false) cancels it.
	/// </summary>
	private void SwitchLight() {
		light.enabled = !light.enabled;
		Invoke("SwitchLight", 0.7f);
	}


    void Update() {
    }
}
