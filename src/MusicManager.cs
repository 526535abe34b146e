/*
 * Keeps one current music track across scene loads. Each new clip gets its own persistent object,
 * which fades in from silence while every previously active one fades out and is dropped from the
 * list. StartMusicFor turns a scene name into a clip name through the supplier set by
 * SetClipNameSupplier and does nothing until one is set; clips are loaded from the Resources
 * folder "music".
 */
using System.Collections.Generic;
using UnityEngine;

public class MusicManager
{
	public static float maxVolume = 1;

	private const float NormalFadeDuration = 3;

	private static MusicClipNameSupplier clipSupplier;

	private static List<GameObject> activeMusic;

	public static void SetClipNameSupplier(MusicClipNameSupplier supplier)
	{
		clipSupplier = supplier;
	}

	public static void StartMusicFor(string sceneName)
	{
		StartMusicFor(sceneName, true, 0, NormalFadeDuration);
	}

	public static void StartMusicFor(string sceneName, bool useMusicVolume, float normalizedStartTime, float fadeDuration)
	{
		if (activeMusic == null)
		{
			activeMusic = new List<GameObject>();
		}

		if (clipSupplier != null)
		{
			string clipName = clipSupplier(sceneName);
			
			PlayClip(clipName, useMusicVolume, normalizedStartTime, fadeDuration);
		}
    }

	public static void PlayClip(string clipName)
	{
		PlayClip(clipName, true, 0, NormalFadeDuration);
	}
	
	public static void PlayClip(string clipName, bool useMusicVolume, float normalizedStartTime, float fadeDuration)
	{
		if (activeMusic == null)
		{
			activeMusic = new List<GameObject>();
		}
		
		AudioClip clip = Resources.Load("music/" + clipName) as AudioClip;
		GameObject musicObject = new GameObject("music");
		GameObject.DontDestroyOnLoad(musicObject);
		
		AudioSource audioSource = musicObject.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
		audioSource.clip = clip;
		audioSource.volume = 0;
		audioSource.loop = true;
		audioSource.Play();
		
		// The start is a fraction of the clip: 0.5 on a 120 s clip starts at 60 s, and a clip that
		// failed to load starts at 0.
		audioSource.time = clip != null ? normalizedStartTime * clip.length : 0;
		
		AudioVolumeControl volumeControl = musicObject.AddComponent<AudioVolumeControl>();
		volumeControl.isMusic = useMusicVolume;
		volumeControl.maxVolume = MusicManager.maxVolume;
		volumeControl.SetRelativeVolume(0);
		volumeControl.FadeIn(fadeDuration);
		
		// Older tracks fade before the list is cleared, and the new object is added only
		// afterwards, so it is not faded with them.
		activeMusic.ForEach(g => g.GetComponent<AudioVolumeControl>().FadeOut(fadeDuration, true));
		activeMusic.Clear();
		
		activeMusic.Add(musicObject);
	}
}
