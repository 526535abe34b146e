/*
 * Tests the logo scripts, the touch detector, the editor touch proxy and the tween settings
 * object, each in a fresh scene from Scene.New. Each test builds its objects, advances simulated
 * time with Scene.Run or Scene.RunUntil, and reads the outcome from Application.loadedLevelName or
 * from Recorder components. A Recorder keeps the names of the messages its object receives, and
 * the touch arguments that come with them. Objects made with Scene.Build are switched on with
 * SetActive(true) only after all their components and children have been added.
 */
using UnityEngine;
using Xunit;

/// <summary>The logo scene, touch input and tween settings, run through the game's own scripts.</summary>
public class EngineJobTests
{
	/// <summary>
	/// Returns the logo object with a 2-second clip registered as "logo", the logo script and three
	/// child sprites, each with a MeshRenderer. It also hands back the LogoComplete sprite, whose
	/// alpha the caller watches during the fade.
	/// </summary>
	static GameObject BuildLogo(out tk2dSprite complete)
	{
		GameObject logo = Scene.Build("ZenleTixLogo");
		Animation animation = logo.AddComponent<Animation>();
		animation.clip = EngineHost.AnimationClip("logo", 2f);
		animation.AddClip(animation.clip, "logo");
		logo.AddComponent<ZenleTixLogoScript>();
		foreach (string name in new[] { "LogoComplete", "Piece1", "Piece2" })
		{
			GameObject sprite = Scene.Make(name, logo.transform);
			sprite.AddComponent<MeshRenderer>();
			sprite.AddComponent<tk2dSprite>();
		}
		complete = logo.transform.Find("LogoComplete").GetComponent<tk2dSprite>();
		logo.SetActive(true);
		return logo;
	}

	[Fact]
	public void LogoLoadsIntroAfterItsAnimationThenFadesAndIsGone()
	{
		Scene.New();
		tk2dSprite complete;
		GameObject logo = BuildLogo(out complete);

		// 1.9 s is just short of the 2-second clip, so the intro must not have loaded yet.
		Scene.Run(1.9f);
		Assert.NotEqual("Intro", Application.loadedLevelName);

		// The load must come within the next 0.3 s, that is, around the clip's end at 2 s.
		Assert.True(Scene.RunUntil(() => Application.loadedLevelName == "Intro", 0.3f));
		Assert.True(logo != null);
		// The completion target is set only after Intro has loaded, so the script must still pick
		// it up while it fades.
		Recorder target = Scene.Make("target").AddComponent<Recorder>();
		logo.GetComponent<ZenleTixLogoScript>().SetOnCompleteTarget(target.gameObject);
		Scene.Run(0.5f);
		// Half a second into the fade, the sprite is expected to be partly transparent: alpha
		// between 0.3 and 0.8.
		Assert.InRange(complete.color.a, 0.3f, 0.8f);
		// Unity's overloaded == reports a destroyed object as null, so this waits for the logo to
		// destroy itself.
		Assert.True(Scene.RunUntil(() => logo == null, 1f));
		Assert.Equal(new[] { "OnLogoAnimationComplete" }, target.messages);
	}

	[Fact]
	public void LogoScriptLoadsIntroOnceItsAnimationStops()
	{
		Scene.New();
		GameObject logo = Scene.Build("Logo");
		Animation animation = logo.AddComponent<Animation>();
		animation.clip = EngineHost.AnimationClip("logo", 1f);
		logo.AddComponent<LogoScript>();
		logo.SetActive(true);

		// At 0.8 s into a 1-second clip nothing has loaded, and the level name is still empty. At
		// 1.2 s the clip has ended.
		Scene.Run(0.8f);
		Assert.Equal("", Application.loadedLevelName);
		Scene.Run(0.4f);
		Assert.Equal("Intro", Application.loadedLevelName);
	}

	/// <summary>
	/// Places a detector at the given point, with a default BoxCollider to be hit and a Recorder
	/// for the messages the detector sends to its own object.
	/// </summary>
	static Recorder Detector(string name, Vector3 position)
	{
		GameObject go = Scene.Make(name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>();
		go.AddComponent<UnityInputDetectorBehaviour>();
		return go.AddComponent<Recorder>();
	}

	[Fact]
	public void TouchGoesToTheTouchedDetectorItsListenersAndEveryDetectorAnywhere()
	{
		Scene.New();
		Camera camera = Scene.Camera();
		Recorder target = Detector("Target", Vector3.zero);
		Recorder other = Detector("Other", new Vector3(3f, 0f, 0f));
		Recorder listener = Scene.Make("Listener").AddComponent<Recorder>();
		target.GetComponent<UnityInputDetectorBehaviour>().addExternalListener(listener.gameObject);

		Scene.Tap(camera, Vector3.zero);

		// The order the touched detector is expected to use. OnTouchAndRelease needs both the
		// press and the release on the same detector.
		string[] touched = { "OnTouch", "OnTouchAnywhere", "OnTouchRelease", "OnTouchAndRelease", "OnTouchReleaseAnywhere" };
		Assert.Equal(touched, target.messages);
		Assert.Equal(touched, listener.messages);
		// The detector at x 3 is not hit, so it gets only the two "anywhere" broadcasts.
		Assert.Equal(new[] { "OnTouchAnywhere", "OnTouchReleaseAnywhere" }, other.messages);
		// The touch argument names the detector that sent it.
		Assert.Same(target.GetComponent<UnityInputDetectorBehaviour>(), target.touches[0].source);

		target.messages.Clear();
		Scene.Tap(camera, new Vector3(-3f, 0f, 0f));
		Assert.Equal(new[] { "OnTouchAnywhere", "OnTouchReleaseAnywhere" }, target.messages);

		// A press on the target released on nothing, then a press on nothing released on the target: no tap.
		Vector3 on = camera.WorldToScreenPoint(Vector3.zero), off = camera.WorldToScreenPoint(new Vector3(-3f, 0f, 0f));
		// Each pair is a press at the first point and a release at the second, one frame apart.
		foreach (Vector3[] pair in new[] { new[] { on, off }, new[] { off, on } })
		{
			EngineHost.SetMouse(pair[0], true);
			Scene.Run(1);
			EngineHost.SetMouse(pair[1], false);
			Scene.Run(1);
		}
		Assert.DoesNotContain("OnTouchAndRelease", target.messages);

		// A destroyed listener stops neither the touch nor the broadcasts.
		Object.Destroy(listener.gameObject);
		// Destroy takes effect at the end of the frame, so one frame runs before the next tap.
		Scene.Run(1);
		target.messages.Clear();
		Scene.Tap(camera, Vector3.zero);
		Assert.Equal(touched, target.messages);
	}

	[Fact]
	public void TweenSettingsHandTheUpdateCallbackItsParameters()
	{
		Scene.New();
		Recorder recorder = Scene.Make("mover").AddComponent<Recorder>();
		// A single instance is passed, so the callback can be checked for receiving that same
		// object rather than an equal copy.
		UnityInputDetectorTouch given = new UnityInputDetectorTouch();
		iTweenParams tweenParams = new iTweenParams();
		tweenParams.time = 0.2f;
		tweenParams.position = Vector3.one;
		// Any callback that takes an argument will do.
		tweenParams.onUpdate = "OnTouch";
		tweenParams.onUpdateTarget = recorder.gameObject;
		tweenParams.onUpdateParams = given;

		// ToHash turns the settings into the hashtable form that iTween.MoveTo takes.
		iTween.MoveTo(recorder.gameObject, tweenParams.ToHash());
		// 0.3 s covers the whole 0.2-s tween, so several updates have fired.
		Scene.Run(0.3f);

		Assert.NotEmpty(recorder.touches);
		Assert.All(recorder.touches, touch => Assert.Same(given, touch));
	}

	[Fact]
	public void TouchProxyInTheEditorTouchesTheDetectorUnderIt()
	{
		Scene.New();
		// In the editor the proxy is driven by the Space key.
		EngineHost.isEditor = true;
		Scene.Camera();
		Recorder target = Detector("Target", Vector3.zero);
		GameObject proxy = Scene.Make("Proxy");
		proxy.transform.position = new Vector3(0f, 0f, -1f);
		proxy.AddComponent<TouchProxy>();
		// One frame lets the proxy set itself up. The test never adds a
		// UnityInputDetectorBehaviour, yet the last assertion expects the proxy to have one.
		Scene.Run(1);

		EngineHost.SetKey(KeyCode.Space, true);
		Scene.Run(1);

		Assert.Contains("OnTouch", target.messages);
		// The Recorder's touch list lines up with its message list, so the touch that came with
		// OnTouch sits at the same index.
		UnityInputDetectorTouch touch = target.touches[target.messages.IndexOf("OnTouch")];
		Assert.NotNull(touch.source);
		Assert.Same(proxy.GetComponent<UnityInputDetectorBehaviour>(), touch.source);
	}
}
