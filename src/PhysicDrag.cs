/*
 * Drags a rigidbody toward the mouse during the physics step. FixedUpdate takes the velocity that
 * would close the gap to the cursor point plus the start offset in one step, caps its magnitude at
 * maxPower, and moves the rigidbody by that velocity over the step. With lockOnRelease the body is
 * non-kinematic only while dragged. Stages go out as OnDragStart, OnDrag and OnDragEnd to
 * listeners and then this object.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class PhysicDrag : MonoBehaviour {
	private bool dragging;
	private Vector3 offset;
	List<GameObject> listeners;
	public bool lockOnRelease;
	public bool useOffset = true;
	public float maxPower = 3f;
	
	void Awake()
	{
		listeners = new List<GameObject>();
	}
	
	void Start () {
	
	}
	
	void FixedUpdate ()
	{
		if (dragging)
		{
			
			Vector3 desiredPoint = Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition) + offset;
			// Both points drop z, so the move has no z part and the body keeps its depth.
			desiredPoint.z = 0f;
			Vector3 currentPoint = transform.position;
			currentPoint.z = 0f;
			Vector3 dif = desiredPoint - currentPoint;
			
			// E.g. a 0.1 gap at a 0.02 step is 5 units per second; maxPower 3 caps it, so the body
			// moves 0.06 this step.
			dif *= 1f/Time.fixedDeltaTime;
			float difMag = dif.magnitude;
			dif.Normalize();
			dif *= Mathf.Min(difMag, maxPower);
			rigidbody.MovePosition(rigidbody.position + dif * Time.fixedDeltaTime);
			Dispatch("OnDrag");
		}
	}
	
	void OnEnable()
	{
		// Re-enabling clears the drag silently, without OnDragEnd or a kinematic change.
		dragging = false;
	}
	
	void OnTouch (UnityInputDetectorTouch touch)
	{
		if (enabled)
		{
			StartDragging();
		}
		
	}
	
	void OnTouchReleaseAnywhere (UnityInputDetectorTouch touch)
	{
		// A release by any finger ends the drag here without sending OnDragEnd, unlike
		// StopDragging.
		dragging = false;
		if (lockOnRelease)
		{
			rigidbody.isKinematic = true;
		}
	}
	
	
	public void StartDragging()
	{
		
		Vector3 mouseWorldPos = Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
		mouseWorldPos.z = transform.position.z;
		
		//Get the offset from the touch-point to the lerp position. This will enable us to keep the same offset while dragging.
		offset = transform.position - (mouseWorldPos);
		
		dragging = true;
		if (lockOnRelease)
		{
			rigidbody.isKinematic = false;
		}
		Dispatch("OnDragStart");
	}
	
	public void StopDragging()
	{
		if (dragging)
		{
			if (lockOnRelease)
			{
				rigidbody.isKinematic = true;
			}
			dragging = false;
			
			Dispatch("OnDragEnd");
		}
		
		
	}
	
	public void AddEventListener(GameObject go)
	{
		listeners.Add (go);
	}
	
	public void RemoveEventListener(GameObject go)
	{
		listeners.Remove (go);
	}
	
	private void Dispatch(string message)
	{
		// Walking from the end lets destroyed listeners be removed in place without skipping
		// entries.
		for (int i = listeners.Count-1; i >= 0; i--)
		{
			GameObject go = listeners[i];
			if (go)
			{
				go.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				listeners.RemoveAt(i);
			}
		}
		gameObject.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
	}	
}
