/*
 * Runs a zebra crossing stop for the bus. When the patch turns on, its stop situations turn on and
 * animals from the pool wait at randomly chosen spots. When the bus touches one situation the
 * others turn off, and when it stops a flat box collider at ground level is enabled and
 * onBusStoppedAtZebra is raised. When each placed animal has switched to WavingToBus,
 * onAnimalsCrossedZebra is raised, and Continue disables the collider and releases the situation 2
 * seconds later. Turning the patch off or the bus leaving it returns the animals to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZebraCrossing : MonoBehaviour {

	public delegate void OnAnimalsCrossedZebra(ZebraCrossing crossing);
	public delegate void OnBusDriveIntoZebra(ZebraCrossing crossing);
	public delegate void OnBusStoppedAtZebra(ZebraCrossing crossing);
	
	public event OnAnimalsCrossedZebra onAnimalsCrossedZebra;
	public event OnBusStoppedAtZebra onBusStoppedAtZebra;
	public event OnBusDriveIntoZebra onBusDriveIntoZebra;
	
	public Patch patch;
	public List<StopSituation> stopSituations;
	
	Transform busTransform;
	
	Bus bus;
	
	StopSituation inSituation;
	
	List<ZebraAnimalSpot> animalSpots;
	
	int waitingForNumAnimals = 0;
	
	bool on = false;
	
	public Transform ground;
	
	void Start()
	{
		animalSpots = new List<ZebraAnimalSpot>(GetComponentsInChildren<ZebraAnimalSpot>());
		bus = Bus.GetInstance();
		busTransform = bus.GetTransform();
		
		stopSituations.ForEach( (s)=> {
			s.onBusStopped += OnBusStopped;
		});
		
		stopSituations.ForEach( (s) => {
			s.onBusTouch += OnBusTouch;
		});
		
		stopSituations.ForEach( (s) => {
			s.onBusDrivingIn += OnBusDrivingIn;
		});
		
		if (patch == null)
		{
			Debug.LogError("Patch was not assigned on zebra!");
		}
		
		patch.onActiveChange += OnPatchActiveChange;
		patch.onBusExit += OnBusExitPatch;
		
		// The box is centred on the ground point in local space, its extents pass through
		// Vector3Helper.ModifyY with 0.001, and it stays disabled until the bus stops.
		collider.enabled = false;
		BoxCollider box = collider as BoxCollider;
		Vector3 localGround = transform.InverseTransformPoint(ground.position);
		box.center = localGround;
		box.extents = Vector3Helper.ModifyY(box.extents, 0.001f);
	}
	
	void OnBusDrivingIn (StopSituation situation)
	{
		if (onBusDriveIntoZebra != null)
		{
			onBusDriveIntoZebra(this);
		}
	}
	
	void OnBusExitPatch (Patch patch)
	{
		Debug.Log ("OnBusExitPatch " + patch);
		RemoveAnimals();
	}
	
	void OnPatchActiveChange (Patch patch, bool active)
	{
		stopSituations.ForEach( (s) => {
			s.Toggle(active);
		});
		
		if (active)
		{
			AddAnimals();
		} else
		{
			RemoveAnimals();
		}
		on = active;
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
	}
	
	void OnBusStopped (StopSituation situation)
	{
		if (!on)
		{
			Debug.LogError("OnBusStopped but I'm off");
		}
		
		// Stored so that Continue can release the situation the bus is held in.
		inSituation = situation;
		collider.enabled = true;
		
		if (onBusStoppedAtZebra != null)
		{
			onBusStoppedAtZebra(this);
		}
	}
	
	void Continue()
	{
		collider.enabled = false;
		inSituation.Release();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void RemoveAnimals()
	{
		DrivingGameAnimal animal;
		foreach (ZebraAnimalSpot s in animalSpots)
		{
			animal = s.GetAnimal();
			if (animal != null)
			{
				s.Release();
				// Unsubscribing before MakeAvailable keeps the animal's later state changes off
				// this crossing's counter.
				animal.onAnimalStateChanged -= OnAnimalStateChange;
				animal.MakeAvailable();
			}
		}
	}
	
	void OnAnimalStateChange(DrivingGameAnimal animal)
	{
		if (animal.GetState() == DrivingGameAnimal.State.WavingToBus)
		{
			// For example, with 3 animals placed, the third switch to WavingToBus brings the count
			// to 0 and ends the wait.
			waitingForNumAnimals--;
			if (waitingForNumAnimals <= 0)
			{
				if (onAnimalsCrossedZebra != null)
				{
					onAnimalsCrossedZebra(this);
				}
				// Continue is invoked by name after 2 seconds.
				Invoke("Continue", 2.0f);
			}
		}
	}
	
	void AddAnimals()
	{
		waitingForNumAnimals = 0;
		int howManyAnimals = Mathf2.BetterRandomInt(1, animalSpots.Count);
		
		// Picking from a copy and removing each choice means no spot is used twice, and
		// animalSpots itself stays whole.
		List<ZebraAnimalSpot> copy = new List<ZebraAnimalSpot>(animalSpots);
		int chooseIndex = 0;
		for (int i = 0; i < howManyAnimals; i++)
		{	
			// With int arguments the upper bound is excluded, so any remaining spot can be picked.
			chooseIndex = Random.Range(0, copy.Count);
			
			ZebraAnimalSpot zebra = copy[chooseIndex];
			copy.RemoveAt(chooseIndex);
			
			DrivingGameAnimal animal = DrivingGameAnimalPool.GetAvailableAnimal();
			
			if (animal == null)
			{
				// If the pool runs out, placing stops early; waitingForNumAnimals counts only the
				// animals actually placed.
				break;
			}
			
			animal.WaitForZebraAt(zebra);
			
			waitingForNumAnimals++;
			animal.onAnimalStateChanged += OnAnimalStateChange;
			
		}
	}
}
