/*
 * Drags a rigidbody toward the point under one finger, on a virtual surface at distanceFromCamera
 * from the camera. OnTouch claims the drag for that finger. FixedUpdate then sets the velocity
 * toward the target on each step. When the same finger lifts, the state becomes released, and the
 * next FixedUpdate restores gravity and goes idle. GetTarget does the ray-to-surface projection
 * and is also used by EnginePart to size parts.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class PhysDrag : DispatchingMonoBehaviour
{
    public Vector3 relativePlaneRotationToCamera;
	public float distanceFromCamera;

	float maxSpeed = 12f;
	/// <summary>
	/// -1 means no finger owns the drag.
	/// </summary>
	int fingerid = -1;
	
	private enum DraggableState {none, dragged, released};
	private DraggableState state;
	
	private Vector3 startPosition;
	private Vector3 lastDirPointed;
	private Vector3 targetPosition;
	private Vector3 direction;
	private float dxtarget;
	
	private Matrix4x4 matrix;
	
	
	Collider[] colliders;
	
    void Awake()
	{
		colliders = GetComponentsInChildren<Collider>();
    }
    
    void Start()
	{
		state = DraggableState.released;
		// The surface orientation relative to the camera is composed into matrix once, so camera
		// rotation changes after Start do not affect it.
		Vector3 rot = relativePlaneRotationToCamera - Camera.mainCamera.transform.rotation.eulerAngles;
		Quaternion rotq = Quaternion.Euler(rot);
		matrix.SetTRS(Vector3.zero,rotq,Vector3.one);

		lastDirPointed = Vector3.Normalize(gameObject.transform.position-Camera.mainCamera.transform.position);
	}
	



    void Update()
	{

    }
    
    void FixedUpdate()
	{
		switch (state) {
			case DraggableState.dragged:
				ApplyDragVelocity();
				break;

			case DraggableState.released:
				ReleaseDraggable();
				break;
		}
    }
    
    void OnTouch(UnityInputDetectorTouch touch)
	{
		fingerid = touch.fingerId;
		
		state = DraggableState.dragged;
		startPosition = gameObject.transform.position;
		targetPosition = gameObject.transform.position;
		rigidbody.useGravity = false;
		// Gravity is off and the body stays dynamic during the drag, so velocity changes move it.
		rigidbody.isKinematic = false;
    }
	
	void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch) {
		if (state == DraggableState.dragged && touch.fingerId == fingerid) {
			state = DraggableState.released;
			fingerid = -1;
		}
	}
	
	public Vector3 GetTarget(Vector3 direction)
	{
		// GetTarget finds where the ray along direction meets a surface facing dec at
		// distanceFromCamera from the camera. The distance equals distanceFromCamera divided by
		// the cosine of the angle. For example, a distance of 5 and an angle of 60 degrees give
		// tan 1.732, an offset of 8.66 and a distance of 10. The result grows without bound as the
		// angle nears 90 degrees.
		Vector3 dec = matrix.MultiplyPoint3x4(Camera.mainCamera.transform.forward);

		float angle = Vector3.Angle(dec,direction);
		float xscreendec = distanceFromCamera * Mathf.Tan(angle*Mathf.Deg2Rad);
		float distance = Mathf.Sqrt(Mathf.Pow(distanceFromCamera,2) + Mathf.Pow(xscreendec,2));
		return Camera.mainCamera.transform.position + direction * distance;
	}
	
	public void SetMaxDragSpeed(float speed)
	{
		maxSpeed = speed;
	}
	
	public void Activate()
	{
		enabled = true;
	}
	
	public void Deactivate()
	{
		// Releasing first restores gravity and clears the finger, so a disabled drag leaves the
		// body free to fall.
		ReleaseDraggable();
		enabled = false;
	}
	
	void ReleaseDraggable()
	{
		fingerid = -1;
		rigidbody.useGravity = true;
		state = DraggableState.none;
	}
	
	void ApplyDragVelocity()
	{
		DetectFingerMovement();
		
		
		// dxtarget is how far the body has moved since the last finger movement. Once it reaches
		// the start-to-target distance, the velocity is cancelled so the body stops instead of
		// overshooting. Right after OnTouch, start and target coincide, so 0 >= 0 holds and the
		// body is held still.
		if(dxtarget >= Vector3.Distance(startPosition,targetPosition))
		{
			rigidbody.AddForce(-rigidbody.velocity,ForceMode.VelocityChange);
			return;
		}

		// The speed that would reach the target in one physics step. For example, 0.3 m at a 0.02
		// s step is 15 m/s, which the clamp then caps at 12.
		float v = (1/Time.fixedDeltaTime)*Vector3.Distance(transform.position,targetPosition);

		// Limit velocity
		v = Mathf.Min(v,maxSpeed);
		// Equality only occurs when the clamp took effect or the speed was exactly the cap.
		if(v == maxSpeed)
		{
			DispatchMessage("OnMaxSpeedReached");
		}
		
		Vector3 newVel = v*direction;
		
		// Adding the difference as a velocity change sets the velocity to newVel whatever the
		// mass.
		rigidbody.AddForce(newVel-rigidbody.velocity,ForceMode.VelocityChange);
		
		dxtarget = Vector3.Distance(startPosition,transform.position);
	}
	
	// Only to debug from editor with mouse
	private bool DetectMouseMovement()
	{
		if(Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0)
		{
			startPosition = transform.position;
			lastDirPointed = Camera.mainCamera.ScreenPointToRay(Input.mousePosition).direction;
			targetPosition = GetTarget(lastDirPointed);
			
			direction = Vector3.Normalize(targetPosition - startPosition);
			dxtarget = 0;
			return true;
		}
		
		return false;
	}
	
	// Only for device
	private bool DetectFingerMovement()
	{
		// The finger's touch is found by its id: its index changes as other fingers lift.
		Touch finger = System.Array.Find(Input.touches, t => t.fingerId == fingerid);
		
		// If no touch carries the id, Find returns a default Touch.
		if(finger.phase == TouchPhase.Moved)
		{
			startPosition = transform.position;
			lastDirPointed = Camera.mainCamera.ScreenPointToRay(finger.position).direction;
			targetPosition = GetTarget(lastDirPointed);
			
			direction = Vector3.Normalize(targetPosition - startPosition);
			// A new finger position resets the reference point, so the overshoot check measures
			// from here.
			dxtarget = 0;
			return true;
		}
		
		return false;
	}
}
