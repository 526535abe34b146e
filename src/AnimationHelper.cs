/*
 * Static helpers that pose every state of a Unity Animation at a chosen time, normalized position
 * or speed. The SetTo methods start playback if needed, write the value to each state, call Sample
 * to apply that pose at once, then Stop, so the object is left frozen there. The AndPlay variants
 * leave it running instead, at speed 1 unless a speed is given.
 */
using UnityEngine;

public class AnimationHelper {
	
	public static void SetPlaySpeed( Animation animation, float speed ){
		foreach( AnimationState state in animation ){
			state.speed = speed;
		}
	}
	
	public static void SetPlaySpeed( Animation animation, float speed, string animationName ){
		SetPlaySpeed( animation, speed, animationName, false );
	}
	
	public static void SetToTime( Animation animation, float time ){
		if( !animation.isPlaying ){
			animation.Play();
		}
		foreach( AnimationState state in animation ){
			state.time = time;
		}
		animation.Sample();
		animation.Stop();
	}
	
	/// <summary>
	/// With notAnimationName false, only the state named animationName gets the speed; with it
	/// true, every other state does. For example, with states walk and run, animationName run and
	/// true, only walk changes.
	/// </summary>
	public static void SetPlaySpeed( Animation animation, float speed, string animationName, bool notAnimationName ){
		foreach( AnimationState state in animation ){
			if( state.name == animationName ){
				if (!notAnimationName)
					state.speed = speed;
			}else{
				if (notAnimationName)
					state.speed = speed;
			}
		}
	}
	
	public static void SetToEnd( Animation animation ){
		SetToPercentage( animation, 1 );
	}
	
	public static void SetToPercentage( Animation animation, float percentage ){
		if( !animation.isPlaying){
			animation.Play();
		}
		
		foreach( AnimationState state in animation ){
			// A normalizedTime of 1 is the clip's end, which SetToEnd relies on, and 0.5 is
			// halfway.
			state.normalizedTime = percentage;
		}
		
		animation.Sample();
		animation.Stop();
	}
	
	public static void SetToPercentageAndPlay( Animation animation, float percentage ){
		animation.Play();
		
		foreach( AnimationState state in animation ){
			state.normalizedTime = percentage;
		}
		
		SetPlaySpeed( animation, 1.0f );
		animation.Sample();
	}
	
	public static void SetToPercentageAndPlay( Animation animation, float percentage, float speed ){
		animation.Play();
		
		foreach( AnimationState state in animation ){
			state.normalizedTime = percentage;
		}
		
		SetPlaySpeed( animation, speed );
		animation.Sample();
	}
	
	public static void SetToTimeAndPlay( Animation animation, float time){
		animation.Play();
		
		foreach( AnimationState state in animation ){
			state.time = time;
		}
		
		SetPlaySpeed( animation, 1.0f );
		animation.Sample();
	}
}
