/*
 * Raise plays the bridge animation, and BridgeUp pauses it at play speed 0 and raises onBridgeUp.
 * Lower resumes the same animation at speed 1, and BridgeDown raises onBridgeDown.
 */
using UnityEngine;

public class DrawBridge : MonoBehaviour {

	public event OnBridgeUp onBridgeUp;
	public event OnBridgeDown onBridgeDown;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Raise () {
		animation.Play();
	}

	void BridgeUp () {
		AnimationHelper.SetPlaySpeed(animation, 0);
		if (onBridgeUp != null)
			onBridgeUp();
	}

	public void Lower () {
		AnimationHelper.SetPlaySpeed(animation, 1);
	}

	void BridgeDown () {
		if (onBridgeDown != null)
			onBridgeDown();
	}
}
