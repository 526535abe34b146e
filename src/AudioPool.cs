/*
 * Hands out AudioSources per clip, reusing one that is not playing and otherwise creating a child
 * object with its own source, volume control and random pitch, up to maxPlaying per clip. Callers
 * play the returned source themselves and must handle null when every source for that clip is
 * busy.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioPool : MonoBehaviour
{
	private Dictionary<AudioClip, List<AudioSource>> clip2list;
	
	public int maxPlaying = 6;
	public float minPitch = 0.9f;
	public float maxPitch = 1.1f;

	// Use this for initialization
	void Awake()
	{
		clip2list = new Dictionary<AudioClip, List<AudioSource>>();
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	
	}

	public AudioSource GetSource(AudioClip clip)
	{
		return GetSource(clip, 1,AudioRolloffMode.Linear);
	}
	public AudioSource GetSource(AudioClip clip,float rollOfDistance, AudioRolloffMode rolloffMode)
	{
		if (!clip2list.ContainsKey(clip))
		{
			clip2list[clip] = new List<AudioSource>();
		}

		List<AudioSource> list = clip2list[clip];
		foreach (AudioSource src in list)
		{
			if (!src.isPlaying)
			{
				return src;
			}
		}
		// With maxPlaying 6, a seventh request while six sources of the same clip are playing
		// returns null.
		if (list.Count < maxPlaying)
		{
			GameObject go = new GameObject();
			go.transform.parent = transform;
			AudioSource src = go.AddComponent<AudioSource>();
			src.playOnAwake = false;
			src.clip = clip;
			
			src.rolloffMode = rolloffMode;
			src.maxDistance = rollOfDistance;
			
			go.AddComponent<AudioVolumeControl>();
			AudioRandomPitch randomPitch = go.AddComponent<AudioRandomPitch>();
			randomPitch.minPitch = minPitch;
			randomPitch.maxPitch = maxPitch;
			list.Add(src);
			return src;
		}
		
		return null;
	}

	public void StopAllSounds()
	{
		foreach (KeyValuePair<AudioClip, List<AudioSource>> p in clip2list)
		{
			for (int i = 0; i < p.Value.Count; ++i)
			{
				p.Value[i].Stop();
			}
		}
	}

	/// <summary>
	/// Stops only the first playing source found for the clip and reports whether one was stopped.
	/// </summary>
	public bool Stop(AudioClip clip)
	{
		if (clip2list.ContainsKey(clip))
		{
			for (int i = 0; i < clip2list[clip].Count; ++i)
			{
				if (clip2list[clip][i].isPlaying)
				{
					clip2list[clip][i].Stop();
					return true;
				}
			}
		}
		return false;
	}
}
