/*
 * Touch button that swaps between the inside and rear bus cameras, reading the current choice from
 * the inside camera itself; Toggle hides it and disables its collider so it takes no touches.
 */
using UnityEngine;

public class CameraSwitchButton : MonoBehaviour {

	bool isInside = false;

    [SerializeField]
    Renderer buttonRenderer;

    [SerializeField]
    BusRearCamera rearCamera;

    [SerializeField]
    BusInsideCamera insideCamera;

    static CameraSwitchButton instance;

	bool initialized = false;

    [SerializeField]
    AudioSource clickSound;

    bool on = true;

    public static CameraSwitchButton GetInstance() {
        return instance;
    }

    void Awake() {
        instance = this;
    }

	// Use this for initialization
	void Initialize () {
	}
	
	// Update is called once per frame
	void Update () {

		// Initialize runs once, on the first Update rather than at Start.
		if(!initialized) {
			initialized = true;
			Initialize();
		}
	}

	void OnTouch(UnityInputDetectorTouch touch) {
        if(on) {
            // Each manual switch clears StopSituation's shared flag before the camera changes.
            StopSituation.switchDrivingCameraOnRelease = false;
            ChangeCamera(!insideCamera.IsOn());
            clickSound.Play();
        }
	}

	void ChangeCamera(bool inside) {
		isInside = inside;
		insideCamera.Toggle(inside);
		rearCamera.Toggle(!inside);
	}

	public bool IsInsideSelected() {
		return isInside;
	}

    public void Toggle(bool _on) {
        on = _on;
        collider.enabled = on;
        buttonRenderer.enabled = on;
    }
}
