/*
 * Drives one AI car through a small state machine so it can appear near the bus and then get out
 * of the way. While its state is None it is locked and moved 5000 units up. WaitForBus and
 * WaitForCrossing place it at a point and pick a graphic. Update then runs the handler for the
 * current state, and ThrottleFunction turns that state into forward or brake input for the Car. In
 * Normal the car's top speed grows with its distance from the bus, and Hide parks it again once it
 * is off-road too long or far enough away.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Car))]
public class AIVehicle : MonoBehaviour {
	
	public enum State
	{
		None,
		WaitingAtCrossing,
		WaitingForBus,
		Crossing,
		Normal
	}
	
	/// <summary>
	/// None means parked out of play. Only None and WaitingForBus accept a new placement from
	/// OnBusEnterAnyPatch.
	/// </summary>
	State state = State.None;
	
	public delegate void OnAIVehicleCrossed(AIVehicle vehicle);
	public event OnAIVehicleCrossed onAIVehicleCrossed;
	
	Car car;
	
	Transform busTransform;
	
	Transform ownTransform;
	
	public float minSpeed; 
	public float maxSpeed;
	
	StopWatch offroadTimer;
	
	public float busDistanceBeforeStartAccel = 30;
	public float busDistanceBeforeFullAccel = 50;
	
	/// <summary>
	/// Set in every Awake, so with several vehicles GetInstance returns the one that ran Awake
	/// last.
	/// </summary>
	static AIVehicle instance;
	
	public static AIVehicle GetInstance()
	{
		return instance;
	}
	
	void Awake()
	{
		instance = this;
		// Subscribed in Awake and removed in OnDestroy, as is the static StopSituation subscription
		// made in Start.
		Patch.onBusEnterAny += OnBusEnterAnyPatch;
		ownTransform = transform;
	}
	
	public Transform GetTransform()
	{
		return ownTransform;
	}
	
	bool aboveRoad = true;
	
	StopSituation targetSitation;
	
	CarWhiskers whiskers;
	
	AudioSource sound;
	
	[SerializeField]
	Renderer[] graphics;
	
	bool chooseJeep = false;
	
	void Start()
	{
		whiskers = GetComponent<CarWhiskers>();
		car = GetComponent<Car>();
		// Hands the Car this delegate, so forward or brake input follows the state as decided in
		// ThrottleFunction.
		car.throttleFunction = ThrottleFunction;
		
		car.locked = true;
		
		busTransform = Bus.GetInstance().GetTransform();
		offroadTimer = new StopWatch();
		
		// Same 5000-unit lift as Hide, so the car starts out of play while its state is still
		// None.
		ownTransform.position += new Vector3(0, 5000, 0);
		
		sound = GetComponentInChildren<AudioSource>();
		
		StopSituation.onBusDrivingInAny += OnBusDrivingIntoSituation;
	}
	
	
	void OnBusDrivingIntoSituation (StopSituation situation)
	{
		// Any situation other than a car crossing sends this car away. Hide does nothing if the
		// car is already None.
		if (situation.GetSituationType() != StopSituation.SituationType.CarCrossing)
		{
			Hide();
		}
	}
	
	void OnBusEnterAnyPatch (Patch patch, EntryMarker marker)
	{
		// A car that is waiting at a crossing, crossing or driving is never moved to a new patch
		// entry.
		if (state != State.None && state != State.WaitingForBus)
		{
			return;
		}
		
		List<EntryMarker> all = patch.GetAllEntries();
		// Removing the bus's own entry makes the car appear at one of the patch's other entries.
		all.Remove(marker);
		
		int chooseOne = Mathf2.BetterRandomInt(0, all.Count-1);
		EntryMarker spot = all[chooseOne];
		
		Transform spotTransform = spot.GetTransform();
		
		WaitForBus(spotTransform.position, spotTransform.forward);
	}
	
	// Update is called once per frame
	void Update () {
		switch (state)
		{
			case State.WaitingAtCrossing:
				WaitingUpdate();
				break;
			case State.WaitingForBus:
				WaitingForBusUpdate();
				break;
			case State.None:
				break;
			case State.Normal:
				NormalDriveUpdate();
				break;
			case State.Crossing:
				CrossingDriveUpdate();
				break;
		}
	}
	
	public State GetState()
	{
		return state;
	}
	
	void WaitingUpdate()
	{
		car.steerInput = 0;
	}
	
	void WaitingForBusUpdate()
	{
		car.steerInput = 0;
		
		float distance = Vector3.Distance(busTransform.position, ownTransform.position);
		
		// With the default 30 the car waits until the bus is within 30 units. Resetting the timer
		// here gives NormalDriveUpdate a fresh off-road count.
		if (distance <= busDistanceBeforeStartAccel)
		{
			offroadTimer.Reset();
			state = State.Normal;
		}
	}
	
	void CrossingDriveUpdate()
	{
		Vector3 towards = targetSitation.GetStopPosition() - ownTransform.position;
		
		// The sign of y tells the side of the target. With forward (0,0,1) and a target at
		// (1,0,0), y is -1, so the else branch steers +1. A target at (-1,0,0) gives y = 1 and
		// steers -1.
		if (Vector3.Cross(towards, ownTransform.forward).y > 0)
		{
			car.steerInput = -1;
		} else
		{
			car.steerInput = 1;
		}
		
		float angle = Vector3.Angle(ownTransform.forward, towards);
		// Steering is scaled by the angle still to turn. For example, 45° with steerDegreeSecond
		// 90 gives 0.5; this value is not clamped.
		car.steerInput *= angle / car.steerDegreeSecond;
	}
	
	void NormalDriveUpdate()
	{		
		float distance = Vector3.Distance(busTransform.position, ownTransform.position);
		
		float inRange = Mathf.Clamp(distance, busDistanceBeforeStartAccel, busDistanceBeforeFullAccel);
		// With the defaults 30 and 50, and minSpeed 10 and maxSpeed 20, a distance of 40 gives 0.5
		// and a top speed of 15. Distances of 30 or less give 10, and 50 or more give 20.
		float normalizedInRange = (inRange - busDistanceBeforeStartAccel) / (busDistanceBeforeFullAccel - busDistanceBeforeStartAccel);
		float appropriateMaxSpeed = minSpeed + ((maxSpeed - minSpeed) * normalizedInRange);
		
		
		// car.maxSpeed is only ever raised here, so the car keeps the highest limit it has
		// reached.
		if (appropriateMaxSpeed > car.maxSpeed)
		{
			car.maxSpeed = appropriateMaxSpeed;
		}
		
		var isMaxSpeed = car.GetVelocity() >= car.maxSpeed;
		
		// Leaving the road restarts the timer. While the car stays off the road at top speed, the
		// timer decides; the removeDistance check runs only when neither of the other branches
		// applies.
		if (car.IsAboveRoad() != aboveRoad)
		{
			aboveRoad = car.IsAboveRoad();
			if (!aboveRoad)
			{
				offroadTimer.Reset();
			}
		} else if (!aboveRoad && isMaxSpeed)
		{
			float time = offroadTimer.GetTime();
			
			// Hidden only after staying off the road for offRoadTimeBeforeHide seconds while
			// driving at the car's top speed.
			if (time >= offRoadTimeBeforeHide)
			{
				Hide();
			}
		} else if (distance > removeDistance)
		{
			Hide();
		}
	}
	
	public float offRoadTimeBeforeHide = 2;
	
	public float removeDistance = 300;
	
	public void WaitForBus(Vector3 position, Vector3 forward)
	{
		Debug.Log ("wait for bus");
		state = State.WaitingForBus;
		
		// Zero speed and unlocking let the car sit still, braking, until WaitingForBusUpdate
		// switches it to Normal.
		car.ImmediateSetSpeed(0);
		car.locked = false;
		
		ownTransform.position = position;
		ownTransform.forward = forward;
		
		SetRandomGraphic();
	}
	
	void SetRandomGraphic()
	{
		// Alternates between renderer 0 and 1 on each placement and disables every other renderer
		// in graphics.
		int chooseIndex = chooseJeep ? 0 : 1;
		chooseJeep = !chooseJeep;
		for (int i = 0; i < graphics.Length; i++)
		{
			graphics[i].enabled = i == chooseIndex;
		}
	}
	
	public void WaitForCrossing(Vector3 position, Vector3 forward, StopSituation situation)
	{
		Debug.Log ("wait for crossing");
		state = State.WaitingAtCrossing;
		
		car.ImmediateSetSpeed(0);
		car.locked = false;
		
		ownTransform.position = position;
		ownTransform.forward = forward;
		
		targetSitation = situation;
		// Unsubscribed in OnEnterStopSituation, so each WaitForCrossing yields a single crossing
		// callback.
		targetSitation.onAICarTouch += OnEnterStopSituation;
		
		SetRandomGraphic();
	}
	
	/// <summary>
	/// Ends a crossing: turns the whiskers back on after StartCrossing turned them off, clears the
	/// steering, resumes Normal driving and raises onAIVehicleCrossed.
	/// </summary>
	void OnEnterStopSituation (StopSituation situation)
	{
		Debug.Log ("OnEnterStopSituation");
		targetSitation.onAICarTouch -= OnEnterStopSituation;
		
		car.normalEvadeDirectionOverride = Car.SteerDirection.None;
		car.steerInput = 0;
		
		whiskers.Toggle(true);
		
		offroadTimer.Reset();
		
		state = State.Normal;
		
		if (onAIVehicleCrossed != null)
		{
			onAIVehicleCrossed(this);
		}
	}
	
	/// <summary>
	/// Unlike the Wait methods, this leaves car.locked, the speed and the graphic as they are.
	/// </summary>
	public void StartDrivingAt(Vector3 position, Vector3 forward)
	{
		Debug.Log ("StartDrivingAt");
		car.normalEvadeDirectionOverride = Car.SteerDirection.None;
		
		ownTransform.position = position;
		ownTransform.forward = forward;
		
		offroadTimer.Reset();
		
		state = State.Normal;
	}
	
	public void StartCrossing()
	{
		Debug.Log ("StartCrossing");
		// If the car was not placed with WaitForCrossing, only an error is logged and the state
		// stays as it is.
		if (state != State.WaitingAtCrossing)
		{
			Debug.LogError ("Need to placed using WaitForCrossing() first");
		} else
		{
			whiskers.Toggle(false);
			state = State.Crossing;
			sound.Play();
		}
	}
	
	void FixedUpdate()
	{
	}
	
	public void Hide()
	{
		Debug.Log ("Hide");
		
		// Skipping an already hidden car keeps the 5000-unit lift from stacking.
		if (state != State.None)
		{
			ownTransform.position += new Vector3(0, 5000, 0);
			
			car.locked = true;
			
			state = State.None;
		}
	}
	
	Car.ThrottleInput ThrottleFunction()
	{
		// Both waiting states and None brake; only Normal and Crossing drive forward.
		switch (state)
		{
			case State.Normal:
			case State.Crossing:
				return Car.ThrottleInput.Forward;
			default:
				return Car.ThrottleInput.Brake;
		}
	}
	
	void OnDestroy()
	{
		Patch.onBusEnterAny -= OnBusEnterAnyPatch;
		StopSituation.onBusDrivingInAny -= OnBusDrivingIntoSituation;
	}
}
