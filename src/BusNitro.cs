/*
 * Turns a quick upward swipe that starts on the rear camera view into a bus boost, with a rising
 * nitro sound. A press records the start time and position in camera-local space. A release checks
 * the angle from up, the duration, the length, that the camera is enabled, and that the bus is
 * farther than boostMinAIDistance from the AI vehicle. Update raises the pitch until boostDuration
 * after the last boost, then fades volume and pitch and stops the sound.
 */
using UnityEngine;

[RequireComponent(typeof(UnityInputDetectorBehaviour))]
public class BusNitro : MonoBehaviour
{
public float acceptableVertAngle = 20;
public float minSwipeDistance = 0.1f;
public float maxSwipeTime = 0.3f;
Vector3 swipeStartPosition;
public Camera ownCamera;
float swipeStartTime;
Bus bus;
Transform cameraTransform;
[SerializeField] AudioSource sound;
AudioVolumeControl volume;
public float boostMinAIDistance = 30;
float lastBoostTime;
public float minSoundPitch = 0.5f;
public float maxSoundPitch = 3;
public float pitchPerSecond = 3;
public float fadePerSecond = 0.7f;
void Start()
{
	bus = Bus.GetInstance();
	volume = sound.GetComponent<AudioVolumeControl>();
	cameraTransform = ownCamera.transform;	
}
void OnTouchAnywhere(UnityInputDetectorTouch touch)
{
	// A press from another source sets the start time to negative infinity, so the elapsed time on
	// release is infinite and fails the time check.
	if(touch.source != null && touch.source.transform != BusRearCamera.GetInstance().GetTransform())
	{
		swipeStartTime = float.NegativeInfinity;
		return;
	}
	Vector3 pos = touch.position;
	// A depth of 1 puts the point one unit in front of the camera; converting it to camera space
	// measures the swipe in camera units, whatever the camera's pose.
	pos.z = 1;
	swipeStartTime = Time.time;
	swipeStartPosition = ownCamera.ScreenToWorldPoint(pos);
	swipeStartPosition = cameraTransform.InverseTransformPoint(swipeStartPosition);
}
void OnTouchReleaseAnywhere(UnityInputDetectorTouch touch)
{
	
	float busDistance = Vector3.Distance(Bus.GetInstance().GetTransform().position, AIVehicle.GetInstance().GetTransform().position);
	if(busDistance <= boostMinAIDistance)
	{
		return;
	}
	
	Vector3 pos = touch.position;
	pos.z = 1;
	Vector3 worldPos =ownCamera.ScreenToWorldPoint(pos);
	worldPos = cameraTransform.InverseTransformPoint(worldPos);
	Vector3 diff = worldPos - swipeStartPosition;
	// With the defaults, a release boosts when the swipe is at least 0.1 units long, within 20
	// degrees of straight up, and done in 0.3 seconds or less.
	float angle = Vector3.Angle(diff, Vector3.up);
	float time = Time.time - swipeStartTime;
	bool angleOk = angle <= acceptableVertAngle;
	bool timeOk = time <= maxSwipeTime;
	bool distOk = diff.magnitude >= minSwipeDistance;
	if(angleOk && timeOk && distOk && ownCamera.enabled)
	{
		bus.Boost();
		volume.SetRelativeVolume(1);
		lastBoostTime = Time.time;
		if(!sound.isPlaying)
		{
			sound.pitch = minSoundPitch;
			sound.Play();
		}
	}
	
}
void Update()
{
	if(sound.isPlaying)
	{
		// Once boostDuration has passed since the last boost, volume and pitch move down each
		// frame; the sound stops when the volume reaches zero.
		if((Time.time - lastBoostTime) >= bus.boostDuration)
		{
			
			float relativeVolume = volume.GetRelativeVolume();
			relativeVolume = Mathf.MoveTowards(relativeVolume, 0, Time.deltaTime * fadePerSecond);
			sound.pitch = Mathf.MoveTowards(sound.pitch, minSoundPitch, Time.deltaTime * pitchPerSecond);
			if(relativeVolume > 0)
				volume.SetRelativeVolume(relativeVolume);
			else
				sound.Stop();
		}
		else
			sound.pitch = Mathf.MoveTowards(sound.pitch, maxSoundPitch, Time.deltaTime * pitchPerSecond);
	}
}
}
