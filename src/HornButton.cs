/*
 * Horn control. A touch plays the audio, raises onHorn and sinks the button by pressDepth, and a
 * release anywhere restores it and stops the sound half a second later. Awake stores the static
 * instance that GetInstance returns.
 */
using UnityEngine;

public class HornButton : MonoBehaviour {

	public delegate void OnHorn();
	public event OnHorn onHorn;

	[SerializeField]
	private AudioSource audioSource;
	
	private static HornButton instance;

	public static HornButton GetInstance() {
		return instance;
	}
	
	private Vector3 origPosition;

	[SerializeField]
	private Transform buttonTransform;

	public float pressDepth = 0.1f;

	void Awake() {
		instance = this;

	}

	void Start () {
		origPosition = buttonTransform.localPosition;
	}
	
	void OnTouch(UnityInputDetectorTouch touch) {
		audioSource.Play();
		// A new press inside that half second cancels the pending stop, so the horn keeps
		// sounding.
		CancelInvoke("StopSound");
		if (onHorn != null) {
			onHorn();
		}
		// With the default pressDepth, the button sits 0.1 below its rest height while held.
		buttonTransform.localPosition = Vector3Helper.ModifyY(origPosition, origPosition.y - pressDepth);
	}

	void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch) {
		if (audioSource.isPlaying) {
			Invoke("StopSound", 0.5f);
			buttonTransform.localPosition = origPosition;
		}
	}

	void StopSound() {
		audioSource.Stop();
	}


	void Update () {
	}
}
