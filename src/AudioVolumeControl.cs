/*
 * Keeps each AudioSource's volume as the product of a global sound or music level, a per-object
 * fade level and maxVolume. Every instance joins a static list in Start and leaves it in
 * OnDestroy, so the static setters can push a new level to all of them. Update moves the fade
 * level toward its target each frame and reapplies the product.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioVolumeControl : MonoBehaviour
{
	/// <summary>
	/// Created lazily because the static setters may run before any instance has woken.
	/// </summary>
	static List<AudioVolumeControl> instances = null;
	static float soundVolume = 1;
	static float musicVolume = 1;
	
	public bool isMusic;
	
	float fadeTarget = 1;
	float fadeSpeed;
	float fadeVolume = 1;
	bool fading;
	bool destroyAfterFade;
	
	public float maxVolume = 1;
	
	static void tryCreateInstanceList()
	{
		if (instances == null)
		{
			instances = new List<AudioVolumeControl>();
		}
	}

	// Use this for initialization
	void Awake()
	{
		tryCreateInstanceList();
	}

	// Use this for initialization
	void Start()
	{
		instances.Add(this);
		_setSoundVolume(soundVolume);
		_setMusicVolume(musicVolume);
	}

	// Update is called once per frame
	void Update()
	{
		if (fading)
		{
			// Reaching the target ends the fade, and a finished fade-out with destroyAfterFade
			// removes the whole object.
			if (Mathf.Approximately(fadeVolume, fadeTarget))
			{
				fading = false;
				if (fadeSpeed < 0 && destroyAfterFade)
				{
					Destroy(gameObject);
				}
			}
			else
			{
				fadeVolume += fadeSpeed * Time.deltaTime;
				// Clamping stops overshoot: fading in at 2 per second from 0.9 with a 0.1 s frame
				// gives 1.1, which is cut back to 1.
				if (fadeSpeed > 0)
				{
					fadeVolume = Mathf.Min(fadeVolume, fadeTarget);
				}
				else
				{
					fadeVolume = Mathf.Max(fadeVolume, fadeTarget);
				}
				_setMusicVolume(musicVolume);
				_setSoundVolume(soundVolume);
			}
		}
	}

	void OnDestroy()
	{
		instances.Remove(this);
	}
	
	public static void SetSoundVolume(float v)
	{
		soundVolume = v;
		// set all instances to this volume
		tryCreateInstanceList();
		instances.ForEach((vc) => vc._setSoundVolume(v));
	}
	
	public static void SetMusicVolume(float v)
	{
		musicVolume = v;
		// set all instances to this volume
		tryCreateInstanceList();
		instances.ForEach((vc) => vc._setMusicVolume(v));
	}

	public static float getSoundVolume()
	{
		return soundVolume;
	}
	
	public static float getMusicVolume()
	{
		return musicVolume;
	}

	void _setSoundVolume(float v)
	{
		if(!isMusic)
		{
			AudioSource src = GetComponent<AudioSource>();
			if(src != null)
			{
				// For example, sound volume 0.8, fade 0.5 and maxVolume 1 give a source volume of
				// 0.4.
				src.volume = v * fadeVolume * maxVolume;
			}
		}
	}

	void _setMusicVolume(float v)
	{
		if(isMusic)
		{
			AudioSource src = GetComponent<AudioSource>();
			if(src != null)
			{
				src.volume = v * fadeVolume * maxVolume;
			}
		}
	}

	public void FadeIn(float duration)
	{
		// The speed is set so the remaining gap closes in duration seconds; from 0.25 over 3 s the
		// level rises by 0.25 per second.
		float fadeDif = 1 - fadeVolume;
		fadeSpeed = fadeDif / duration;
		fadeTarget = 1;
		fading = true;
	}

	public void FadeOut(float duration, bool destroyAfter)
	{
		destroyAfterFade = destroyAfter;
		float fadeDif = fadeVolume;
		fadeSpeed = -fadeDif / duration;
		fadeTarget = 0;
		fading = true;
	}

	public void SetRelativeVolume(float v)
	{
		fadeVolume = v;
		_setMusicVolume(musicVolume);
		_setSoundVolume(soundVolume);
	}

	public float GetRelativeVolume()
	{
		return fadeVolume;
	}
}
