/*
 * Toggles the radio on touch. Turning it on plays the scan sound and, after the clip's length, the
 * next source in rotation. Turning it off cancels that, goes back to the driving track, rewinds
 * the animation to its first frame and stops every source.
 */
using System;
using UnityEngine;

public class BusRadio : MonoBehaviour
{
bool on = false;
public ParticleSystem musicNotes;

public float fadeDuration = 0.5f;
public AudioSource switchSound;
[SerializeField] AudioSource[] sources;

int sourcesIndex = -1;
[SerializeField] AudioSource scanSound;
void Start()
{
	MusicManager.StartMusicFor("newdriving", true, 0, fadeDuration);
	musicNotes.Stop();
}

void Update()
{
}
void OnTouch(UnityInputDetectorTouch touch)
{
	on = !on;
	if(on)
	{
		// The music manager is switched only when the sound volume is above zero.
		if(AudioVolumeControl.getSoundVolume() > 0)
		{
			MusicManager.StartMusicFor(string.Empty, false, UnityEngine.Random.Range(0,1.0f), fadeDuration);
		}
		musicNotes.Play();
		animation.Play();
		scanSound.Play();
		Invoke("StartMusic", scanSound.clip.length);
	}
	else
	{
		CancelInvoke("StartMusic");		
		if(AudioVolumeControl.getSoundVolume() > 0)
		{
			MusicManager.StartMusicFor("newdriving", true, UnityEngine.Random.Range(0,1.0f), fadeDuration);
		}
		musicNotes.Stop();
		animation.Rewind();
		animation.Sample();
		animation.Stop();
		foreach(AudioSource s in sources)
		{
			s.Stop();
		}
		scanSound.Stop();
	}
	switchSound.Play();
}

void StartMusic()
{
	// The index starts at -1, so the first play uses source 0 and then wraps; with three sources
	// the order is 0, 1, 2, 0.
	sourcesIndex++;
	if(sourcesIndex >= sources.Length)
		sourcesIndex = 0;
	sources[sourcesIndex].Play();
}
}
