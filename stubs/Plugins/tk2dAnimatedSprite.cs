// Stand-in for the 2D Toolkit (tk2d) plug-in's animated sprite, written from the game's callers: a
// sprite that plays named clips of frames at a frame rate from a clip library, looping or once; a
// clip played once calls animationCompleteDelegate when it ends.
using System;
using UnityEngine;

/// <summary>One frame of a clip: the sprite id shown.</summary>
[Serializable]
public class tk2dSpriteAnimationFrame
{
	public int spriteId;
}

/// <summary>A named clip: frames shown at fps, looping or once.</summary>
[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		Once
	}

	public string name;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Loop;

	public tk2dSpriteAnimationClip()
	{
	}

	/// <summary>A clip showing the given sprite ids in turn.</summary>
	public tk2dSpriteAnimationClip(string name, float fps, WrapMode wrapMode, params int[] spriteIds)
	{
		this.name = name;
		this.fps = fps;
		this.wrapMode = wrapMode;
		frames = new tk2dSpriteAnimationFrame[spriteIds.Length];
		for (int i = 0; i < spriteIds.Length; i++)
		{
			frames[i] = new tk2dSpriteAnimationFrame();
			frames[i].spriteId = spriteIds[i];
		}
	}
}

/// <summary>A clip library (an asset); a clip's id is its index.</summary>
public class tk2dSpriteAnimation : UnityEngine.Object
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

	public tk2dSpriteAnimation anim;
	public int clipId;

	/// <summary>Called when a clip played once reaches its end; set in code, not copied by Instantiate.</summary>
	[NonSerialized]
	public AnimationCompleteDelegate animationCompleteDelegate;

	bool playing;
	float clipTime;

	/// <summary>The clip being played (or last played), or null.</summary>
	public tk2dSpriteAnimationClip CurrentClip
	{
		get { return anim != null && clipId >= 0 && clipId < anim.clips.Length ? anim.clips[clipId] : null; }
	}

	/// <summary>The id of the clip with this name, or -1.</summary>
	public int GetClipIdByName(string clipName)
	{
		if (anim != null)
		{
			for (int i = 0; i < anim.clips.Length; i++)
			{
				if (anim.clips[i] != null && anim.clips[i].name == clipName)
				{
					return i;
				}
			}
		}
		return -1;
	}

	/// <summary>Plays the current clip from its first frame.</summary>
	public void Play()
	{
		Play(clipId);
	}

	/// <summary>Plays the clip with this id from its first frame.</summary>
	public void Play(int id)
	{
		if (anim == null || id < 0 || id >= anim.clips.Length || anim.clips[id] == null)
		{
			Debug.LogError("tk2dAnimatedSprite " + name + ": no clip " + id + " to play");
			return;
		}
		clipId = id;
		clipTime = 0f;
		playing = true;
		ShowFrame(0);
	}

	void Update()
	{
		if (!playing)
		{
			return;
		}
		tk2dSpriteAnimationClip clip = CurrentClip;
		if (clip == null || clip.frames.Length == 0)
		{
			playing = false;
			return;
		}
		clipTime += Time.deltaTime * clip.fps;
		int frame = (int)clipTime;
		if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop)
		{
			ShowFrame(frame % clip.frames.Length);
			return;
		}
		if (frame < clip.frames.Length)
		{
			ShowFrame(frame);
			return;
		}
		// A clip played once stays on its last frame and reports its end.
		ShowFrame(clip.frames.Length - 1);
		playing = false;
		if (animationCompleteDelegate != null)
		{
			animationCompleteDelegate(this, clipId);
		}
	}

	void ShowFrame(int frame)
	{
		tk2dSpriteAnimationClip clip = CurrentClip;
		if (clip != null && frame >= 0 && frame < clip.frames.Length && clip.frames[frame] != null)
		{
			spriteId = clip.frames[frame].spriteId;
		}
	}
}
