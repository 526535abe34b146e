using UnityEngine;
using System.Collections;

/// <summary>
/// Inflates the tire in steps by playing segments of the "bus_rise" clip.
/// </summary>
public class FlatTire : DispatchingMonoBehaviour
{
	AnimationState animState;
	Animation animation;
	private float currentTime = 0f;
	
    void Start()
	{
		Minigame2Game game = UnityObjectHelper.FindObjectByType<Minigame2Game>();
		animation = game.GetComponentInChildren<Animation>();
		animState = animation["bus_rise"];
	}
	
    void Update()
	{
		
    }
	
	// called by Pump.cs
	public bool Inflate(float fraction)
	{
		// Fraction is clamped to [0,1] for the duration, e.g. a 2 s clip with fraction 0.25 plays
		// 0.5 s.
		float duration = animState.clip.length * Mathf.Clamp01(fraction);
		StartCoroutine("InflateCoroutine",duration);
		
		// The unclamped fraction is used here, within float rounding as in InflateCoroutine.
		// Returning true tells the pump to stop.
		if (animState.normalizedTime + fraction >= 1 - 0.0001f)
			// Stop pump usage
			return true;
		else
			// Pump again
			return false;
	}
	
	IEnumerator InflateCoroutine(float time)
	{
		animState.time = currentTime;
		animation.Play("bus_rise");	
		yield return new WaitForSeconds(time);
		currentTime += time;
		animation.Stop();
		
		// The summed durations reach the clip length only within float rounding, or pass it when
		// airByPush does not divide it.
		if(currentTime >= animState.clip.length - 0.0001f)
			DispatchMessage("TireRepaired");
	}
}
