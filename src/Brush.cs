/*
 * Spins the brush around its vertical axis at a speed that decays every frame, and treats any
 * speed above 500 as washing. Spin caps the speed at ±1000 and sets the sound volume from the
 * speed. When a spin first goes over 500, it dispatches OnCleanStart and loops the spinning
 * animation. When the speed later drops below 500, it dispatches OnCleanStop and lets the
 * animation finish its current loop. Activate starts the sound muted, so call it before spinning.
 */
using UnityEngine;

public class Brush : DispatchingMonoBehaviour
{
    private const float MAX_SPIN_SPEED = 1000f;
    private const float WASH_SPEED_THRESHOLD = 500f;
	private const int SPEEDUP = 500;
    private float currentSpeed;
    private bool washing;
    private bool spinning;
	private AudioSource sound;
    /// <summary>
    /// Multiplied by the sign of the speed in Update, so it always pulls the speed toward zero,
    /// whatever the direction.
    /// </summary>
    private float deceleration = -SPEEDUP;
	// Use this for initialization
	void Awake()
	{
		sound = GetComponentInChildren<AudioSource>();
	}

	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	    if (spinning)
	    {
			if(Mathf.Abs(currentSpeed)<WASH_SPEED_THRESHOLD && washing)
			{
				washing = false;
				
				DispatchMessage("OnCleanStop");
				StopSpinningAnimation();
			}
	        transform.Rotate(0, currentSpeed*Time.deltaTime, 0);
	        // Example: at speed 600 with deltaTime 0.02, dec is -10 and the speed becomes 590.
	        var dec = Mathf.Sign(currentSpeed)*deceleration*Time.deltaTime;
	        currentSpeed += dec;
	        sound.volume = Mathf.Clamp01(Mathf.Abs(currentSpeed)/WASH_SPEED_THRESHOLD);
	        // Spinning stops once one frame's decrement is larger than the remaining speed, so a
	        // small leftover speed is kept.
	        if (Mathf.Abs(dec) > Mathf.Abs(currentSpeed))
	        {
	            spinning = false;          
	        }
	    }
	}

	public void Activate()
	{
		sound.volume = 0;
		sound.Play();
	}
	public void Deactivate()
	{
		sound.Stop();
	}
	public void SpeedUp(float velocity)
	{
        // Adds to the current speed: a Mouse X of 1 adds -500. AlterSpinAcceleration below
        // replaces the speed instead.
        var speed = currentSpeed + velocity * -SPEEDUP;
        Spin(speed);
	}

    public void AlterSpinAcceleration(float velocity)
    {
        var speed =  velocity * -SPEEDUP;
        Spin(speed);
    }


    private void Spin(float speed)
    {
		spinning = true;
        // Example: -1500 is capped to 1000 and then given back its sign, -1000.
        float bounded = Mathf.Min(Mathf.Abs(speed),MAX_SPIN_SPEED);
        currentSpeed = bounded * Mathf.Sign(speed);
        sound.volume = Mathf.Clamp01(Mathf.Abs(currentSpeed)/WASH_SPEED_THRESHOLD);
        // The washing flag makes OnCleanStart fire once per washing phase, not on every call above
        // the threshold.
        if (Mathf.Abs(currentSpeed) > WASH_SPEED_THRESHOLD && !washing)
        {
			DispatchMessage("OnCleanStart");
			PlaySpinningAnimation();
            washing = true;
        }
    }

    private void PlaySpinningAnimation()
    {
        animation.clip = animation["spinning"].clip;
        animation.clip.wrapMode = WrapMode.Loop;
        animation.Play();
    }
    private void StopSpinningAnimation()
    {
        StartCoroutine("DelayStopSpinningAnimation");

    }
    private System.Collections.IEnumerator DelayStopSpinningAnimation()
    {
		var timeLeft = 0f;
		if(animation.isPlaying)
		{
			// Position inside the current loop. With length 2 and time 5.5 this is 1.5, so the
			// wait is 0.5 s.
			var currentTime = animation["spinning"].time % animation["spinning"].length;
			timeLeft = animation["spinning"].length - currentTime;
		}
		yield return new WaitForSeconds(timeLeft);
		// Washing that started again meanwhile keeps its animation.
		if (!washing)
		{
			animation.Stop("spinning");
		}
    }
}
