/*
 * Spins an object about its Y axis from horizontal drags. While one tracked finger, or the mouse
 * in the editor, is down, each frame's change in corrected viewport x becomes a rotation. After
 * release, the last speed decays to zero. OnTouch and OnTouchReleaseAnywhere set and clear the
 * single tracked finger id that picks the branch in Update.
 */
using UnityEngine;

public class DragRotateBus : MonoBehaviour
{
	private SphereCollider ownCollider;
	
	private Transform ownTransform;
	private Vector3 lastPosition;
	private float speed, angle;
	public float viewportToAngle = 180;
	public float deceleration = 90;
	public float maxRotationSpeed = 180; // in angles

	private int fingerId = -1;

	void Start()
	{
		ownCollider = collider as SphereCollider;
		ownTransform = transform;
		angle = ownTransform.rotation.eulerAngles.y;
	}

	private Vector3 GetInputPosition()
	{
		if (Application.isEditor)
		{
			return Input.mousePosition;
		}
		else
		{
			// On devices the finger's touch is found by its id: its index changes as other
			// fingers lift.
			return System.Array.Find(Input.touches, t => t.fingerId == fingerId).position;
		}
	}

	private Vector3 GetCorrectedViewportPosition()
	{
		float ratio = Screen.height/(float)Screen.width;
		Debug.Log("ratio " + ratio + " " + Screen.height + " " + Screen.width);
		Vector3 inputPosition = GetInputPosition();
		Debug.Log("input position " + inputPosition);
		// x is scaled by height/width before the viewport conversion. On a full-screen 1024x768
		// landscape camera, x 512 becomes 384, then 0.375 in viewport.
		inputPosition.x *= ratio;
		Debug.Log("corrected position " + inputPosition);
		inputPosition = Camera.mainCamera.ScreenToViewportPoint(inputPosition);
		Debug.Log("viewport position " + inputPosition);
		return inputPosition;
	}

	void Update()
	{
		if (fingerId > -1)
		{
			Vector3 position = GetCorrectedViewportPosition();
			float delta = position.x - lastPosition.x;
			Debug.Log("delta " + delta);
			// With viewportToAngle 180, a drag of 0.1 viewport to the right turns the object by
			// -18 degrees.
			float rotation = -delta * viewportToAngle;
			ownTransform.Rotate(0, rotation, 0);
			lastPosition = position;
			// Speed is kept in degrees per second so the coast after release starts at the drag's
			// last rate.
			speed = rotation / Time.deltaTime;
		}
		else
		{
			// Decay happens before clamping, so a fast flick first loses deceleration times
			// deltaTime and is then capped at maxRotationSpeed.
			speed = Mathf.MoveTowards(speed, 0, deceleration * Time.deltaTime);
			speed = Mathf.Clamp(speed, -maxRotationSpeed, maxRotationSpeed);
			ownTransform.Rotate(0, speed * Time.deltaTime, 0);
		}
	}
	
	private Vector3 GetFloorPositionFromInput()
	{
		//Raycast to object
		RaycastHit raycastHit;
		if (!ownCollider.Raycast(Camera.mainCamera.ScreenPointToRay(GetInputPosition()), out raycastHit, float.MaxValue))
		{
			Debug.Log("Raycast missed");
			return Vector3.zero;
		}

		Vector3 position = raycastHit.point;
		position = ownTransform.InverseTransformPoint(position); //Transform to local space
		position.y = 0; //Set position to ball center
		position = ownTransform.TransformPoint(position); //Transform to world space
		return position;
	}

	private void OnTouch(UnityInputDetectorTouch touch)
	{
		if (fingerId == -1)
		{
			fingerId = touch.fingerId;
			lastPosition = GetCorrectedViewportPosition();
		}
	}

	private void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch)
	{
		if (fingerId == touch.fingerId)
		{
			fingerId = -1;
		}
	}
}
