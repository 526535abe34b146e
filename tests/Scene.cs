using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the engine's part for a test: builds a scene's objects (fields set before they wake, as a
/// scene's are), runs frames and feeds touches.
/// </summary>
static class Scene
{
	public const float Frame = 1f / 60f;

	/// <summary>
	/// A new engine; the music tracks the game keeps across scenes are forgotten with the objects
	/// that played them, the settings and the language read once a run, and the painted bus, as they
	/// would be in a new run.
	/// </summary>
	public static void New()
	{
		EngineHost.Reset();
		typeof(MusicManager).GetField("activeMusic", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(PersistentData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(LanguageManager).GetField("lookup", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(LanguageManager).GetField("currentLanguage", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, default(SystemLanguage));
		typeof(SaveGame).GetField("busTexture", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>An inactive object, so that its components wake only when Activate is called.</summary>
	public static GameObject Build(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		return go;
	}

	public static GameObject Make(string name, Transform parent = null)
	{
		GameObject go = Build(name, parent);
		go.SetActive(true);
		return go;
	}

	/// <summary>A sound that waits to be played, with a blank clip of its own name.</summary>
	public static AudioSource Sound(string name, Transform parent, float length = 0.5f)
	{
		AudioSource source = Make(name, parent).AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.clip = EngineHost.AudioClip(name, length);
		return source;
	}

	/// <summary>Named one-second clips, the first the default, none playing by itself.</summary>
	public static Animation Clips(GameObject go, params string[] names)
	{
		Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		animation.playAutomatically = false;
		foreach (string name in names)
		{
			animation.AddClip(EngineHost.AnimationClip(name, 1f), name);
		}
		animation.clip = animation.GetClip(names[0]);
		return animation;
	}

	/// <summary>A touchable box with its detector.</summary>
	public static GameObject Button(string name, Transform parent, Vector3 position)
	{
		GameObject button = Make(name, parent);
		button.transform.position = position;
		button.AddComponent<BoxCollider>();
		button.AddComponent<UnityInputDetectorBehaviour>();
		return button;
	}

	public static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineHost.Frame(Frame);
		}
	}

	public static void Run(float seconds)
	{
		Run((int)Math.Ceiling(seconds / Frame));
	}

	/// <summary>Runs frames until the condition holds, at most the given seconds; returns whether it held.</summary>
	public static bool RunUntil(Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds; t += Frame)
		{
			if (condition())
			{
				return true;
			}
			EngineHost.Frame(Frame);
		}
		return condition();
	}

	/// <summary>An orthographic camera looking down +z from z = -10, 10 units high on a 1024x768 screen.</summary>
	public static Camera Camera(string name = "Camera")
	{
		GameObject go = Make(name);
		go.transform.position = new Vector3(0f, 0f, -10f);
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		camera.tag = "MainCamera";
		return camera;
	}

	/// <summary>A mouse press on one frame and its release on the next, at a world point seen by the camera.</summary>
	public static void Tap(Camera camera, Vector3 world)
	{
		Vector3 screen = camera.WorldToScreenPoint(world);
		EngineHost.SetMouse(screen, true);
		Run(1);
		EngineHost.SetMouse(screen, false);
		Run(1);
	}

	/// <summary>
	/// The additive "loader" scene: the overlay with its animation (in at 0.5 s, out at 1 s) and
	/// the children it looks up, driven by Loader, or by LoaderSplash when asked.
	/// </summary>
	public static void LoaderScene(bool splash = false)
	{
		EngineHost.SetSceneBuilder("loader", () =>
		{
			GameObject overlay = Build("loader");
			Animation animation = overlay.AddComponent<Animation>();
			animation.clip = EngineHost.AnimationClip("loader", 1f,
				new AnimationEvent { time = 0.5f, functionName = "OnAnimatedIn" },
				new AnimationEvent { time = 1f, functionName = "OnAnimatedOut" });
			animation.playAutomatically = false;
			if (splash)
			{
				overlay.AddComponent<LoaderSplash>();
			}
			else
			{
				overlay.AddComponent<Loader>();
			}
			Make("buscamera", overlay.transform).AddComponent<Camera>();
			Make("Sprite", overlay.transform).AddComponent<tk2dSprite>();
			Make("whitebackground", overlay.transform).AddComponent<tk2dSprite>();
			overlay.SetActive(true);
		});
	}

	/// <summary>Runs until the loader overlay has animated out, at most ten seconds.</summary>
	public static bool FinishLoading()
	{
		Run(1);
		return RunUntil(() => !Loader.IsLoading() && GameObject.Find("loader") == null, 10f);
	}
}

static class Finger
{
	/// <summary>
	/// Finger 0 put down at a world point, moved in steps of one frame to another and lifted there,
	/// as touches seen through the camera.
	/// </summary>
	public static void Drag(Camera camera, Vector3 from, Vector3 to, int frames = 30)
	{
		EngineHost.AddTouch(0, camera.WorldToScreenPoint(from), TouchPhase.Began);
		Scene.Run(1);
		for (int i = 1; i <= frames; i++)
		{
			EngineHost.AddTouch(0, camera.WorldToScreenPoint(Vector3.Lerp(from, to, i / (float)frames)), TouchPhase.Moved);
			Scene.Run(1);
		}
		EngineHost.AddTouch(0, camera.WorldToScreenPoint(to), TouchPhase.Ended);
		Scene.Run(1);
	}
}
