/*
 * Holds the bus brake while one finger presses the button: the first touch's finger id is
 * captured, Update calls Brake on the bus every frame while it is held, and only that same
 * finger's release clears it.
 */
using UnityEngine;

public class BrakeButton : MonoBehaviour {

	/// <summary>
	/// -1 means no finger holds the button; while off, new touches are ignored but a hold already
	/// captured keeps braking.
	/// </summary>
	int fingerId = -1;

	Bus bus;

    bool on = true;

    static BrakeButton instance;

    public static BrakeButton GetInstance() {
        return instance;
    }

    void Awake() {
        instance = this;
    }


    // Use this for initialization
    void Start () {
		bus = Bus.GetInstance();
	}
	
	// Update is called once per frame
	void Update () {

		if(fingerId != -1) {
			bus.Brake();
        }
	}

	void OnTouch(UnityInputDetectorTouch touch) {

        if(!on)
            return;

		if(fingerId == -1) {
			fingerId = touch.fingerId;
		}

	}

	void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch) {
		if(fingerId == touch.fingerId) {
			fingerId = -1;
		}
	}

	public void Toggle(bool _on) {
        on = _on;

        renderer.enabled = on;
    }
}
