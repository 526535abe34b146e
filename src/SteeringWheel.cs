/*
 * Steering wheel turned by one dragging finger. The finger's direction in the wheel's local plane,
 * measured against its direction at the grab, is clamped to plus or minus maxAngle. The wheel is
 * rotated by that amount and the car gets it as a steer input from -1 to 1. On release the car's
 * input drops to zero while the wheel eases back to centre. Nothing updates while the wheel is
 * toggled off or the inside camera is off.
 */
using UnityEngine;

public class SteeringWheel : MonoBehaviour {

	[SerializeField]
	private Car car;

	public float maxAngle = 45;

	private bool on = true;

	private int fingerId = -1;

	private bool dragging;

	private Transform ownTransform;

	private float currentAngle;
	/// <summary>
	/// Smoothing time for the return to centre after release.
	/// </summary>
	public float dampTime = .7f;

	[SerializeField]
	private BusInsideCamera insideCamera;

	private float initialAngle;

	private float steerInput;

	private Bus bus;


	Vector3 viewDragStartPoint;

	void Awake() {
	}

	void Start() {
		bus = Bus.GetInstance();
		ownTransform = transform;
	}

	void OnTouch(UnityInputDetectorTouch touch) {
		if(dragging) {
			Debug.Log("SteeringWheel already dragging " + touch.fingerId);
			return;
		}

		// A second finger is refused while one finger holds the wheel.
		if(fingerId > -1) {
			Debug.Log("SteeringWheel refuse " + touch.fingerId);
			return;
		}

		Debug.Log("SteeringWheel start " + touch.fingerId);

		fingerId = touch.fingerId;

		Vector3 localFinger = GetLocalFinger();

		initialAngle = Vector3.Angle(Vector3.forward, localFinger);

		// The start angle is stored with its sign flipped, so Update adds it to cancel the grab
		// direction. A grab at 30 degrees followed by a move to 50 turns the wheel by 20.
		if (Vector3.Cross(Vector3.forward, localFinger).y > 0) {
			initialAngle = -initialAngle;
		}




		viewDragStartPoint = insideCamera.GetCamera().ScreenToViewportPoint(touch.position);


		// x is scaled by the aspect ratio; at 1920 by 1080, a viewport x of 0.5 becomes about
		// 0.89.
		MakeRatioIndependent(ref viewDragStartPoint);


		dragging = true;
	}

	public bool IsOn() {
		return on;
	}

	void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch) {

		if (!dragging) {
			return;
		}

		// Releases from other fingers do not stop the drag.
		if (touch.fingerId != fingerId) {
			Debug.Log("SteeringWheel refuse release " + touch.fingerId);
			return;
		}
		Debug.Log("SteeringWheel stop " + touch.fingerId);
		fingerId = -1;
		dragging = false;
	}

	private Vector3 GetLocalFinger() {
		Vector3 mousePosition;

		if (UnityEngine.Application.isEditor) {
			mousePosition = Input.mousePosition;
		} else {
			mousePosition = System.Array.Find(Input.touches, t => t.fingerId == fingerId).position;
		}

		Ray ray = insideCamera.GetCamera().ScreenPointToRay(mousePosition);
		RaycastHit hit;
		// A ray that misses the wheel is taken where it meets the wheel's plane.
		float distance;
		if (!collider.Raycast(ray, out hit, float.MaxValue) && new Plane(ownTransform.up, ownTransform.position).Raycast(ray, out distance))
			hit.point = ray.GetPoint(distance);

		Vector3 localTouchPoint = ownTransform.InverseTransformPoint(hit.point);
		// Dropping local y and normalizing leaves a unit direction in the wheel's own plane.
		localTouchPoint.y = 0;
		localTouchPoint.Normalize();
		return localTouchPoint;
	}

	private void MakeRatioIndependent (ref Vector3 viewPoint) {
		float aspectRatio = (float)Screen.width / Screen.height;
		viewPoint.x *= aspectRatio;
	}

	private Vector3 GetTouchPosition() {
		if (UnityEngine.Application.isEditor) {
			return Input.mousePosition;
		} else {
			return System.Array.Find(Input.touches, t => t.fingerId == fingerId).position;
		}
	}

	float angle;
	
	void Update () {
		if (!on) {
			return;
		}
		if (!insideCamera.IsOn()) {
			return;
		}

		float steerInput = 0;
		
		if (dragging) {

			angle = 0;
			// The rotation is reset before the finger is read, so the direction is measured in the
			// unturned frame and the Rotate below applies the whole angle afresh.
			ownTransform.localRotation = Quaternion.identity;

			Vector3 localFinger = GetLocalFinger();
			
			angle = Vector3.Angle(Vector3.forward, localFinger);

			Vector3 rotationAxis = Vector3.Cross(Vector3.forward, localFinger);

			angle = rotationAxis.y > 0 ? angle : -angle;
			
			angle += initialAngle;
			
			// With maxAngle 45, a finger turned 60 degrees still gives 45.
			angle = Mathf.Clamp(angle, -maxAngle, maxAngle);
			
			// A frame-to-frame change of more than 180 degrees keeps the previous angle.
			if (Mathf.Abs(angle - lastAngle) > 180) {
				angle = lastAngle;
			}
			lastAngle = angle;
			
			ownTransform.Rotate(0, angle, 0, Space.Self);

			// Dividing by maxAngle gives a range of -1 to 1; for example, 22.5 out of 45 gives
			// 0.5.
			steerInput = this.steerInput = angle / maxAngle;

			car.steerInput = this.steerInput;

			// Zeroing the damping velocity makes the return to centre start from rest when the
			// finger lifts.
			dampSpeed = 0;
		} else {
			ownTransform.localRotation = Quaternion.identity;
			
			// The visible wheel eases to zero over roughly dampTime, while the car's input is set
			// to zero at once.
			angle = Mathf.SmoothDamp(angle, 0, ref dampSpeed, dampTime);
			ownTransform.Rotate(0, angle, 0, Space.Self);
			steerInput = 0;
			car.steerInput = steerInput;
		}
	}
	
	private float lastAngle;

	
	private float dampSpeed;



	/// <summary>
	/// While off, Update returns early, so the wheel's pose and the car's last steer input are left
	/// as they were.
	/// </summary>
	public void Toggle (bool _on) {
		on = _on;
	}

}
