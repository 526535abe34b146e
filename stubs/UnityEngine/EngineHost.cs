// Part of the Unity engine stand-in: the one place where the host plays the engine's part. It runs
// frames, gives the next frame's input, builds a scene's objects when the game loads it, and sets
// the platform, device model, screen and system language; the engine log, what the game asked
// of the system (URLs opened, quitting) and the pixels a texture shows are read here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static readonly List<string> log = new List<string>();
		public static Action<string> onLog;

		/// <summary>Back to a new engine: no objects, time zero, no input, empty prefs.</summary>
		public static void Reset()
		{
			Engine.Reset();
			Physics.Reset();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.values.Clear();
			Application.openedUrls.Clear();
			Android.handlers.Clear();
			Android.started.Clear();
			Application.quit = false;
			Application.isEditor = false;
			Application.platform = RuntimePlatform.OSXPlayer;
			Application.systemLanguage = SystemLanguage.English;
			SystemInfo.deviceModel = "Host";
			Screen.width = 1024;
			Screen.height = 768;
			AudioListener.volume = 1f;
			log.Clear();
		}

		public static void Frame(float deltaTime)
		{
			Engine.Frame(deltaTime);
		}

		public static void SetSceneBuilder(string levelName, Action build)
		{
			Engine.sceneBuilders[levelName] = build;
		}

		public static bool isEditor { set { Application.isEditor = value; } }
		public static int randomSeed { set { Random.Seed(value); } }
		public static RuntimePlatform platform { set { Application.platform = value; } }
		public static SystemLanguage systemLanguage { set { Application.systemLanguage = value; } }
		public static string deviceModel { set { SystemInfo.deviceModel = value; } }

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void SetMouse(Vector3 position, bool pressed)
		{
			Input.nextMouse = position;
			Input.nextButtons[0] = pressed;
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				Input.nextKeys.Add(key);
			}
			else
			{
				Input.nextKeys.Remove(key);
			}
		}

		/// <summary>The touches of the next frame only.</summary>
		public static void AddTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			Touch t = new Touch();
			t.fingerId = fingerId;
			t.position = position;
			t.phase = phase;
			Input.nextTouches.Add(t);
		}

		public static void SetAxis(string axisName, float value)
		{
			Input.nextAxes[axisName] = value;
		}

		public static Vector3 acceleration { set { Input.acceleration = value; } }
		public static DeviceOrientation deviceOrientation { set { Input.deviceOrientation = value; } }

		public static List<string> openedUrls { get { return Application.openedUrls; } }
		public static List<string> androidHandlers { get { return Android.handlers; } }
		public static List<string> androidStarted { get { return Android.started; } }

		/// <summary>A clip as an asset would hold it: a length, and events sent by name at their times.</summary>
		public static AnimationClip AnimationClip(string name, float length, params AnimationEvent[] events)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			clip.lengthField = length;
			clip.eventList.AddRange(events);
			return clip;
		}

		public static AudioClip AudioClip(string name, float length)
		{
			AudioClip clip = new AudioClip(length);
			clip.name = name;
			return clip;
		}
		public static bool quit { get { return Application.quit; } }

		/// <summary>The pixels a texture shows: those of its last Apply, all clear before the first.</summary>
		public static Color[] Shown(Texture2D texture)
		{
			return (Color[])texture.shown.Clone();
		}

		internal static void Write(LogType type, object message)
		{
			string line = (type == LogType.Log ? "" : type + ": ") + message;
			log.Add(line);
			if (onLog != null)
			{
				onLog(line);
			}
		}
	}
}
