/*
 * Rotates this object about z to follow the cursor around its position while it is dragged. Each
 * frame Update measures the signed angle between the previous and current cursor world points as
 * seen from the object, adds it to currentAngle, clamps it to minAngle..maxAngle when limitAngle
 * is set, and applies it as the z rotation. When not dragging and rollOnIdle is set, the angle
 * moves toward idleRollToAngle at rollBackSpeed degrees per second. A touch syncs currentAngle and
 * starts the drag, and a release anywhere ends it.
 */
using UnityEngine;

[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class DragRotate : MonoBehaviour {
	public float minAngle;
	public bool limitAngle = true;
	public float maxAngle = 90;
	private float currentAngle;
	private bool dragging;
	private Vector3 lastDragScreenPoint;

	public bool rollOnIdle = true;
	public float rollBackSpeed = 3f;
	public float idleRollToAngle;
	
	void Start () {
	}
	
	public float GetPercentageRotated()
	{
		// Fraction of the allowed range turned, e.g. minAngle 0, maxAngle 90 and currentAngle 45
		// give 0.5.
		return (currentAngle - minAngle)/(maxAngle - minAngle);
	}
	// Update is called once per frame
	void Update () {
		if (dragging)
		{
			Vector3 objScreen = this.transform.position;
			Vector3 objMouseVector = lastDragScreenPoint - objScreen;
			Vector3 mouseScreen = Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
			lastDragScreenPoint = mouseScreen;
			Vector3 mouseObjVector = mouseScreen - objScreen;
			
			objMouseVector.z = 0f;
			mouseObjVector.z = 0f;
			
			objMouseVector.Normalize();
			mouseObjVector.Normalize();
			
			// Vector3.Angle is unsigned, 0 to 180, so the cross product below supplies the sign.
			float angle = Vector3.Angle(objMouseVector, mouseObjVector);
			bool clockwise = Vector3.Cross(objMouseVector, mouseObjVector).z > 0;
			// A positive cross product z makes the step positive and currentAngle grows; otherwise
			// it shrinks.
			angle = clockwise ? angle : -angle;
			Debug.Log("angle " + angle);
			Debug.Log("currentAngle " + currentAngle);
			currentAngle += angle;
			if (limitAngle) {
				currentAngle = Mathf.Min(currentAngle, maxAngle);
				currentAngle = Mathf.Max(currentAngle, minAngle);
			}
			transform.rotation = Quaternion.Euler(0f, 0f, currentAngle);
		} else if (rollOnIdle)
		{
			// MoveTowards never overshoots the target; e.g. rollBackSpeed 3 at a 0.02 second frame
			// moves at most 0.06 degrees.
			currentAngle = Mathf.MoveTowards(currentAngle, idleRollToAngle, Time.deltaTime * rollBackSpeed);
			transform.rotation = Quaternion.Euler(0f, 0f, currentAngle);
		}
	}
	
	void OnTouch (UnityInputDetectorTouch touch)
	{
		// Euler z is always 0..360, so with negative limits an angle past 180 is mapped below zero,
		// e.g. 350 becomes -10, so clamping works; one up to 180 stays as it is.
		if (minAngle < 0f && transform.rotation.eulerAngles.z > 180f)
		{
			currentAngle = 0f -360f + transform.rotation.eulerAngles.z;
		}
		else if (minAngle >= 0f)
		{
			currentAngle = transform.rotation.eulerAngles.z;
		}
		// Seeding the previous point here makes the first Update measure from where the touch
		// began.
		lastDragScreenPoint = Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
		dragging = true;
	}
	

	void OnTouchReleaseAnywhere (UnityInputDetectorTouch touch)
	{
		dragging = false;
	}
	
	public void StopDragging()
	{
		dragging = false;
	}
}
