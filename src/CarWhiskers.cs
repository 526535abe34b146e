/*
 * Detects obstacles with raycasts from a center point toward front, left and right markers,
 * returning an evade direction plus hit point and normal. Side hits take priority: one side gives
 * an urgent turn away from it and both give Both. The front whisker is cast only when neither side
 * hits. Ray lengths are the marker distances measured in Start, so markers moved later change
 * directions but not lengths.
 */
using UnityEngine;

public class CarWhiskers : MonoBehaviour {

	public Transform frontWhiskerPoint;
	public Transform leftWhiskerPoint;
	public Transform rightWhiskerPoint;
	public Transform whiskerCenterPoint;

	Transform ownTransform;

	float frontWhiskerDistance;
	float sideWhiskerDistance;

	bool on = true;

	void Start() {
		// The marker objects are hidden; only their positions are used.
		frontWhiskerPoint.renderer.enabled = false;
				leftWhiskerPoint.renderer.enabled = false;
				rightWhiskerPoint.renderer.enabled = false;
				whiskerCenterPoint.renderer.enabled = false;
		ownTransform = transform;
		frontWhiskerDistance = Vector3.Distance(frontWhiskerPoint.position, whiskerCenterPoint.position);
		// Measured from the right marker only and used for both sides.
		sideWhiskerDistance = Vector3.Distance(rightWhiskerPoint.position, whiskerCenterPoint.position);
	}

	public void Toggle(bool _on) {
		on = _on;
	}

	public Vector3 GetCenterWhiskerPosition() {
		return whiskerCenterPoint.position;
	}

	public float GetFrontWhiskerDistance() {
		return frontWhiskerDistance;
	}

	public float GetSideWhiskerDistance() {
		return sideWhiskerDistance;
	}

	public EvadeDirection GetEvadingDirection(out Vector3 normal, out Vector3 point) {
		// Switched off, it reports None with zeroed outputs.
		if (!on) {
			point = Vector3.zero;
			normal = Vector3.zero;
			return EvadeDirection.None;
		}

				Ray left = new Ray(whiskerCenterPoint.position, leftWhiskerPoint.position - whiskerCenterPoint.position);
				Ray right = new Ray(whiskerCenterPoint.position, rightWhiskerPoint.position - whiskerCenterPoint.position);
		Ray front = new Ray(whiskerCenterPoint.position, frontWhiskerPoint.position - whiskerCenterPoint.position);

				RaycastHit hitFront, hitLeftSide, hitRightSide;

		bool hitLeft = Physics.Raycast(left, out hitLeftSide, sideWhiskerDistance);
		bool hitRight = Physics.Raycast(right, out hitRightSide, sideWhiskerDistance);

		if (!hitLeft && !hitRight) {
			if (Physics.Raycast(front, out hitFront, frontWhiskerDistance)) {
				// Only surfaces more than 45 degrees from up count as obstacles, so ramps are
				// ignored. The y sign of this cross product picks Left when positive, Right
				// otherwise.
				Vector3 normalDir = Vector3.Cross(hitFront.normal, ownTransform.forward);
				normal = hitFront.normal;
				point = hitFront.point;
				if (Vector3.Angle(normal, Vector3.up) > 45) {
					if (normalDir.y > 0) {
						return EvadeDirection.Left;
					} else {
						return EvadeDirection.Right;
					}
				}
			}
			point = Vector3.zero;
			normal = Vector3.zero;
			return EvadeDirection.None;
		}


		if (hitLeft && hitRight) {
			point = Vector3.zero;
			normal = Vector3.zero;
			return EvadeDirection.Both;
		}

		if (hitLeft) {
			normal = hitLeftSide.normal;
			point = hitLeftSide.point;
			Debug.DrawLine(hitLeftSide.point, hitLeftSide.point + normal);
			// A left hit turns right urgently, and a right hit left.
			return EvadeDirection.RightUrgent;
		} else if (hitRight) {
			normal = hitRightSide.normal;
			point = hitRightSide.point;
			Debug.DrawLine(hitRightSide.point, hitRightSide.point + normal);
			return EvadeDirection.LeftUrgent;
		}

		normal = Vector3.zero;
		point = Vector3.zero;
		return EvadeDirection.None;
	}

	public enum EvadeDirection {
		None,
		Left,
		Right,
		LeftUrgent,
		RightUrgent,
		Both
	}
}
