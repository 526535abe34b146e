/*
 * Shakes the bus when the bus's own transform enters this trigger. Toggle(false) lifts the bump
 * 10000 units above its original local position, and Toggle(true) puts it back.
 */
using UnityEngine;

public class SpeedBump : MonoBehaviour {

    Bus bus;
    Transform busTransform;
    Vector3 origLocalPosition;
    Transform ownTransform;
	void Start () {
        this.bus = Bus.GetInstance();
        this.busTransform = bus.GetTransform();
        this.ownTransform = transform;
        this.origLocalPosition = this.ownTransform.localPosition;
	}
	
	void Update () {
	
	}

    public void Toggle(bool on) {
        this.ownTransform.localPosition = on ? this.origLocalPosition : this.origLocalPosition + new Vector3(0, 10000, 0);
    }
    
    void OnTriggerEnter(Collider c) {
        if (c.transform == busTransform) {
            bus.ShakeFromBump();
        }
    }
}
