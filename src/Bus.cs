/*
 * Wraps a Car component with player throttle, tilt steering, a timed boost, collision recovery and
 * scripted auto-driving to a point, and saves the bus pose between sessions. Awake publishes the
 * singleton and caches components. Start records the car's original speed, acceleration and
 * steering values, makes ThrottleFunction the car's throttle source and restores the saved pose.
 * Throttle, Brake, Update and the auto-drive state machine all write the shared throttleInput
 * field, which ThrottleFunction hands to the car and then clears. collisionState moves from
 * Halting to Correcting to None on Invoke timers, while Sliding lasts until contact ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bus : MonoBehaviour
{

public BusRearCamera rearCamera;
	
/// <summary>
/// Halting and Correcting follow a head-on or rear bump and are cleared by timers; Sliding marks a
/// glancing contact and is cleared on collision exit.
/// </summary>
public enum CollisionState
{
	None,
	Halting,
	Correcting,
	Sliding
}
CollisionState collisionState = CollisionState.None;

/// <summary>
/// Degrees of tolerance around the bus's forward axis: a contact normal this close to forward or to
/// backward counts as a bump, not a slide. With 30, angles from 0 to 30 and from 150 to 180 are
/// bumps.
/// </summary>
public float bumpCollisionAngle = 30.0f;
public delegate void OnShakeFromBump();
public event OnShakeFromBump onShakeFromBump;
public delegate void OnCrash();
public event OnCrash onCrash;
public delegate void OnSetPosition();
/// <summary>
/// This is a plain delegate field rather than an event, so outside code can assign or invoke it
/// directly; SetPosition calls it after each move.
/// </summary>
public OnSetPosition onSetPosition;
public BusInsideCamera insideCamera;
public Renderer roofRenderer;

Car car;
float steerInput = 0;
Transform ownTransform;

public SteeringWheel steeringWheel;	

/// <summary>
/// Set in Awake to the last Bus that woke; other components read it in their Start, so it is null
/// before Awake has run.
/// </summary>
static Bus instance;
public static Bus GetInstance()
{
	return instance;
}
void Awake()
{
	instance = this;
	busEvents = GetComponent<BusEvents>();
	car = GetComponent<Car>();
	ownTransform = transform;
}

/// <summary>
/// Captured from the car in Start; throttle, boost and auto-drive scale or restore the car's values
/// from these, so they must be read before any of those run.
/// </summary>
float origMaxSpeed;
float origSteerSpeed;

void Start()
{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			windowsMaterial.SetFloat("_Alpha", iosWindowTransparency);
		else
			windowsMaterial.SetFloat("_Alpha", editorWindowTransparency);
		seats = GetComponentsInChildren<Seat>();
		
		// Each child collider without a rigidbody gets a kinematic one, so it moves with the bus
		// as a kinematic body that physics forces do not push.
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach(Collider c in colliders)
		{
			if(c.rigidbody == null)
			{
				Rigidbody r = c.gameObject.AddComponent<Rigidbody>();
				r.isKinematic = true;
			}
		}
		
		origSteerSpeed = car.steerDegreeSecond;
		origAccel = car.accel;
		// From here on the car gets its throttle only by calling ThrottleFunction, so any
		// throttleInput set in this class reaches the car through that call.
		car.throttleFunction = ThrottleFunction;
		origMaxSpeed = car.maxSpeed;
		
		// The save is keyed by the object's name, matching what OnDestroy writes. With no save the
		// bus starts at the origin facing world forward, and only the saved facing direction is
		// restored.
		Hashtable data = SaveGame.Load(name);
		if(data != null)
		{
			Quaternion savedRotation = (Quaternion)data["rotation"];
			SetPosition((Vector3)data["position"], savedRotation * Vector3.forward);
		}
		else
		{
			SetPosition(Vector3.zero, Vector3.forward);	
		}
		boostRenderers.ForEach(r => r.enabled = false);
		
		// Steering speed is halved while the inside camera is visible and restored when it is
		// hidden; an original 90 degrees per second becomes 45.
		insideCamera.onToggleVisible += new BusInsideCamera.OnToggleVisible(OnInsideCameraToggle);
}
void OnInsideCameraToggle(bool on)
{
	car.steerDegreeSecond = on ? origSteerSpeed * 0.5f: origSteerSpeed;
}
Car.ThrottleInput ThrottleFunction()
{
	// The pending input is consumed: the field is reset to None after it is read, so a Forward or
	// Brake set once lasts for one read by the car. While boosting outside auto-drive, the result
	// is Forward whatever was pending.
	Car.ThrottleInput input = throttleInput;
	if(boosting && !autoDriving)
		input = Car.ThrottleInput.Forward;
	throttleInput = Car.ThrottleInput.None;
	return input;
}
public List<Seat> GetSeats()
{
	return new List<Seat>(seats);
}
/// <summary>
/// playerControl gates Throttle, Brake and the input branch of Update; TogglePlayerControl changes
/// it.
/// </summary>
bool playerControl = true;
float autoDriveSpeedPerc = 0.5f;
Car.ThrottleInput throttleInput = Car.ThrottleInput.None;
/// <summary>
/// Kept so that a bump can push the bus back in proportion to the last throttle request.
/// </summary>
float lastThrottlePercentage = 0;
public float speedPercWhileColliding = 0.3f;

public float boostSpeedMultiplier = 1.2f;
public float boostDuration = 2.0f;
[SerializeField] public float boostAccelMultiplier = 4;
bool boosting;
float origAccel;
/// <summary>
/// Ignored while auto-driving, without player control, or while looking back. Otherwise it queues
/// Forward and sets top speed to origMaxSpeed times the percentage, or times boostSpeedMultiplier
/// while boosting. With an original 20, 0.5 gives 10 and a boost gives 24. When not boosting, a
/// percentage of zero or less calls Brake instead. It always returns true.
/// </summary>
public bool Throttle(float percentage)
{
	lastThrottlePercentage = percentage;
	if(autoDriving == false && playerControl && !insideCamera.IsLookingBack())
	{
		throttleInput = Car.ThrottleInput.Forward;
		
		percentage = boosting ? boostSpeedMultiplier : percentage;
		if(percentage > 0)
		{
			float multiplier = 1;
			switch(collisionState)
			{
			case CollisionState.Halting:
			case CollisionState.Sliding:
				break;	
			}
		
			car.maxSpeed = origMaxSpeed * percentage * multiplier;
		}
		else
		{
			Brake();
		}
	}
	return true;
}
/// <summary>
/// Queues Brake for the car's next throttle read unless auto-driving or player control is off; it
/// always returns true.
/// </summary>
public bool Brake()
{
	if(autoDriving == false && playerControl)
	{
		throttleInput = Car.ThrottleInput.Brake;
	}
	return true;
}
public CollisionState GetCollisionState()
{
	return collisionState;
}
/// <summary>
/// In Driving, Forward is held until the target is within the braking distance ahead. In Braking,
/// Brake is held until the car has nearly stopped.
/// </summary>
public enum AutoDriveState
{
	None,
	Driving,
	Braking
}
AutoDriveState autoDriveState = AutoDriveState.None;
bool autoDriving;
Vector3 autoDriveTarget;
/// <summary>
/// Auto-drive forces steering to zero and takes precedence over player input. Under player control,
/// tilt steering applies only in tilt mode with the inside camera off.
/// </summary>
void Update()
{
	if(autoDriving)
	{
		car.steerInput = 0;
		switch(autoDriveState)
		{
		case AutoDriveState.Driving:
			throttleInput = Car.ThrottleInput.Forward;
			// This is the target in the bus's local space; z is its distance ahead along the bus's
			// forward axis, so a target already behind the bus also triggers braking.
			Vector3 relative = ownTransform.InverseTransformPoint(autoDriveTarget);
			if(relative.z <= breakingDistance)
			{
				autoDriveState = AutoDriveState.Braking;
			}
			break;
		case AutoDriveState.Braking:
			throttleInput = Car.ThrottleInput.Brake;
			// Speed is compared with a near-zero threshold rather than exact zero. Once stopped,
			// speed is pinned to 0, top speed is restored and the car is locked before listeners
			// are told.
			if(car.GetVelocity() < 0.00001f)
			{
				autoDriveState = AutoDriveState.None;
				car.ImmediateSetSpeed(0);
				car.maxSpeed = origMaxSpeed;
				autoDriving = false;
				car.locked = true;
				if(onAutoDriveComplete != null) onAutoDriveComplete();
			}
			break;
		}
	}
	else if(playerControl)
	{
		bool usingTilt = DrivingGame.steeringMode == DrivingGame.SteeringMode.Tilt;
		bool insideCameraOn = insideCamera.IsOn();
		if(usingTilt && !insideCameraOn)
		{
			float inputSteer = 0;
			// In the editor, holding Left Shift steers by mouse: viewport x from 0 to 1 maps to -1
			// to 1, so the screen centre steers straight and the edges give full lock.
			if(Application.isEditor && Input.GetKey(KeyCode.LeftShift))
			{
				Debug.Log("editor tilt steer " + Input.acceleration.x);
				inputSteer = (insideCamera.GetCamera().ScreenToViewportPoint(Input.mousePosition).x - 0.5f) * 2;
			}
			else if(!Application.isEditor)
			{
				Debug.Log("tilt steer " + Input.deviceOrientation + " " + Input.acceleration.x);
				// Device tilt is doubled, so an acceleration.x of 0.5 already reaches full steer
				// after the clamp below.
				inputSteer = Input.acceleration.x * 2f;				
			}
			// Face-up and face-down give no landscape side, so the last other orientation is
			// reused to decide whether to invert; it starts as Portrait.
			DeviceOrientation orientation= Input.deviceOrientation;
			if(orientation == DeviceOrientation.FaceUp || orientation == DeviceOrientation.FaceDown)
				orientation = lastNormalOrientation;
			else
				lastNormalOrientation = orientation;
		
			// Steering is inverted for LandscapeRight, then clamped to the -1 to 1 range that is
			// written to the car.
			if(orientation == DeviceOrientation.LandscapeRight)
				inputSteer = -inputSteer;
			inputSteer = Mathf.Clamp(inputSteer, -1, 1);
			
			car.steerInput = inputSteer;
			
		}
		car.doubleSpeedInEditor = Input.GetKey(KeyCode.Q);
		
		// Looking back forces Brake every frame; Throttle also refuses Forward in that state.
		if(insideCamera.IsLookingBack())
		{
			throttleInput = Car.ThrottleInput.Brake;
		}
		else if(Application.isEditor)
		{
			if(Input.GetKey(KeyCode.W))
			{
				throttleInput = Car.ThrottleInput.Forward;
			}
			else if(Input.GetKey(KeyCode.S))
			{
				throttleInput = Car.ThrottleInput.Brake;
			}
		}
	}
}
public bool IsPlayerControlled()
{
	return playerControl;
}

public float GetMaxSpeed()
{
	return car.maxSpeed;
}
public float GetSpeed()
{
	return car.GetVelocity();
}
[SerializeField] CarBody body;
public void ShakeFromBump()
{
	body.ShakeFromBump();
	if(onShakeFromBump != null)
		onShakeFromBump();
}
public Transform GetTransform()
{
	return ownTransform;	
}

public void SetPosition(Vector3 worldPosition, Vector3 forward)
{
	// The direction is normalized before it is assigned, and onSetPosition listeners run only
	// after both position and facing are set.
	forward.Normalize();
	ownTransform.position = worldPosition;
	ownTransform.forward =forward;
	if(onSetPosition != null)
		onSetPosition();
}
/// <summary>
/// Besides the flag, this unlocks the car and re-enables whisker checks, undoing the lock that
/// auto-drive completion sets and the whisker-ignore it started with. The bus collider is switched
/// on or off along with control.
/// </summary>
public void TogglePlayerControl(bool _playerControl)
{
	playerControl = _playerControl;
	car.locked = false;
	car.ignoreWhiskers = false;
	collider.enabled = _playerControl;
	steeringWheel.Toggle(playerControl);
}
public bool IsAutoDriving()
{
	return autoDriving;
}
float breakingDistance;

public delegate void OnAutoDriveComplete();
public event OnAutoDriveComplete onAutoDriveComplete;
/// <summary>
/// Clears collision recovery and boost timers first so they cannot change state mid-drive. It then
/// disables the bus collider and snaps the car to autoDriveSpeedPerc of the original top speed
/// before estimating where to start braking.
/// </summary>
public bool AutoDriveTo(Vector3 worldPosition)
{
	CancelInvoke("CollisionSlide");
	CancelInvoke("DisableWhiskers");
	collisionState = CollisionState.None;
	car.ignoreWhiskers = true;
	CancelInvoke("EndBoost");
	EndBoost();
	
		
		
	autoDriving = true;
	collider.enabled = false;
	car.maxSpeed = autoDriveSpeedPerc * origMaxSpeed;
	car.ImmediateSetSpeed(car.maxSpeed);
	autoDriveTarget = worldPosition;
	
	// averages times averages, we're not trying to hit the target exactly.
	float avgVel = car.maxSpeed * 0.5f;
	float avgTime = (car.maxSpeed / car.GetBreakDeceleration());
	
	avgTime += Time.deltaTime; // breaking doesn't happen until we're already moving forward.
	// With an original top speed of 20, the speed here is 10. A deceleration of 5 and a 0.02 s
	// frame give 2.02 s and an average speed of 5, so braking starts 10.1 units before the target.
	breakingDistance = avgTime * (avgVel);
	
	autoDriveState = AutoDriveState.Driving;
	return true;
}
void OnCollisionEnter(Collision collision)
{
	// The handler does nothing during auto-drive or while a collision state is active, so a second
	// contact cannot restart recovery. Only the first contact point's normal is tested.
	if(IsAutoDriving() || collisionState != CollisionState.None)
		return;
		
	float angle = Vector3.Angle(collision.contacts[0].normal, ownTransform.forward);
	bool bump = angle <= bumpCollisionAngle || angle >= (180 - bumpCollisionAngle);
	if(bump && !insideCamera.IsOn())
	{
		// The bus is sent backwards at last throttle times top speed times
		// speedPercWhileColliding; 1 × 20 × 0.3 gives -6.
		car.ImmediateSetSpeed(-lastThrottlePercentage * car.maxSpeed * speedPercWhileColliding);
		collisionState = CollisionState.Halting;
		// After 3 seconds CollisionSlide moves to Correcting, and 3 seconds later DisableWhiskers
		// returns to None, so a bump blocks new collision handling for about 6 seconds.
		Invoke("CollisionSlide", 3);
		bumpParticles.Play();
		if(boosting)
		{
			CancelInvoke("EndBoost");
			EndBoost();
		}
		if(onCrash != null)
			onCrash();
	}
	else
	{
		// This branch covers a glancing contact, or any contact while the inside camera is on.
		collisionState = CollisionState.Sliding;
	}	
}
void OnCollisionExit(Collision c)
{
	if(collisionState == CollisionState.Sliding)
	{
		collisionState = CollisionState.None;
	}
}
void CollisionSlide()
{
	collisionState = CollisionState.Correcting;
	Invoke("DisableWhiskers", 3f);
}
void DisableWhiskers()
{
	collisionState = CollisionState.None;
}
[SerializeField] string _________________________________________________s0;
[SerializeField] ParticleSystem bumpParticles;

public void ToggleRoof(bool on)
{
}
public SeatingCamera seatingCamera;
[SerializeField] Collider seatingGameDragArea;
[SerializeField] SeatingGameWaitingSpot[] seatingGameWaitPoints;
public SeatingGameWaitingSpot[] GetSeatingGameWaitSpots()
{
	return seatingGameWaitPoints;
}
public Collider GetSeatingGameDragArea()
{
	return seatingGameDragArea;
}
[SerializeField] Transform seatingWalkInSpot;
[SerializeField] Transform seatingWalkOutSpot;


public Transform GetSeatingWalkInSpot()
{
	return seatingWalkInSpot;
}
public Transform GetSeatingWalkOutSpot()
{
	return seatingWalkOutSpot;
}

[SerializeField] Material windowsMaterial;
[SerializeField] float editorWindowTransparency = 0.6f;
[SerializeField] float iosWindowTransparency = 0.8f;
BusEvents busEvents;
Seat[] seats;
/// <summary>
/// Calling again while boosting restarts the timer, so the boost ends boostDuration after the
/// latest call. Acceleration is set from the original value rather than the current one, so
/// repeated boosts do not compound.
/// </summary>
public void Boost()
{
	CancelInvoke("EndBoost");
	boosting= true;
	car.accel = origAccel * boostAccelMultiplier;
	Invoke("EndBoost", boostDuration);
	boostRenderers.ForEach(r => r.enabled = true);
}
void EndBoost()
{
	car.accel = origAccel;
	boosting = false;
	boostRenderers.ForEach(r => r.enabled = false);
}
DeviceOrientation lastNormalOrientation = DeviceOrientation.Portrait;
[SerializeField] List<Renderer> boostRenderers;
void OnDestroy()
{
	// Position and rotation are saved under the object's name, the same key Start loads.
	Hashtable data = new Hashtable();
	data["position"] = ownTransform.position;
	data["rotation"] = ownTransform.rotation;
	SaveGame.Save(name, data);
}
}
