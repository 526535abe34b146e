/*
 * Through the inside camera's toggle event, the graphic's local height is raised to
 * graphicHeightWhenInsideCam while that camera is visible and set back to zero when it is hidden.
 */
using UnityEngine;

public class BusGraphic : MonoBehaviour
{
[SerializeField] BusInsideCamera insideCamera;
public float graphicHeightWhenInsideCam = 1.3f;
Transform ownTransform;
void Start()
{
	ownTransform = transform;
	insideCamera.onToggleVisible += new BusInsideCamera.OnToggleVisible(OnInsideCameraToggle);
}
void OnInsideCameraToggle(bool visible)
{
	ownTransform.localPosition = Vector3Helper.ModifyY(ownTransform.localPosition, visible ? graphicHeightWhenInsideCam : 0);
}
}
