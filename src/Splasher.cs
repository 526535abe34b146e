using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class responsible for spurt of a Splasher
/// It spurts when a touch is present 
/// </summary>
public class Splasher : DispatchingMonoBehaviour 
{
	#region ATTRIBUTES
	
	//time in seconds the code takes to spurt
	private const float WASHING_SPEED = 0.1f;

	//with this we emit top solid particles
	private ParticleSystem particleSystem;
	
	//particleSystem.emissionRate witll be modified
	//so it will be a instance attribute
	//always initializing to this value
	private float initialEmissionRate;
	
	//these variables are managing the solift dropping of the
	//splashers particles
	private bool deactivated;
	private float deactivationTime;
	
	private List<Bubbles> bubblesInZoe;
	IEnumerator<Bubbles> bubblesCursor;
	
	//here we detect de bubbles we can erase
	private Collider[] zoneOfEffect;
	
	private AudioSource sound;

	private int fingerid = -1;

	#endregion	

	#region MONO
	
	void Awake()
	{
		particleSystem = GetComponent<ParticleSystem>();
		
		initialEmissionRate = particleSystem.emissionRate;
		
		bubblesInZoe = new List<Bubbles>();
		
		zoneOfEffect = GetComponentsInChildren<Collider>();
		
		sound = GetComponentInChildren<AudioSource>();
		
		Activate(false);
	}
	
	void Start () 
	{
	}
	
	void Update () 
	{
	}

	
	void LateUpdate()
	{
		if (deactivated)
		{
			DiminishSquirt();
		}
	}
	
	#endregion
	
	#region METHOD
	
	private void DiminishSquirt()
	{
		// The array is one slot larger than the live count, so it is never zero-length when no
		// particles are alive.
		ParticleSystem.Particle[] particles = new ParticleSystem.Particle[particleSystem.particleCount + 1];
		    int count = particleSystem.GetParticles(particles);
			
		for (int i = 0; i < count; i++) {
			// 0 at birth, rising to 1 at end of life; a particle halfway through its life is bent
			// halfway from its own direction toward straight down.
			float lifeRatio = (particles[i].startLifetime - particles[i].lifetime) / particles[i].startLifetime;
	        Vector3 direction = Vector3.Slerp(particles[i].velocity.normalized, Vector3.down, lifeRatio);
			
			//we have to move it here back to his normal velocity, cause when the player stop
			//gluping the particles are declining to the floor OK BUT they keep the slerp effect
			//so this only solve that little problem
	        direction *=particleSystem.startSpeed;
			particles[i].velocity = direction;
			
			//roation will make the particles look more
			//natural
			particles[i].rotation = Mathf.Lerp(particleSystem.startRotation*Mathf.Rad2Deg, 0, lifeRatio * 1.25f);
	    }
		
		deactivationTime += Time.deltaTime;
		
		// The lerp parameter is seconds since release, so emission fades to zero over exactly one
		// second; with 40 per second at 0.5 s, 20 per second remain.
		particleSystem.emissionRate = Mathf.Lerp(initialEmissionRate, 0, deactivationTime);
		
		// Volume follows the same one-second fade as emission.
		sound.volume = 1 - deactivationTime;
		
		particleSystem.SetParticles(particles, count);
		
		// Lerp clamps its parameter at 1, so this equality is reached exactly once
		// deactivationTime passes one second.
		if (particleSystem.emissionRate == 0)
		{
			deactivated = false;
			if (sound != null)
			{
				sound.Stop();
				sound.volume = 1;
			}
			StopParticles();
			// Rate and timer go back to their start values so the next touch begins at full
			// strength.
			particleSystem.emissionRate = initialEmissionRate;
			deactivationTime = 0;
		}
	}
	
	/// <summary>
	/// This Method simply activate o not the collider of the gameObject
	/// keeping it attachet, to the GUI to let the player checks it.
	/// Afterwards,two cause the player cannot squirt again, after release the touch
	/// it checks if 'deactivated' is true, if yes, the particles diminish in diminishSquirt
	/// </summary>
	public void Activate(bool state)
	{
		GetComponent<Collider>().enabled = state;
		// Always sets deactivated, even when enabling, so any spray still running fades out on the
		// next LateUpdate.
		deactivated = true;
	}
	
	//when the gui get a touch, reacts this way
	private void OnTouch(UnityInputDetectorTouch touch)
	{
		fingerid = touch.fingerId;

		// Starts the repeating ActivateSquirt chain; each call schedules the next one, so it runs
		// until ForceStop cancels it. A chain still running for an earlier finger is cancelled
		// first, so the last finger owns the one chain.
		CancelInvoke("ActivateSquirt");
		Invoke("ActivateSquirt", WASHING_SPEED);
		deactivated = false;
		particleSystem.emissionRate = initialEmissionRate;
		deactivationTime = 0;
		if (sound != null)
		{
			sound.volume = 1;
			sound.Play();
		}
		
		EmitParticles();
	}
	
	private void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch)
	{
		// Only the finger that started the spray stops it; releases from other fingers are
		// ignored.
		if (fingerid == touch.fingerId)
		{
			ForceStop();
		}
	}
	
		/// <summary>
	/// Two cause it has to be invoked
	/// </summary>
	private void ActivateSquirt()
	{
		DispatchMessage("OnActivateSquirt", this);
		// Reschedules itself every WASHING_SPEED seconds, so one bubble is removed roughly ten
		// times per second.
		Invoke("ActivateSquirt", WASHING_SPEED);
	}
	
	private void EmitParticles()
	{
		if (particleSystem != null)
		{
			particleSystem.Play();
		}
	}
	
	private void StopParticles()
	{
		if (particleSystem != null)
		{
			particleSystem.Stop();
		}
	}
	
	/// <summary>
	/// If the user removes the touch from the screen, stops inmediatly
	/// </summary>
	public void ForceStop()
	{
		// -1 means no finger owns the splasher.
		fingerid = -1;
		CancelInvoke("ActivateSquirt");
		deactivated = true;
	}
	
	/// <summary>
	/// This is call by splasherManager
	/// the colliders are childrens now, so GetComponent does not work
	/// </summary>
	public void SetBubblesInZoe(List<Bubbles> foam)
	{
		//list to orden
		for (int i=0; 
			 i<foam.Count; 
			 i++)
		{
			//and orden
			for (int j=0; j<zoneOfEffect.Length; j++)
			{
				if (AssertBubblesInZOE(foam[i],
									   zoneOfEffect[j]))
				{
					// A bubble inside two child colliders is added twice; RemoveFoam skips the
					// second entry because that bubble is already disappearing.
					bubblesInZoe.Add(foam[i]);
				}
			}
		}
		
		//here we deteminate the position in the list that
		//make more sense, if the splasher has to be 'cleaned' first
		//where the bubbles are closer or where are more far away
		bubblesInZoe.Sort(SortBubbles);
		
		//then iterator
		bubblesCursor = bubblesInZoe.GetEnumerator();
	}
	
	

	
	/// <summary>
	/// the bubbles.transform.position.z changes, the particles stop being on the front
	/// to go back over the zpray
	/// </summary>
	private int SortBubbles (Bubbles bubblesA, Bubbles bubblesB) 
	{
		// Both points take the splasher's own z, so only x/y distance decides the order.
		Vector3 A = new Vector3(bubblesA.transform.position.x, bubblesA.transform.position.y, transform.position.z);
		Vector3 B = new Vector3(bubblesB.transform.position.x, bubblesB.transform.position.y, transform.position.z);
		
		if (Vector3.Distance(A, transform.position) > Vector3.Distance(B, transform.position))
		{
			return 1;
		}
		else if (Vector3.Distance(A, transform.position) < Vector3.Distance(B, transform.position))
		{
			return -1;
		}
		else
			return 0;
	}
	
	/// <summary>
	/// This one asserts if the bubbles are
	/// in the regions created by 'a' collider,
	/// so you can re drag the gui to imvove the detection
	/// </summary>
	private bool AssertBubblesInZOE(Bubbles bubbles, Collider zoe)
	{
		if (zoe.bounds.Contains(bubbles.transform.position))
		{
			return true;
		}
		return false;
	}

	public void RemoveFoam()
	{
		//if enumerator returns something
		if (bubblesCursor.MoveNext())
		{
			// Null or already vanishing entries are skipped by recursing to the next one, so each
			// call removes at most one bubble; an exhausted enumerator does nothing.
			if (bubblesCursor.Current != null && !bubblesCursor.Current.isDisappearing)
			{
				//del
				bubblesCursor.Current.Disappear();
			}
			else RemoveFoam();
		}
	}

	#endregion
}
