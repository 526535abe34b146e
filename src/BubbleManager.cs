/*
 * Runs the foam step. InitStep finds the bus, spawns the sponge and listens to it.
 * AssertSurfaceTouched adds a bubble patch at a raycast hit on the bus collider when no existing
 * patch is near. More than 40 patches removes the sponge and advances the step. OnBubblesDisappear
 * counts wiped patches, sends the bus a completion value, and dispatches OnBubblesCleaningComplete
 * once every patch is gone.
 */
using System.Collections.Generic;
using UnityEngine;

public class BubbleManager : StepStateDispatcher
{
	public const int BUBBLES_LIMIT = 40;
	private DirtyBus bus;
	private Collider washableSurface;
	private Spounge spounge;
	private List<Bubbles> foam;
	private int bubblesCount;
	private AudioSource sound;
	private AudioPool audioPool;
	
	// Use this for initialization
	void Start()
	{
		sound = GetComponentInChildren<AudioSource>();
    }
    public override void InitStep()
    {
        bus = UnityObjectHelper.FindObjectByType<DirtyBus>();
        washableSurface = bus.collider;
        spounge = transform.parent.GetComponentInChildren<Spounge>();
        spounge.AddEventListener(gameObject);
        spounge.Spawn();
        foam = new List<Bubbles>();
        audioPool = GetComponentInChildren<AudioPool>();
    }
	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Needs InitStep to have run first, because it reads foam, spounge and bus.
	/// </summary>
	private void AssertSurfaceTouched(RaycastHit hitinfo)
	{
		if (spounge.AssertNoBubblesAround(foam.ToArray()) && washableSurface == hitinfo.collider)
		{
		    if (bus.GetState() != BusState.idle)
		    {
                bus.TurnIdle();
		    }
			Bubbles bubbles = spounge.CreateBubbles(hitinfo.point);
			bubbles.AddEventListener(gameObject);
			bubbles.Appear();
			bubbles.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
			// Each patch sits 0.001 deeper than the previous one. The 10th patch (Count 9) moves
			// by -0.009 in z, so overlapping patches don't share a depth.
			bubbles.transform.position += new Vector3(0, 0, foam.Count* -0.001f);
			bubbles.transform.parent = washableSurface.transform;

			// The pool may return null, and then the sound is skipped.
			var source = audioPool.GetSource(sound.clip);
            if (source != null)
            {
                source.Play();
            }
			foam.Add(bubbles);
			// Count > 40 means the 41st patch ends the step.
			if (foam.Count > BUBBLES_LIMIT)
			{
                spounge.Dispose();
			    MoveToNextStep();
			}
		}
	}

	void OnBubblesDisappear()
	{
		
		bubblesCount++;
		// Completion runs from 1 down to 0 as patches are wiped, e.g. 10 of 40 wiped gives 0.75.
		float completion = 1f - ((float)bubblesCount/foam.Count);
		bus.SetCleaningCompletion(completion);
		// Each patch dispatches OnBubblesDisappear once before it is destroyed, so equality is
		// reached exactly when all are wiped.
		if(bubblesCount == foam.Count)
		{
			DispatchMessage("OnBubblesCleaningComplete");
		}
	}
	
	public List<Bubbles> Foam
	{
		get { return foam; }
	}
}
