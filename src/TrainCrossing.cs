/*
 * Runs a railway crossing stop for the bus. When the bus touches one stop situation, the others
 * are turned off, the ding plays and both gates blink; when the bus stops there, both gates lower.
 * Gate A's beam-down event starts the train animation and its sounds and schedules Raise 6.5
 * seconds later. Gate A's beam-up event then releases the situation the bus is held in. Turning
 * the patch on or off turns all the situations with it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class TrainCrossing : MonoBehaviour {
	[SerializeField]
	GameObject train;
	[SerializeField]
	TrainGate gateA;
	[SerializeField]
	TrainGate gateB;
	
	AudioSource ding;
	AudioSource horn;
	
	AudioSource passing;
	
	public Patch patch;
	public List<StopSituation> stopSituations;
	
	Transform busTransform;
	
	Bus bus;
	
	StopSituation inSituation;
	
	void Awake()
	{
		// The sound sources sit on child objects found by these paths.
		ding = transform.Find("DingSoundContainer").audio;
		horn = transform.Find("HornSoundContainer").audio;
		passing = transform.Find ("animatedtrain/TrainSoundContainer").audio;
	}
	
	void Start()
	{
		bus = Bus.GetInstance();
		busTransform = bus.GetTransform();
		
		stopSituations.ForEach( (s)=> {
			s.onBusStopped += OnBusStopped;
		});
		
		stopSituations.ForEach( (s) => {
			s.onBusTouch += OnBusTouch;
		});
		
		stopSituations.ForEach( (s) => {
			s.onBusLeave += OnBusLeave;
		});
		
		patch.onActiveChange += OnPatchActiveChange;
		patch.onBusExit += OnBusExitPatch;
		
		// Only gate A's events move the sequence on; gate B just receives the same commands.
		gateA.onBeamUp += OnBeamUp;
		gateA.onBeamDown += OnBeamDown;
		
		train.SetActive(false);
	}
	
	void OnBusExitPatch (Patch patch)
	{
	}
	
	void OnPatchActiveChange (Patch patch, bool active)
	{
		stopSituations.ForEach( (s) => {
			s.Toggle(active);
		});
	}
	
	void OnBusTouch (StopSituation situationIn)
	{
		//Turn off other situations
		foreach (StopSituation s in stopSituations)
		{
			if (s != situationIn)
			{
				s.Toggle(false);
			}
		}
		
		if (ding != null)
		{
			ding.Play();
		}
		gateA.StartBlinking();
		gateB.StartBlinking();
	}
	
	void OnBusStopped (StopSituation situation)
	{
		// Stored so that Continue can release this situation once gate A's beam is up.
		inSituation = situation;
		gateA.Lower();
		gateB.Lower();
	}
	
	void OnBusLeave (StopSituation situationIn)
	{
		gateA.StopBlinking();
		gateB.StopBlinking();
		
		if (ding != null)
		{
			ding.Stop();
		}
	}
	
	void OnBeamDown (TrainGate gate)
	{
		MoveTrain();
	}
	
	void MoveTrain()
	{
		train.SetActive(true);
		train.animation.Rewind();
		train.animation.Play();
		
		
		if (passing != null)
		{	
			passing.loop = true;
			// The passing sound loops for 10 seconds and then stops, through the coroutine below.
			StartCoroutine(PlayForXSeconds(passing, 10.0f));
		}
		
		if (horn != null)
		{
			// The horn starts after a random delay between 2 and 4 seconds.
			horn.PlayDelayed(Random.RandomRange(2.0f, 4.0f));
		}
		
		// Raise is invoked by name, 6.5 seconds after the train starts.
		Invoke("Raise", 6.5f);
	}
	
	void Raise()
	{
		gateA.Raise();
		gateB.Raise();
	}
	
	void OnBeamUp (TrainGate gate)
	{
		Continue();
	}
	
	void Continue()
	{
		inSituation.Release();
		ding.Stop();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
		
		IEnumerator PlayForXSeconds(AudioSource source, float seconds) {
		// Loops the source for the given number of seconds, then stops it and sets loop back to
		// false.
		source.loop = true;
		source.Play();
    	yield return new WaitForSeconds(seconds);
        source.Stop();
		source.loop = false;
	}
}
