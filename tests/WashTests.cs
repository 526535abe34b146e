/*
 * Tests for the bus wash, built in code by Build with any subset of its four stations and then
 * driven with simulated touches, axis values and runs of time. Build places litter, foam, rinse
 * and brushes at x 0, 100, 200 and 300, each with its own camera, and gives the chosen ones in
 * order to Minigame4Main. The gesture helpers Throw, Lather, Hold and Brush turn an action into
 * Began, Moved and Ended touches with runs between them, all mapped to the screen through Touch.
 * The last two tests check MiniGameTester and GameStepManager on their own, with Recorder
 * components whose message lists show what each step received.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The bus wash: the bus drives to the litter, foam, rinse and brush stations in turn, then back to
/// the driving game clean. The stations sit far apart; the last step is played where the bus starts.
/// </summary>
public class WashTests
{
	/// <summary>
	/// Set by Build. stations holds the chosen steps in play order; splashers and brushControllers
	/// hold the two of each built at the rinse and brush stations.
	/// </summary>
	Minigame4Main main;
	DirtyBus bus;
	JunksManager litter;
	BubbleManager foam;
	SplashersManager rinse;
	BrushesManager brushes;
	StepStateDispatcher[] stations;
	Transform[] splashers = new Transform[2];
	Transform[] brushControllers = new Transform[2];

	/// <summary>
	/// Adds a particle system with playOnAwake off, so each burst, spray, shine and confetti built
	/// here starts idle.
	/// </summary>
	static ParticleSystem Particles(GameObject go)
	{
		ParticleSystem particles = go.AddComponent<ParticleSystem>();
		particles.playOnAwake = false;
		return particles;
	}

	/// <summary>
	/// A named child at a world position with a box collider of the given size; every touch target
	/// and trigger here is made this way.
	/// </summary>
	static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size)
	{
		GameObject go = Scene.Make(name, parent);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	/// <summary>A station at x with its own camera 10 in front of it; the litter one looks in perspective.</summary>
	static T Station<T>(Transform root, string name, float x) where T : StepStateDispatcher
	{
		GameObject station = Scene.Make(name, root);
		station.transform.position = new Vector3(x, x == 0f ? -20f : 0f, 0f);
		GameObject eye = Scene.Make("Camera", station.transform);
		eye.transform.position = new Vector3(x, 0f, -10f);
		T step = station.AddComponent<T>();
		step.camera = eye.AddComponent<Camera>();
		// Only the litter camera is perspective. All are tagged MainCamera, and the first test
		// expects a single enabled camera at the litter step.
		step.camera.orthographic = x != 0f;
		step.camera.tag = "MainCamera";
		return step;
	}

	/// <summary>Builds the wash scene as it holds its objects; steps lists the stations in play (0 litter, 1 foam, 2 rinse, 3 brushes).</summary>
	void Build(params int[] steps)
	{
		GameObject root = Scene.Build("Minigame4");
		GameObject prefabs = Scene.Build("Prefabs");
		Scene.Sound("SoundApplaud", root.transform);

		GameObject busObject = Box("Bus", root.transform, Vector3.zero, new Vector3(6f, 3f, 0.2f));
		GameObject face = Scene.Make("3D_ani_bus", busObject.transform);
		Animation clips = face.AddComponent<Animation>();
		clips.playAutomatically = false;
		foreach (string clip in new[] { "idle", "happy", "itch", "sad", "thirsty" })
		{
			clips.AddClip(EngineHost.AnimationClip(clip, 1f), clip);
		}
		face.AddComponent<BusFace>();
		Scene.Make("3D_bus_outside", face.transform).AddComponent<MeshRenderer>();
		Scene.Sound("SoundContainer", busObject.transform);
		Scene.Sound("SoundClean", busObject.transform);
		Particles(Scene.Make("Shinny", busObject.transform));
		Scene.Make("car2", Scene.Make("car", busObject.transform).transform).AddComponent<MeshRenderer>();
		bus = busObject.AddComponent<DirtyBus>();
		// The bus starts at x -100, clear of every station; the first test expects it back there
		// for the brush step, the last one in play.
		busObject.transform.position = new Vector3(-100f, 0f, 0f);

		litter = Station<JunksManager>(root.transform, "Litter", 0f);
		Scene.Sound("Sound", litter.transform);
		// The bin is a trigger at (0,0,5), the point every successful throw in the tests aims at.
		GameObject bin = Box("Trashbin", litter.transform, new Vector3(0f, 0f, 5f), new Vector3(4f, 4f, 2f));
		bin.collider.isTrigger = true;
		Particles(Scene.Make("Burst", bin.transform));
		Scene.Sound("SoundBin", bin.transform);
		bin.AddComponent<Trashbin>();
		Box("Table", litter.transform, new Vector3(0f, -0.5f, 1.5f), new Vector3(10f, 1f, 1f));
		Box("respawn_zone", litter.transform, new Vector3(8f, 0f, 0f), new Vector3(2f, 10f, 20f)).collider.isTrigger = true;
		litter.placeholders = new List<Transform>();
		foreach (float x in new[] { -1.5f, 1.5f })
		{
			litter.placeholders.Add(Scene.Make("Spot", litter.transform).transform);
			litter.placeholders[litter.placeholders.Count - 1].position = new Vector3(x, 0f, 1f);
		}
		GameObject can = Box("Can", prefabs.transform, Vector3.zero, Vector3.one * 0.5f);
		can.AddComponent<PhysDrag>().distanceFromCamera = 10f;
		can.rigidbody.isKinematic = true;
		ObjectThrower thrower = can.AddComponent<ObjectThrower>();
		thrower.speed = 10f;
		thrower.peak = 1f;
		Scene.Sound("Sound", can.transform);
		litter.junksPrefab = new[] { can.AddComponent<Junk>() };

		foam = Station<BubbleManager>(root.transform, "Foam", 100f);
		Scene.Sound("Sound", foam.transform);
		Scene.Make("Pool", foam.transform).AddComponent<AudioPool>();
		GameObject sponge = Box("Sponge", foam.transform, new Vector3(97f, -3.5f, -1f), Vector3.one);
		sponge.AddComponent<MeshRenderer>();
		Particles(sponge);
		Scene.Sound("Sound", sponge.transform);
		sponge.AddComponent<Drag>();
		Spounge spounge = sponge.AddComponent<Spounge>();
		// The detector is on layer 2, Unity's built-in Ignore Raycast layer, and at 0.45 it is
		// narrower than the 0.5 spacing Lather uses between grid points.
		GameObject detector = Box("Detector", foam.transform, new Vector3(100f, 10f, 0f), Vector3.one * 0.45f);
		detector.layer = 2;
		spounge.detector = (BoxCollider)detector.collider;
		GameObject patch = Scene.Make("Patch", prefabs.transform);
		Particles(patch);
		tk2dSpriteAnimation frames = new tk2dSpriteAnimation();
		frames.clips = new[]
		{
			new tk2dSpriteAnimationClip("Appear", 10f, tk2dSpriteAnimationClip.WrapMode.Once, 0, 1, 2),
			new tk2dSpriteAnimationClip("Disappear", 10f, tk2dSpriteAnimationClip.WrapMode.Once, 2, 1, 0)
		};
		Scene.Make("Sprite", patch.transform).AddComponent<tk2dAnimatedSprite>().anim = frames;
		spounge.bubblesPrefab = patch.AddComponent<Bubbles>();

		rinse = Station<SplashersManager>(root.transform, "Rinse", 200f);
		for (int i = 0; i < 2; i++)
		{
			GameObject splasher = Box("Splasher", rinse.transform, new Vector3(196f + 8f * i, -3.5f, -1f), Vector3.one);
			splasher.AddComponent<UnityInputDetectorBehaviour>();
			ParticleSystem spray = Particles(splasher);
			// An emission of 40 with a lifetime of 1 keeps about 40 particles alive while
			// spraying, hence the 30 to 50 range in the rinse test.
			spray.emissionRate = 40f;
			spray.startLifetime = 1f;
			Scene.Sound("Sound", splasher.transform);
			// Take the bus at x 200, with patches where Lather touched. The first zone spans x
			// 196.9 to 200.1 and covers grid columns 0 to 5: 18 points in the three full rows plus
			// 5 in the fourth, the 23 the rinse test expects. The second zone, 199.9 to 203.1,
			// covers columns 6 to 11.
			Box("Zone", splasher.transform, new Vector3(198.5f + 3f * i, 0f, 0f), new Vector3(3.2f, 3.4f, 1f));
			splashers[i] = splasher.AddComponent<Splasher>().transform;
		}

		brushes = Station<BrushesManager>(root.transform, "Brushes", 300f);
		for (int i = 0; i < 2; i++)
		{
			GameObject controller = Box("BrushController", brushes.transform, new Vector3(297f + 6f * i, -3f, -1f), Vector3.one * 2f);
			// Brush colliders start disabled; the rinse test expects the first one enabled only
			// once the brush station's camera is current.
			controller.collider.enabled = false;
			controller.AddComponent<UnityInputDetectorBehaviour>().detectMove = true;
			Particles(Scene.Make("Foam", controller.transform));
			GameObject brush = Scene.Make("Brush", controller.transform);
			Animation spin = brush.AddComponent<Animation>();
			spin.playAutomatically = false;
			spin.AddClip(EngineHost.AnimationClip("spinning", 1f), "spinning");
			Scene.Sound("Sound", brush.transform);
			brush.AddComponent<Brush>();
			brushControllers[i] = controller.AddComponent<BrushController>().transform;
		}

		StepStateDispatcher[] all = { litter, foam, rinse, brushes };
		stations = new StepStateDispatcher[steps.Length];
		for (int i = 0; i < steps.Length; i++)
		{
			stations[i] = all[steps[i]];
		}
		// Confetti goes under the last station in play, where the first test expects it playing at
		// the end.
		Particles(Scene.Make("Confetti", Scene.Make("FX", stations[steps.Length - 1].transform).transform));
		main = root.AddComponent<Minigame4Main>();
		main.steps = stations;
		root.SetActive(true);
	}

	/// <summary>
	/// Converts through whichever camera is Camera.main at call time, so the same world point gives
	/// a different screen point once the station changes.
	/// </summary>
	static void Touch(int finger, Vector3 world, TouchPhase phase)
	{
		EngineHost.AddTouch(finger, Camera.main.WorldToScreenPoint(world), phase);
	}

	/// <summary>Picks the junk up, drags it and tosses it with a swipe toward a point.</summary>
	static void Throw(Junk junk, Vector3 toward)
	{
		// The swipe's x and z become the Mouse X and Mouse Y axes: a piece at (1.5,0,1) aimed at
		// the bin at (0,0,5) gives -1.5 and 4.
		Vector3 swipe = toward - junk.transform.position;
		EngineHost.SetAxis("Mouse X", swipe.x);
		EngineHost.SetAxis("Mouse Y", swipe.z);
		Touch(0, junk.transform.position, TouchPhase.Began);
		Scene.Run(1);
		for (int i = 0; i < 5; i++)
		{
			Touch(0, junk.transform.position + Vector3.up, TouchPhase.Moved);
			Scene.Run(1);
		}
		Touch(0, junk.transform.position, TouchPhase.Ended);
		Scene.Run(1);
	}

	static Junk[] Junks()
	{
		return (Junk[])Object.FindObjectsOfType(typeof(Junk));
	}

	/// <summary>Drags the sponge over the bus face, one grid point a frame, half a unit apart.</summary>
	void Lather(params int[] points)
	{
		EngineHost.SetAxis("Mouse X", 1f);
		Transform sponge = foam.transform.Find("Sponge");
		Touch(0, sponge.position, TouchPhase.Began);
		Scene.Run(1);
		foreach (int p in points)
		{
			// Point p is column p % 12 and row p / 12 of a grid from (-2.75,-1.25) relative to the
			// bus and 1 in front of it; p 13 gives (-2.25,-0.75,-1). Points 0 to 40 fill three
			// rows of 12 and five of the fourth.
			Touch(0, bus.transform.position + new Vector3(-2.75f + 0.5f * (p % 12), -1.25f + 0.5f * (p / 12), -1f), TouchPhase.Moved);
			Scene.Run(1);
		}
		Touch(0, sponge.position, TouchPhase.Ended);
		Scene.Run(1);
	}

	static int[] Range(int from, int count)
	{
		int[] points = new int[count];
		for (int i = 0; i < count; i++)
		{
			points[i] = from + i;
		}
		return points;
	}

	/// <summary>
	/// The touch begins, stays down for one run plus the given seconds with no further events, then
	/// ends with one more run.
	/// </summary>
	static void Hold(int finger, Transform target, float seconds)
	{
		Touch(finger, target.position, TouchPhase.Began);
		Scene.Run(1);
		Scene.Run(seconds);
		Touch(finger, target.position, TouchPhase.Ended);
		Scene.Run(1);
	}

	/// <summary>Spins a brush with a finger moving over it for the given time.</summary>
	static void Brush(Transform controller, float seconds)
	{
		EngineHost.SetAxis("Mouse X", -2f);
		Touch(0, controller.position, TouchPhase.Began);
		Scene.Run(1);
		// Runs about seconds / Scene.Frame iterations, each sending one Moved touch and one run.
		for (float t = 0f; t < seconds; t += Scene.Frame)
		{
			Touch(0, controller.position, TouchPhase.Moved);
			Scene.Run(1);
		}
		Touch(0, controller.position, TouchPhase.Ended);
		Scene.Run(1);
	}

	/// <summary>
	/// Reads _PercTexB from the bus body's material; the rinse test expects 1 minus the share of
	/// patches washed off.
	/// </summary>
	float Dirt()
	{
		return bus.transform.Find("3D_ani_bus/3D_bus_outside").renderer.material.GetFloat("_PercTexB");
	}

	/// <summary>
	/// True while the root's applause sound plays; tests wait on it to see a station or the whole
	/// wash finish.
	/// </summary>
	bool Applauding()
	{
		return main.transform.Find("SoundApplaud").audio.isPlaying;
	}

	[Fact]
	public void TheBusGoesThroughEveryStationAndBackToDrivingClean()
	{
		Scene.New();
		Scene.LoaderScene();
		// Dirt 0.8 is saved before loading, so the end can check that the wash reset it to 0.
		Hashtable dirty = new Hashtable();
		dirty["dirtpercentage"] = 0.8f;
		SaveGame.Save("busevents", dirty);
		EngineHost.SetSceneBuilder("minigameWashing4", () => Build(0, 1, 2, 3));
		PandaBusLoader.LoadMinigame(MinigameType.Washing4);
		Assert.True(Scene.FinishLoading());

		Scene.Run(4.1f);
		Assert.Equal(litter.transform.position, bus.transform.position);
		Assert.Same(litter.camera, Camera.main);
		Assert.Single(Camera.allCameras);
		foreach (Junk junk in Junks())
		{
			Throw(junk, new Vector3(0f, 0f, 5f));
			Assert.True(Scene.RunUntil(() => junk == null, 2f));
		}

		Scene.Run(4.1f);
		Assert.Equal(foam.transform.position, bus.transform.position);
		Assert.Same(foam.camera, Camera.main);
		Lather(Range(0, 41));

		Scene.Run(4.1f);
		Assert.Same(rinse.camera, Camera.main);
		Hold(0, splashers[0], 3f);
		Hold(0, splashers[1], 3f);
		Assert.True(foam.Foam.TrueForAll(patch => patch == null));

		// The bus is back at its starting x -100 for brushing, and 5.1 seconds of brushing leave
		// it happy.
		Scene.Run(2.1f);
		Assert.Equal(new Vector3(-100f, 0f, 0f), bus.transform.position);
		Assert.Same(brushes.camera, Camera.main);
		Brush(brushControllers[0], 5.1f);
		Assert.Equal(BusState.happy, bus.GetState());

		// Within 3.1 seconds the applause plays and the last station's confetti runs. After 4 more
		// seconds the driving level has loaded, the wash is saved as finished with dirt 0, and no
		// exception was logged.
		Assert.True(Scene.RunUntil(Applauding, 3.1f));
		Assert.True(stations[3].transform.Find("FX/Confetti").particleSystem.isPlaying);
		Scene.Run(4f);
		Assert.True(Scene.FinishLoading());
		Assert.Equal("newdriving", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("minigameWashing4.finished"));
		Assert.Equal(0f, (float)SaveGame.Load("busevents")["dirtpercentage"]);
		Assert.DoesNotContain(EngineHost.log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void LitterInTheBinIsSwallowedOnceAndAMissComesBackToBeThrownAgain()
	{
		Scene.New();
		Build(0);
		Scene.Run(4.1f);
		Junk[] junks = Junks();
		Assert.Equal(2, junks.Length);
		// The Recorder must get OnJunkInTrash exactly once for the first piece, and the bin burst
		// must show 20 particles.
		Recorder listener = Scene.Make("Listener").AddComponent<Recorder>();
		junks[0].AddEventListener(listener.gameObject);
		ParticleSystem burst = litter.transform.Find("Trashbin/Burst").particleSystem;

		Throw(junks[0], new Vector3(0f, 0f, 5f));
		Assert.True(Scene.RunUntil(() => junks[0] == null, 2f));
		Assert.Equal(new[] { "OnJunkInTrash" }, listener.messages);
		Assert.Equal(20, burst.particleCount);

		// A throw one unit to the right misses; the piece must come back to its exact start at
		// normal scale, with no applause yet.
		Vector3 start = junks[1].transform.position;
		Throw(junks[1], junks[1].transform.position + Vector3.right);
		Assert.True(Scene.RunUntil(() => junks[1].transform.position == start, 3f));
		Assert.Equal(Vector3.one, junks[1].transform.localScale);
		Assert.False(Applauding());

		Throw(junks[1], new Vector3(0f, 0f, 5f));
		Assert.True(Scene.RunUntil(() => junks[1] == null, 2f));
		Assert.True(Scene.RunUntil(Applauding, 0.1f));
	}

	[Fact]
	public void LitterLetGoWithoutAThrowStaysWhereItWasLetGo()
	{
		Scene.New();
		Build(0);
		Scene.Run(4.1f);
		Junk junk = Junks()[0];
		Vector3 start = junk.transform.position;
		Touch(0, start, TouchPhase.Began);
		Scene.Run(1);
		for (int i = 1; i <= 5; i++)
		{
			Touch(0, start + new Vector3(0.1f * i, 0f, 0f), TouchPhase.Moved);
			Scene.Run(1);
		}
		// The finger lifts on a frame with no physics step (one in six), while the piece still moves.
		Touch(0, start + Vector3.right, TouchPhase.Ended);
		Scene.Run(1);
		float x = junk.transform.position.x;
		Scene.Run(1f);
		Assert.Equal(x, junk.transform.position.x, 2);
	}

	[Fact]
	public void TheSpongeLeavesOnePatchWhereItPassesUntilThereAreEnough()
	{
		Scene.New();
		Build(1);
		Scene.Run(4.3f);
		Assert.Same(foam.camera, Camera.main);

		// Repeated points add no patch, so 0, 0, 1, 1, 2 leaves 3. Points 3 to 39 bring the count
		// to 40 with no applause, and point 40 makes the 41 after which applause follows.
		Lather(0, 0, 1, 1, 2);
		Assert.Equal(3, foam.Foam.Count);
		Lather(Range(3, 37));
		Assert.Equal(40, foam.Foam.Count);
		Assert.False(Applauding());
		Lather(40);
		Assert.Equal(41, foam.Foam.Count);
		Assert.All(foam.Foam, patch => Assert.Same(bus.transform, patch.transform.parent));
		Assert.True(Scene.RunUntil(Applauding, 0.1f));
	}

	[Fact]
	public void ASplasherWashesOffTheFoamNearItAndItsSprayDiesAwayAfterRelease()
	{
		Scene.New();
		Build(1, 2, 3);
		Scene.Run(4.3f);
		Lather(Range(0, 41));
		Scene.Run(4.1f);
		ParticleSystem spray = splashers[0].particleSystem;

		Touch(0, splashers[0].position, TouchPhase.Began);
		Scene.Run(3f);
		Assert.InRange(spray.particleCount, 30, 50);
		Touch(0, splashers[0].position, TouchPhase.Ended);
		Scene.Run(1);
		// Dirt then reads 1 - 23/41, about 0.44, and every remaining patch sits right of x 200.
		int gone = foam.Foam.FindAll(patch => patch == null).Count;
		Assert.Equal(23, gone);
		Assert.True(foam.Foam.TrueForAll(patch => patch == null || patch.transform.position.x > 200f));
		Assert.Equal(1f - (float)gone / foam.Foam.Count, Dirt());
		Scene.Run(2f);
		Assert.Equal(0, spray.particleCount);
		Assert.False(brushControllers[0].collider.enabled);

		Hold(0, splashers[1], 3f);
		Assert.True(foam.Foam.TrueForAll(patch => patch == null));
		Scene.Run(2.1f);
		Assert.Same(brushes.camera, Camera.main);
		Assert.True(brushControllers[0].collider.enabled);
	}

	[Fact]
	public void BrushingCountsWhileAnyBrushSpinsFastAndCleansTheBusAfterFiveSeconds()
	{
		Scene.New();
		Hashtable dirty = new Hashtable();
		dirty["dirtpercentage"] = 0.8f;
		SaveGame.Save("busevents", dirty);
		Build(3);
		Scene.Run(4.1f);
		EngineHost.SetAxis("Mouse X", -2f);
		Touch(0, brushControllers[0].position, TouchPhase.Began);
		// Finger 0 lifts after one run while finger 1 keeps moving, so one spinning brush must be
		// enough to keep the count going.
		Touch(1, brushControllers[1].position, TouchPhase.Began);
		Scene.Run(1);
		Touch(0, brushControllers[0].position, TouchPhase.Ended);
		Touch(1, brushControllers[1].position, TouchPhase.Moved);
		Scene.Run(1);
		Assert.Equal(BusState.itch, bus.GetState());
		for (float t = 0f; t < 5.1f; t += Scene.Frame)
		{
			// The bus must still itch for the first 4.9 seconds; by 5.1 it is happy and shining,
			// and the saved dirt is 0.
			Assert.True(t < 4.9f ? bus.GetState() == BusState.itch : true);
			Touch(1, brushControllers[1].position, TouchPhase.Moved);
			Scene.Run(1);
		}

		Assert.Equal(BusState.happy, bus.GetState());
		Assert.True(bus.transform.Find("Shinny").particleSystem.isPlaying);
		Assert.Equal(0f, (float)SaveGame.Load("busevents")["dirtpercentage"]);
	}

	/// <summary>Steps 2, 0 and 1, each with a main camera; the front and behind ones too where all is asked.</summary>
	static Recorder[] Steps(bool all)
	{
		Recorder[] steps = new Recorder[3];
		// Steps are made in the order 2, 0, 1 but stored by id. Camera x is 10 per id and field of
		// view is 30 plus 10 per id, so step 1 has 40. Only step 1 has doTransition off.
		foreach (int id in new[] { 2, 0, 1 })
		{
			GameObject step = Scene.Make("Step");
			GameStepInfo info = step.AddComponent<GameStepInfo>();
			info.id = id;
			info.doTransition = id != 1;
			info.camera = Scene.Make("Camera", step.transform).AddComponent<Camera>();
			info.camera.transform.position = new Vector3(id * 10f, 0f, -10f);
			info.camera.fieldOfView = 30f + id * 10f;
			info.camera.tag = "MainCamera";
			if (all)
			{
				info.frontCamera = Scene.Make("Front", step.transform).AddComponent<Camera>();
				info.frontCamera.transform.position = new Vector3(id * 10f, 1f, -10f);
				info.behindCamera = Scene.Make("Behind", step.transform).AddComponent<Camera>();
				info.behindCamera.transform.position = new Vector3(id * 10f, -1f, -10f);
			}
			steps[id] = step.AddComponent<Recorder>();
		}
		return steps;
	}

	[Fact]
	public void TheTesterStepsThroughTheScenesStepsInIdOrderWithTheirCameras()
	{
		Scene.New();
		Recorder[] steps = Steps(false);
		GameObject testers = Scene.Build("Testers");
		Scene.Make("Tester", testers.transform).AddComponent<MiniGameTester>();
		Scene.Make("Tester", testers.transform).AddComponent<MiniGameTester>();
		testers.SetActive(true);
		Scene.Run(2);
		Assert.Single(Object.FindObjectsOfType(typeof(MiniGameTester)));
		Assert.Single(Object.FindObjectsOfType(typeof(GameStepManager)));
		GameStepManager manager = Object.FindObjectOfType<GameStepManager>();
		Assert.Equal(new[] { "PrepareStep" }, steps[0].messages);
		Assert.Same(manager.camera, Camera.main);
		Assert.Single(Camera.allCameras);

		// After another second the manager sits at step 0's camera position and step 0 has
		// started: id order, whatever the creation order.
		Scene.Run(1f);
		Assert.Equal(new Vector3(0f, 0f, -10f), manager.transform.position);
		Assert.Equal(new[] { "PrepareStep", "StartStep" }, steps[0].messages);
		Assert.Empty(steps[1].messages);

		// Each StepComplete prepares and starts the next id. For step 1 the manager takes its
		// camera position and a field of view of 40, while step 2 is at least prepared.
		manager.StepComplete();
		Assert.Equal(new[] { "PrepareStep", "StartStep" }, steps[1].messages);
		Assert.Equal(new Vector3(10f, 0f, -10f), manager.transform.position);
		Assert.Equal(40f, manager.camera.fieldOfView);
		Assert.False(manager.IsAtLastStep());
		manager.StepComplete();
		Assert.Equal("PrepareStep", steps[2].messages[0]);
		Assert.True(manager.IsAtLastStep());
	}

	[Fact]
	public void AManagerOnACameraMovesItAndTwoOfItsOwnToEachStepsThreeCameras()
	{
		Scene.New();
		Recorder[] steps = Steps(true);
		GameObject eye = Scene.Make("Eye");
		eye.AddComponent<Camera>();
		GameStepManager manager = eye.AddComponent<GameStepManager>();
		Scene.Run(1);
		// Initialize(0) on a manager that is itself a camera must leave three enabled cameras at
		// heights -1, 0 and 1, with the eye still Camera.main.
		manager.Initialize(0);
		Scene.Run(1.1f);

		Assert.Equal(new[] { "PrepareStep", "StartStep" }, steps[0].messages);
		Assert.Equal(3, Camera.allCameras.Length);
		float[] heights = System.Array.ConvertAll(Camera.allCameras, c => c.transform.position.y);
		System.Array.Sort(heights);
		Assert.Equal(new[] { -1f, 0f, 1f }, heights);
		Assert.Same(eye.camera, Camera.main);
	}
}
