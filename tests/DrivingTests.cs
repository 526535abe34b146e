/*
 * Drives the scene that DrivingScene builds through its own inputs (fingers, device tilt and
 * orientation, the mouse, level loads) and asserts on what the bus's Car, Bus, cameras, lights,
 * sounds and buttons do in response. Most tests call Start, which begins a fresh run on an iPhone
 * with no saved game, builds and wakes the scene and steps two frames. A few tests instead build a
 * small scene of their own with Scene.New. Finger ids keep inputs apart: 1 holds the lever, 2
 * drags or swipes the view, and 3 presses buttons, so one finger can stay down while another acts.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The driving scene's controls: the lever, steering, buttons, crashes, dirt and the save of the bus.</summary>
public class DrivingTests
{
	/// <summary>
	/// The current test's scene. Start and Tutorial replace it, and so does the "newdriving"
	/// builder in the dirt test when that level reloads.
	/// </summary>
	DrivingScene s;

	/// <summary>
	/// The two frames run after waking, so each test begins from a scene that has already stepped
	/// rather than one just activated.
	/// </summary>
	void Start(DrivingGame.SteeringMode editorMode = DrivingGame.SteeringMode.Drag)
	{
		DrivingScene.New();
		s = DrivingScene.Build(editorMode).Start();
		s.Run(2);
	}

	/// <summary>
	/// A GUI-camera screen point at a world offset from the lever's pivot, which Build places at
	/// (GuiX + 3, -2, 0). For example, (0, 1.5) is 1.5 above the pivot.
	/// </summary>
	Vector3 Lever(float x, float y)
	{
		return s.Screen(s.gui, s.lever.transform.position + new Vector3(x, y, 0f));
	}

	Vector3 Gui(GameObject button)
	{
		return s.Screen(s.gui, button.transform.position);
	}

	/// <summary>Finger 1 pushes the lever fully forward and holds it.</summary>
	void Throttle()
	{
		// The touch begins left of the pivot and then moves to 1.5 above it, pushing the lever to
		// full. The finger is never lifted, so the throttle stays held while the test goes on.
		s.Touch(1, Lever(-1.5f, 0.2f));
		s.Run(1);
		s.Touch(1, Lever(0f, 1.5f));
		s.Run(1);
	}

	float Yaw()
	{
		// DeltaAngle maps eulerAngles.y from 0..360 to -180..180, so a left turn of 5 degrees
		// reads -5 rather than 355.
		return Mathf.DeltaAngle(0f, s.bus.transform.eulerAngles.y);
	}

	[Fact]
	public void PushingTheLeverDrivesTheBusForwardAndPullingItBackBrakesToAStop()
	{
		Start();
		Throttle();
		s.Run(2f);
		Assert.Equal(1f, s.lever.GetPercentage(), 3);
		Assert.True(s.car.GetVelocity() > 5f);
		Assert.True(s.bus.transform.position.z > 3f);
		// The ground box spans y -1..0, so a bus driving on its ground rays should stay at y 0.
		Assert.Equal(0f, s.bus.transform.position.y, 2);

		// Moving finger 1 to 0.5 below the pivot pulls the lever back; the test expects braking
		// and a fully lit brake light.
		s.Touch(1, Lever(-1.5f, -0.5f));
		s.Run(1);
		s.Lift(1);
		s.Run(1);
		Assert.Equal(Car.ThrottleInput.Brake, s.car.GetLastUsedThrottleInput());
		Assert.Equal(1f, s.brakeLight.color.a);
		Assert.True(s.RunUntil(() => s.car.GetVelocity() == 0f, 5f));
	}

	[Fact]
	public void DraggingOnTheRearViewTurnsTheMovingBusThatWayAndBlinksThatSide()
	{
		Start();
		// The drag starts on the rear camera's touchable box and moves 300 pixels right in one
		// frame. While the bus stands still, its yaw is expected to stay 0.
		Vector3 middle = new Vector3(512f, 300f, 0f);
		s.Touch(2, middle);
		s.Run(1);
		s.Touch(2, middle + new Vector3(300f, 0f, 0f));
		s.Run(1f);
		Assert.Equal(0f, Yaw(), 3);

		Throttle();
		bool blinked = false;
		// A blinker may flash on and off, so the loop records whether the right one was lit in any
		// of the 90 frames.
		for (int i = 0; i < 90; i++)
		{
			s.Run(1);
			blinked |= s.rightBlinker.color.a == 1f;
		}
		Assert.True(blinked);
		Assert.Equal(0f, s.leftBlinker.color.a);
		Assert.True(Yaw() > 5f);

		// Lifting the steering finger should return steering to 0, while finger 1 still holds the
		// lever at full.
		s.Lift(2);
		s.Run(2);
		Assert.Equal(0f, s.car.GetLastUsedSteerInput());
		Assert.Equal(1f, s.lever.GetPercentage(), 3);
	}

	[Fact]
	public void TurningTheWheelInTheInsideViewSteersAndAFingerOffTheWheelStillTurnsIt()
	{
		Start();
		s.Tap(Gui(s.cameraSwitch), 3);
		Assert.True(s.inside.IsOn());
		Assert.False(s.rear.GetCamera().enabled);
		// The inside view halves the steering rate: 0.5 here against 1 in the rear view.
		Assert.Equal(0.5f, s.car.steerDegreeSecond);
		Throttle();

		Camera view = s.inside.GetCamera();
		Transform wheel = s.wheel.transform;
		// The holder's -90 degree tilt about x points the wheel's forward up. The finger therefore
		// starts at the top of the rim and moves to its right side, a quarter turn clockwise.
		s.Touch(2, s.Screen(view, wheel.position + wheel.forward * 0.4f));
		s.Run(1);
		s.Touch(2, s.Screen(view, wheel.position + wheel.right * 0.4f));
		s.Run(1f);
		Assert.Equal(1f, s.car.GetLastUsedSteerInput(), 3);
		Assert.True(Yaw() > 3f);
		// This point lies 3 units left of a wheel only 1 wide. The steering is still expected to
		// reach -1, so a finger that slides off the wheel keeps turning it.
		s.Touch(2, s.Screen(view, wheel.position - wheel.right * 3f));
		s.Run(2);
		Assert.Equal(-1f, s.car.GetLastUsedSteerInput(), 3);

		s.Tap(Gui(s.cameraSwitch), 3);
		Assert.False(s.inside.IsOn());
		Assert.True(s.rear.GetCamera().enabled);
		Assert.Equal(1f, s.car.steerDegreeSecond);
	}

	[Fact]
	public void OnAnIPhoneTiltingTurnsTheMovingBusAndLandscapeRightOrAFlatDeviceAfterItTurnsTheOtherWay()
	{
		DrivingScene.New();
		// The device model is set before the build, so the game can choose Tilt mode as it starts.
		EngineHost.deviceModel = "iPhone5,2";
		s = DrivingScene.Build().Start();
		s.Run(2);
		Assert.Equal(DrivingGame.SteeringMode.Tilt, DrivingGame.steeringMode);
		Throttle();
		// A sideways tilt of 0.3 is expected to give a steer input of 0.6, twice the tilt.
		EngineHost.acceleration = new Vector3(0.3f, 0f, 0f);
		s.Run(1f);
		Assert.Equal(0.6f, s.car.GetLastUsedSteerInput(), 3);
		Assert.True(Yaw() > 3f);

		EngineHost.deviceOrientation = DeviceOrientation.LandscapeRight;
		s.Run(2);
		Assert.Equal(-0.6f, s.car.GetLastUsedSteerInput(), 3);
		// Lying flat keeps the last orientation's sign, so steering stays at -0.6.
		EngineHost.deviceOrientation = DeviceOrientation.FaceUp;
		s.Run(2);
		Assert.Equal(-0.6f, s.car.GetLastUsedSteerInput(), 3);
	}

	[Fact]
	public void LeavingTheDrivingGameLeavesTouchesToTheNextScenesOwnObjects()
	{
		Start();
		Recorder button = null;
		// The next level holds only a camera and a collider button at the origin. The tap at the
		// middle of the screen is expected to reach that button once the driving game has been
		// left.
		EngineHost.SetSceneBuilder("minigameGas5", () =>
		{
			Scene.Camera();
			button = Scene.Make("button").AddComponent<Recorder>();
			button.gameObject.AddComponent<BoxCollider>();
			button.gameObject.AddComponent<UnityInputDetectorBehaviour>();
		});
		Application.LoadLevel("minigameGas5");
		s.Run(1);
		s.Tap(new Vector3(512f, 384f, 0f));
		Assert.Contains("OnTouch", button.messages);
	}

	static void Wall(Vector3 position, Vector3 size)
	{
		// A solid box with no Rigidbody, so only the bus moves on contact.
		GameObject wall = Scene.Make("wall");
		wall.transform.position = position;
		wall.AddComponent<BoxCollider>().size = size;
	}

	[Fact]
	public void DrivingIntoAWallBouncesBackReportsTheCrashThenHaltsAndCorrectsAndASideContactSlides()
	{
		Start();
		// The wall's near face is at z 11.5 and the bus's front point is 4 ahead of its pivot, so
		// the bus hits after about 7.5 of travel. The test then expects a reversed velocity, the
		// Halting state and the crash sound.
		Wall(new Vector3(0f, 2f, 12f), new Vector3(20f, 4f, 1f));
		bool crashed = false;
		s.busScript.onCrash += () => crashed = true;
		Throttle();
		Assert.True(s.RunUntil(() => crashed, 5f));
		Assert.True(s.car.GetVelocity() < 0f);
		Assert.Equal(Bus.CollisionState.Halting, s.busScript.GetCollisionState());
		Assert.True(GameObject.Find("crashSound").audio.isPlaying);
		float z = s.bus.transform.position.z;
		s.Run(0.2f);
		Assert.True(s.bus.transform.position.z < z);
		s.Run(3f);
		Assert.Equal(Bus.CollisionState.Correcting, s.busScript.GetCollisionState());
		s.Run(3f);
		Assert.NotEqual(Bus.CollisionState.Correcting, s.busScript.GetCollisionState());

		Start();
		// A fresh scene with a wall spanning x 0.8..1.8 and z 0.2..1.8. This overlaps the right
		// side of the bus's 2-wide box while the bus stands still, so it is expected to slide
		// rather than crash.
		Wall(new Vector3(1.3f, 2f, 1f), new Vector3(1f, 4f, 1.6f));
		s.Run(2);
		Assert.Equal(Bus.CollisionState.Sliding, s.busScript.GetCollisionState());
		Assert.Equal(0f, s.car.GetVelocity());
	}

	[Fact]
	public void DirtBuildsUpOverTwoMinutesAndTheBusPoseAndDirtComeBackWithTheScene()
	{
		Start();
		// Reloading "newdriving" builds a new scene and points s at it, so the assertions after
		// the reload read the rebuilt bus.
		EngineHost.SetSceneBuilder("newdriving", () => s = DrivingScene.Build().Start());
		// Sixty one-second frames are half of the two minutes, so the dirt should be near 0.5.
		for (int i = 0; i < 60; i++)
		{
			EngineHost.Frame(1f);
		}
		Assert.InRange(s.outside.GetFloat("_PercTexB"), 0.49f, 0.51f);
		s.busScript.SetPosition(new Vector3(5f, 0f, 30f), Vector3.right);
		Application.LoadLevel("Intro");
		s.Run(1);
		Application.LoadLevel("newdriving");
		s.Run(2);
		Assert.True(Vector3.Distance(new Vector3(5f, 0f, 30f), s.bus.transform.position) < 0.01f);
		Assert.Equal(90f, s.bus.transform.eulerAngles.y, 1);
		// The range allows for the few frames run after the reload.
		Assert.InRange(s.outside.GetFloat("_PercTexB"), 0.5f, 0.52f);
	}

	[Fact]
	public void HoldingTheBrakeButtonSlowsTheBusWithTheBrakeLightOnAndLettingGoDrivesOn()
	{
		Start();
		Throttle();
		s.Run(1.5f);
		float speed = s.car.GetVelocity();
		// Finger 3 holds the brake while finger 1 keeps the lever at full. Lifting finger 3 should
		// therefore let the bus speed up again.
		s.Touch(3, Gui(s.brake));
		s.Run(0.5f);
		Assert.True(s.car.GetVelocity() < speed - 2f);
		Assert.Equal(1f, s.brakeLight.color.a);
		s.Lift(3);
		s.Run(0.5f);
		Assert.True(s.car.GetVelocity() > speed - 2f);
		Assert.Equal(0f, s.brakeLight.color.a);
	}

	/// <summary>
	/// A bird is built inactive, given its parts, then woken; its returned fly animation shows
	/// whether it took off.
	/// </summary>
	static Animation Bird(Vector3 position)
	{
		GameObject go = Scene.Build("bird");
		go.transform.position = position;
		Animation fly = go.AddComponent<Animation>();
		fly.clip = EngineHost.AnimationClip("fly", 3f);
		fly.playAutomatically = false;
		Bird bird = go.AddComponent<Bird>();
		DrivingScene.Set(bird, "wingAnimation", Scene.Make("wings", go.transform).AddComponent<Animation>());
		DrivingScene.Set(bird, "flappingSound", DrivingScene.Sound("flapping", go.transform));
		go.SetActive(true);
		return fly;
	}

	[Fact]
	public void TheHornSoundsWhileHeldAndBirdsWithinReachFlyOff()
	{
		Start();
		// The birds stand 15 and 40 ahead of the bus. Only the nearer one is expected to be within
		// the horn's reach.
		Animation near = Bird(new Vector3(0f, 0f, 15f)), far = Bird(new Vector3(0f, 0f, 40f));
		s.Run(1);
		AudioSource horn = GameObject.Find("hornsound").audio;
		s.Touch(3, Gui(s.horn));
		s.Run(1f);
		Assert.True(horn.isPlaying && near.isPlaying);
		Assert.False(far.isPlaying);
		s.Lift(3);
		// The horn clip is 2 long, so silence 0.6 after the lift shows that lifting stopped it,
		// not that the clip ran out.
		s.Run(0.6f);
		Assert.False(horn.isPlaying);
	}

	[Fact]
	public void TheBirdsSingAtOnceAndNoMoreOnceTheirLoopIsStoppedBetweenSongs()
	{
		Scene.New();
		GameObject go = Scene.Build("birds");
		AudioSource[] songs = { DrivingScene.Sound("song1", go.transform), DrivingScene.Sound("song2", go.transform) };
		BirdsSound birds = go.AddComponent<BirdsSound>();
		go.SetActive(true);
		Assert.True(songs[0].isPlaying || songs[1].isPlaying);
		Scene.Run(1f);
		birds.StopRandomLoop();
		// Scene.RunUntil returns whether either song started within 15 seconds, and neither
		// should.
		Assert.False(Scene.RunUntil(() => songs[0].isPlaying || songs[1].isPlaying, 15f));
	}

	/// <summary>A bus facing +z towards the main camera, its eyes limited to 30 degrees, and the mouse at a screen x.</summary>
	static Transform Eyes(float mouseX)
	{
		// The camera stands 10 in front of the bus and faces it, with the mouse at mid-height. The
		// right orbit centre is returned so the test can read its yaw.
		Scene.New();
		Camera camera = Scene.Make("camera").AddComponent<Camera>();
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 1f, 10f);
		camera.transform.forward = Vector3.back;
		GameObject go = Scene.Build("bus");
		go.transform.position = new Vector3(0f, 1f, 0f);
		BusEyes eyes = go.AddComponent<BusEyes>();
		DrivingScene.Set(eyes, "forehead", Scene.Make("forehead", go.transform).transform);
		DrivingScene.Set(eyes, "rightOrbitCenter", Scene.Make("right", go.transform).transform);
		DrivingScene.Set(eyes, "leftOrbitCenter", Scene.Make("left", go.transform).transform);
		DrivingScene.Set(eyes, "rightPupilla", Scene.Make("rightpupil", go.transform).AddComponent<SkinnedMeshRenderer>());
		DrivingScene.Set(eyes, "leftPupilla", Scene.Make("leftpupil", go.transform).AddComponent<SkinnedMeshRenderer>());
		DrivingScene.Set(eyes, "eyesAngleLimit", 30f);
		go.SetActive(true);
		EngineHost.SetMouse(new Vector3(mouseX, 384f, 0f), false);
		Scene.Run(1);
		eyes.EyeballsFollowCursor();
		return go.transform.Find("right");
	}

	[Fact]
	public void TheBusEyesLookAheadForAPointerNearTheMiddleOnEitherSideAndFollowOneFarther()
	{
		// Screen x 490 and 560 lie on either side of 512 and both should leave the eyes straight
		// ahead. The right edge, x 1024, should turn them to -27, inside the 30 degree limit.
		Assert.Equal(0f, Mathf.DeltaAngle(0f, Eyes(490f).eulerAngles.y), 1);
		Assert.Equal(0f, Mathf.DeltaAngle(0f, Eyes(560f).eulerAngles.y), 1);
		Assert.Equal(-27f, Mathf.DeltaAngle(0f, Eyes(1024f).eulerAngles.y), 0);
	}

	[Fact]
	public void WipersSweepOverAndOverWhileOnAndFinishTheirSweepWhenTurnedOff()
	{
		Start();
		WiperButton button = s.wiper.GetComponent<WiperButton>();
		s.Tap(Gui(s.wiper));
		// The wipe clip is 1 long, so a sweep still playing 1.5 later means the sweeps repeat.
		s.Run(1.5f);
		Assert.True(button.wiperAnimation.isPlaying && button.audioSource.isPlaying && button.onRenderer.enabled);
		Assert.False(button.offRenderer.enabled);
		s.Tap(Gui(s.wiper));
		// Right after switching off, the off light shows but the current sweep is still expected
		// to be running.
		Assert.True(button.wiperAnimation.isPlaying && button.offRenderer.enabled);
		s.Run(1f);
		Assert.False(button.wiperAnimation.isPlaying);
	}

	static AudioSource Playing(string clip)
	{
		// Returns the first playing source whose clip has the given name, or null if none plays.
		foreach (AudioSource source in Object.FindObjectsOfType(typeof(AudioSource)))
		{
			if (source.clip != null && source.clip.name == clip && source.isPlaying)
			{
				return source;
			}
		}
		return null;
	}

	[Fact]
	public void TheRadioPlaysTheNextStationEachTimeItIsSwitchedOnInsteadOfTheDrivingMusic()
	{
		Start();
		s.Run(1f);
		Assert.NotNull(Playing("driving"));
		s.Tap(Gui(s.radio));
		Assert.NotNull(Playing("scansound"));
		// The 1.2 wait outlasts the 1-long scan sound, after which the first station should
		// replace the driving music.
		s.Run(1.2f);
		Assert.NotNull(Playing("station1"));
		Assert.Null(Playing("driving"));
		s.Tap(Gui(s.radio));
		s.Run(1f);
		Assert.Null(Playing("station1"));
		Assert.NotNull(Playing("driving"));
		// The third switch is the second time the radio is turned on, so it should move on to the
		// next station.
		s.Tap(Gui(s.radio));
		s.Run(1.2f);
		Assert.NotNull(Playing("station2"));
	}

	[Fact]
	public void TheMirrorLooksBackBrakingWithTheLeverHiddenAndATouchLooksForwardAgain()
	{
		Start();
		s.Tap(Gui(s.cameraSwitch), 3);
		Throttle();
		s.Run(1f);
		float speed = s.car.GetVelocity();
		// Tapping the mirror as the inside camera sees it starts the look back. The 1.2 wait
		// covers the clip's event at 1 second.
		s.Tap(s.Screen(s.inside.GetCamera(), s.mirror.transform.position), 3);
		s.Run(1.2f);
		Assert.True(s.inside.IsLookingBack());
		Assert.True(s.lever.transform.position.y > 1000f);
		Assert.True(s.car.GetVelocity() < speed);
		// A tap away from the mirror should end the look back at once, and the lever should return
		// below y 0 once the clip has finished.
		s.Tap(new Vector3(100f, 100f, 0f), 3);
		Assert.False(s.inside.IsLookingBack());
		s.Run(1.2f);
		Assert.True(s.lever.transform.position.y < 0f);
		speed = s.car.GetVelocity();
		s.Run(0.5f);
		Assert.True(s.car.GetVelocity() > speed);
	}

	bool Swipe()
	{
		// Finger 2 moves 300 pixels up in a single frame and lifts on the next. A boost shows as
		// an accel above the 5 that Vehicle sets.
		s.Touch(2, new Vector3(512f, 200f, 0f));
		s.Run(1);
		s.Touch(2, new Vector3(512f, 500f, 0f));
		s.Run(1);
		s.Lift(2);
		s.Run(1);
		return s.car.accel > 5f;
	}

	[Fact]
	public void AQuickUpwardSwipeBoostsTheBusButNotWithTheAICarNear()
	{
		Start();
		Throttle();
		// With the AI car 10 to the side the swipe should not boost. Moving the AI car 5000 up
		// takes it out of reach.
		s.ai.transform.position = s.bus.transform.position + new Vector3(10f, 0f, 0f);
		Assert.False(Swipe());
		s.ai.transform.position += new Vector3(0f, 5000f, 0f);
		Assert.True(Swipe());
		s.Run(1f);
		// A boost is expected to raise the top speed from 10 to 12, and accel should be back at 5
		// after the further 1.5 seconds.
		Assert.Equal(12f, s.car.maxSpeed, 3);
		s.Run(1.5f);
		Assert.Equal(5f, s.car.accel);
	}

	GameObject Tutorial()
	{
		DrivingScene.New();
		// The tutorial is added under the panel before Start, so it wakes together with the rest
		// of the scene.
		s = DrivingScene.Build();
		GameObject tutorial = Scene.Make("tutorial", s.panel.transform);
		tutorial.AddComponent<Animation>().clip = EngineHost.AnimationClip("tutorial", 1f);
		tutorial.animation.playAutomatically = false;
		tutorial.AddComponent<TutorialAnimation>();
		s.Start().Run(2);
		return tutorial;
	}

	[Fact]
	public void TheTutorialShowsOncePerRunOnTheFirstThrottleAndGoesAway()
	{
		// The static flag outlives each scene, so it is cleared here so that the run begins with
		// the tutorial not yet shown.
		typeof(TutorialAnimation).GetField("alreadyShown", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		GameObject tutorial = Tutorial();
		Assert.Equal(Vector3.zero, tutorial.transform.localScale);
		Throttle();
		s.Run(2.2f);
		Assert.True(tutorial.animation.isPlaying);
		Assert.Equal(Vector3.one, tutorial.transform.localScale);
		s.Run(2f);
		// Unity's equality on a destroyed object compares equal to null. A second scene in the
		// same run should therefore lose its tutorial within its first two frames.
		Assert.True(tutorial == null);
		Assert.True(Tutorial() == null);
	}

	[Fact]
	public void TheDrivingGamesBackButtonLoadsTheTitleOnce()
	{
		Scene.New();
		Scene.LoaderScene();
		Camera camera = Scene.Camera();
		GameObject button = Scene.Build("backbutton");
		button.AddComponent<BoxCollider>();
		button.AddComponent<UnityInputDetectorBehaviour>();
		DrivingGameBackButton back = button.AddComponent<DrivingGameBackButton>();
		DrivingScene.Set(back, "graphic", button.AddComponent<MeshRenderer>());
		int clicks = 0;
		back.onClick += () => clicks++;
		button.SetActive(true);
		// Two taps on the button at the origin should count as one click and load the title level
		// only once.
		Scene.Tap(camera, Vector3.zero);
		Scene.Tap(camera, Vector3.zero);
		Assert.Equal(1, clicks);
		Assert.True(Scene.FinishLoading());
		Assert.Equal("Intro", Application.loadedLevelName);
	}
}
