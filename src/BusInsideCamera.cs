/*
 * Runs the interior camera. Toggle switches the camera, its flare layer and its audio listener
 * together and tells subscribers. Touching the mirror starts a look-back animation and hides the
 * gear shifter. A touch anywhere while looking back, once toggling is allowed again, starts the
 * return. OnAnimationAtForward and OnAnimationAtBack act only when they match the current
 * direction: they freeze playback and re-allow toggling, and the forward end shows the gear again.
 */
using UnityEngine;

public class BusInsideCamera : MonoBehaviour
{
static BusInsideCamera instance;
public static BusInsideCamera GetInstance()
{
	return instance;
}
void Awake()
{
	instance = this;
}

Transform ownTransform;
public float maxXAngle = 10;
public float maxYAngle = 170;
Vector3 currentAngles = Vector3.zero;

[SerializeField] Camera ownCamera;
AudioListener ownAudioListener;
Behaviour ownFlare;
bool dragging;
public float dragXRotateDegPerViewUnit = 25.0f;
public float dragYRotateDegPerViewUnit = 45.0f;
public float autoLookbackDeg = 60f;
Vector3 autoAngles = Vector3.zero;
[SerializeField] Car car;
public float angleConsideredBackward = 80;
Vector3 lastViewUnit;
public delegate void OnToggleVisible(bool visible);
public event OnToggleVisible onToggleVisible;
void Start()
{
	ownTransform = transform;
	ownFlare = (Behaviour)ownCamera.GetComponent("FlareLayer");
	ownAudioListener = ownCamera.GetComponent<AudioListener>();
	// Registered here and removed in OnDestroy, so the exclusive-camera entry lives exactly as
	// long as this component.
	UnityInputDetectorBehaviour.AddExclusiveCamera(ownCamera);
	gear = NewGearShifter.GetInstance();
	BusMirror.GetInstance().onTouch += new BusMirror.OnTouchHandler(OnMirrorTouch);
}
void OnMirrorTouch()
{
	if(!isLookingBack)
		ToggleLook(true);
}
int fingerId = -1;
float autoRotateTime;
[SerializeField] float autoRotateDuration = 3;

Vector3 autoRotateStart = Vector3.zero;
bool isLookingBack = false;
bool allowToggle = true;

[SerializeField] NewGearShifter gear;

[SerializeField] AudioSource switchSound;
/// <summary>
/// allowToggle stays false until the matching end is reached, so a touch cannot reverse the view
/// mid-turn. Play starts only if nothing is running, and speed 1 resumes an animation frozen at an
/// end.
/// </summary>
void ToggleLook(bool back)
{
	allowToggle = false;
	isLookingBack = back;
	
	if(back)
		gear.ToggleVisible(false);
	
	if(!animation.isPlaying)
	{
		animation.Play();
	}
	AnimationHelper.SetPlaySpeed(animation, 1);
	switchSound.Play();
}
void OnAnimationAtForward()
{
	if(isLookingBack)
		return;
	
	allowToggle = true;
	Debug.LogWarning("OnAnimationAtForward");
	AnimationHelper.SetPlaySpeed(animation, 0);
	ShowGear();
}
void OnAnimationAtBack()
{
	if(!isLookingBack)
		return;
	Debug.LogWarning("OnAnimationAtBack");
	allowToggle = true;
	AnimationHelper.SetPlaySpeed(animation, 0);
	AllowGoForward();
}
void AllowGoForward()
{
}
void ShowGear()
{
	gear.ToggleVisible(true);
}
public bool IsLookingBack()
{
	return isLookingBack;
}
void OnTouchAnywhere(UnityInputDetectorTouch touch)
{
	if(isLookingBack && allowToggle)
	{
		ToggleLook(false);
	}
}
void OnTouch(UnityInputDetectorTouch touch)
{
}
void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch)
{
		
}

public void Toggle(bool on)
{
	
	ownCamera.enabled = on;
	ownFlare.enabled  = on;
	ownAudioListener.enabled = on;
	
	// Hiding the camera clears the auto angles and brings the gear back, whatever the look state.
	if(!on)
	{
		autoAngles.x = 0;
		autoAngles.y = 0;
		gear.ToggleVisible(true);
	}
	
	
	if(onToggleVisible != null)
	{
		onToggleVisible(on);
	}
	
}
/// <summary>
/// The state is read back from the camera itself, so it reflects whatever last enabled or disabled
/// it.
/// </summary>
public bool IsOn()
{
	return ownCamera.enabled;
}
public Camera GetCamera()
{
	return ownCamera;
}
void OnDestroy()
{
	UnityInputDetectorBehaviour.RemoveExclusiveCamera(ownCamera);	
}
}
