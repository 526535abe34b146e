/*
 * Holds serialized settings for a gear lever: dial and stick transforms, gear and dial angle
 * ranges, a stop threshold, blink interval, colour and material, a knob collider, and private drag
 * state such as a finger id starting at -1, collider bounds and a plane. The class has no methods,
 * so none of these values are read here.
 */
using UnityEngine;

public class GearShifter : MonoBehaviour {

	public delegate void OnThrottleButtonToggle(bool on);
	public event OnThrottleButtonToggle onThrottleButtonToggle;

	private static GearShifter instance;

	[SerializeField]
	private Transform dial;

	[SerializeField]
	private Transform stick;

	private float targetPosition;

	private float currentPosition;

	private bool on = true;

	private int fingerId = -1;

	private float colliderBottom;

	private float colliderTop;

	public float minGearAngle;

	public float maxGearAngle;

	public float minDialAngle;

	public float maxDialAngle;

	public float percBeforeStopTrigger = 0.1f;

	public float blinkInterval = 0.3f;

	private float totalDistance;

	private Vector3 origColliderExtents;
	
	private float edgePercentage;
	
	private BoxCollider boxCollider;

	private Bus bus;


	Vector3 visiblePosition;

	private Plane plane;

	public Camera camera; 

	private float lastPercentage;
	private float positionOffset;

	public Material material;

	public Color blinkColor;

	public bool highLighted;

	private int blinkCount;

	public Collider knobCollider;

}
