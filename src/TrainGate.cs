/*
 * Animates one crossing gate: a beam driven by its animation clip, plus two lights that blink in
 * turn. Lower plays the clip; OnLowered holds it with play speed 0 and raises onBeamDown. Raise
 * sets the speed back to 1, and OnRaised turns the lights off and raises onBeamUp. For blinking,
 * iTween fades each light's alpha over blinkTime with the right light one blinkTime behind, and
 * each finished fade starts the next until TurnOff stops all tweens on the object.
 */
using UnityEngine;

public class TrainGate : MonoBehaviour {
	
	public delegate void  TrainGateEvent (TrainGate gate);
	public event TrainGateEvent onBeamUp;
	public event TrainGateEvent onBeamDown;
	
	[SerializeField]
	TexturePlane lightLeft;
	
	[SerializeField]
	TexturePlane lightRight;
	
	Color zeroAlphaColor;
	
	[SerializeField]
	float blinkTime = 0.5f;
	
	// Use this for initialization
	void Start () {
		AnimationHelper.SetToPercentage(animation, 0.0f);
		// The light's starting colour with alpha 0 is the "off" colour for both lights.
		zeroAlphaColor = lightLeft.color;
		zeroAlphaColor.a = 0.0f;
		
		TurnOff();
	}
	
	void TurnOff()
	{
		lightLeft.color = zeroAlphaColor;
		lightRight.color = zeroAlphaColor;
		// Stopping the tweens ends the chain in which OnLightComplete restarts AlternateLight.
		iTween.Stop(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Lower()
	{
		animation.Play();
	}
	
	public void StartBlinking()
	{
		AlternateLight(lightLeft, 0.0f, blinkTime);
		AlternateLight(lightRight, blinkTime, blinkTime);
	}
	
	public void StopBlinking()
	{
		TurnOff();
	}
	
	void OnLowered()
	{
		// Speed 0 holds the beam where it is; Raise sets speed 1 so the clip carries on from that
		// point.
		AnimationHelper.SetPlaySpeed(animation, 0.0f);
		
		if (onBeamDown != null)
		{
			onBeamDown(this);
		}
	}
	
	public void Raise()
	{
		AnimationHelper.SetPlaySpeed(animation, 1.0f);
	}
	
	void OnRaised()
	{
		TurnOff();
		
		if (onBeamUp != null)
		{
			onBeamUp(this);
		}
	}
	#region Blinking
	void AlternateLight(TexturePlane light, float delay, float time)
	{
		Color target = light.color;
		// Flips the alpha: 0 becomes 1, and any other value becomes 0.
		target.a = target.a == 0.0f ? 1.0f : 0.0f;
		iTweenParams tweenParams = new iTweenParams();
		tweenParams.from = light.color;
		tweenParams.to = target;
		tweenParams.time = time;
		tweenParams.delay = delay;
		tweenParams.easeType = iTween.EaseType.easeInOutCubic;
		tweenParams.onComplete = "OnLightComplete";
		tweenParams.onCompleteParams = light;
		tweenParams.onCompleteTarget = gameObject;
		
		// The update callback is chosen by which light was passed in.
		tweenParams.onUpdate = light == lightLeft ? "OnLightLeft" : "OnLightRight";
		tweenParams.onUpdateTarget = gameObject;
		
		iTween.ValueTo(gameObject, tweenParams.ToHash());
	}
	
	void OnLightLeft(Color c)
	{
		lightLeft.color = c;
	}
	
	void OnLightRight(Color c)
	{
		lightRight.color = c;
	}
	
	void OnLightComplete(TexturePlane plane)
	{
		AlternateLight(plane, 0.0f, blinkTime);
	}
	#endregion
}
