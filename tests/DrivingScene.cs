using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The driving scene ("newdriving") as it holds the bus and its controls: the ground, the bus (Car,
/// Bus, its rear and inside cameras, steering wheel, mirror, blinkers, sounds), the GUI camera with
/// the lever and buttons, the AI car and DrivingGame. The road is not built, so DrivingGame's start
/// stops (logged) at Patch.PlaceFirst after setting the touch filter; the road's pieces (patches,
/// stop zones, crossings, the animal pool) are built by the tests that need them. Fingers are held
/// across frames as a device reports them (the platform is an iPhone, where touch input skips the mouse).
/// </summary>
class DrivingScene
{
	public const float GuiX = 1000f;
	public Camera gui;
	public GameObject game, bus, ai, panel;
	public Bus busScript;
	public Car car;
	public BusRearCamera rear;
	public BusInsideCamera inside;
	public SteeringWheel wheel;
	public NewGearShifter lever;
	public TexturePlane leftBlinker, rightBlinker, brakeLight;
	public Material outside;
	public GameObject brake, horn, wiper, radio, cameraSwitch, mirror;

	readonly Dictionary<int, Vector3> held = new Dictionary<int, Vector3>();
	readonly Dictionary<int, TouchPhase> next = new Dictionary<int, TouchPhase>();

	/// <summary>A new run: a new engine on an iPhone, and no saved game.</summary>
	public static void New()
	{
		Scene.New();
		SaveGame.Clear();
		EngineHost.platform = RuntimePlatform.IPhonePlayer;
	}

	/// <summary>Sets a field as the scene's inspector would, private ones too.</summary>
	public static void Set(object target, string field, object value)
	{
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
		throw new System.ArgumentException(field);
	}

	public static AudioSource Sound(string name, Transform parent, float length = 0.5f)
	{
		AudioSource source = Scene.Sound(name, parent, length);
		source.gameObject.AddComponent<AudioVolumeControl>();
		return source;
	}

	/// <summary>A touchable on the DrivingTouchables layer: a trigger box (so the bus does not collide with its own) with a detector.</summary>
	public static GameObject Touchable(string name, Transform parent, Vector3 position, Vector3 size)
	{
		GameObject go = Scene.Make(name, parent);
		go.layer = LayerMask.NameToLayer("DrivingTouchables");
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		go.AddComponent<UnityInputDetectorBehaviour>();
		return go;
	}

	static Transform Point(string name, Transform parent, Vector3 local, bool shown = false)
	{
		Transform t = Scene.Make(name, parent).transform;
		t.localPosition = local;
		if (shown)
		{
			t.gameObject.AddComponent<MeshRenderer>();
		}
		return t;
	}

	static TexturePlane Plane(string name, Transform parent)
	{
		TexturePlane plane = Scene.Make(name, parent).AddComponent<TexturePlane>();
		plane.renderer.sharedMaterial = new Material((Shader)null);
		return plane;
	}

	/// <summary>A vehicle 4 long with its pivot at the rear bottom point, on the ground rays and whiskers.</summary>
	static Car Vehicle(GameObject go)
	{
		// The car keeps to the ground and falls by its own rays, so the body has no gravity of its own.
		go.AddComponent<Rigidbody>().useGravity = false;
		Car c = go.AddComponent<Car>();
		c.maxSpeed = 10f;
		c.accel = 5f;
		c.doubleSpeedInEditor = false;
		c.evadeDegreeSecondNormal = 0.5f;
		c.evadeDegreeSecondUrgent = 1f;
		c.rearBottomPoint = Point("rear", go.transform, Vector3.zero);
		c.frontBottomPoint = Point("front", go.transform, new Vector3(0f, 0f, 4f));
		c.leftBottomPoint = Point("left", go.transform, new Vector3(-1f, 0f, 2f));
		c.rightBottomPoint = Point("right", go.transform, new Vector3(1f, 0f, 2f));
		CarWhiskers w = go.AddComponent<CarWhiskers>();
		w.whiskerCenterPoint = Point("whiskercenter", go.transform, new Vector3(0f, 1f, 4.5f), true);
		w.frontWhiskerPoint = Point("whiskerfront", go.transform, new Vector3(0f, 1f, 7.5f), true);
		w.leftWhiskerPoint = Point("whiskerleft", go.transform, new Vector3(-3f, 1f, 5.5f), true);
		w.rightWhiskerPoint = Point("whiskerright", go.transform, new Vector3(3f, 1f, 5.5f), true);
		return c;
	}

	public static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, bool trigger = false)
	{
		GameObject go = Scene.Make(name, parent);
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		if (trigger)
		{
			// Zones float above the wheels' ground rays, which would land on them.
			box.center = new Vector3(0f, 1.2f + size.y * 0.5f, 0f);
		}
		return go;
	}

	/// <summary>A patch with an entry at each local point, each facing out along the given direction.</summary>
	public static Patch MakePatch(string name, params Vector3[] entries)
	{
		GameObject go = Scene.Build(name);
		for (int i = 0; i < entries.Length; i += 2)
		{
			GameObject entry = Box("entry", go.transform, entries[i], new Vector3(4f, 2f, 1f), true);
			entry.transform.forward = entries[i + 1];
			entry.AddComponent<MeshRenderer>();
			Set(entry.AddComponent<EntryMarker>(), "speedBump", Scene.Make("bump", entry.transform).AddComponent<SpeedBump>());
		}
		Patch patch = go.AddComponent<Patch>();
		go.SetActive(true);
		return patch;
	}

	/// <summary>A patch 60 long holding a bus stop (its zone at z 44, one animal spot).</summary>
	public static Patch BusStopPatch(string name)
	{
		Patch patch = MakePatch(name, Vector3.zero, Vector3.back, new Vector3(0f, 0f, 60f), Vector3.forward);
		GameObject go = Crossing("busstop", patch.transform, 44f);
		BusStop stop = go.AddComponent<BusStop>();
		stop.patch = patch;
		StopSituation zone = Zone(go.transform, Vector3.zero, Vector3.forward, false);
		zone.SetSituationType(StopSituation.SituationType.BusStop);
		Set(stop, "situations", new[] { zone });
		Set(Scene.Make("spot", go.transform).AddComponent<BusStopAnimalSpot>(), "busStop", stop);
		go.SetActive(true);
		return patch;
	}

	/// <summary>The animal pool with one animal prefab (kept under an inactive holder, as an asset).</summary>
	public static DrivingGameAnimalPool AnimalPool()
	{
		GameObject animal = Scene.Make("Animal", Scene.Build("Prefabs").transform);
		Scene.Make("footstep_sound", animal.transform).AddComponent<AudioSource>();
		Scene.Make("sit_sound", animal.transform).AddComponent<AudioSource>();
		animal.AddComponent<DrivingGameAnimal>();
		DrivingGameAnimalGraphic graphic = animal.AddComponent<DrivingGameAnimalGraphic>();
		Set(graphic, "animation", Scene.Make("graphic", animal.transform).AddComponent<Animation>());
		foreach (string clip in new[] { "sitClip", "standClip", "walkClip", "sittingClip", "holdClip", "cheerSit", "cheerStand" })
		{
			Set(graphic, clip, EngineHost.AnimationClip(clip, 1f));
		}
		GameObject pool = Scene.Build("AnimalPool");
		Set(pool.AddComponent<DrivingGameAnimalPool>(), "prefabs", new GameObject[] { animal });
		pool.SetActive(true);
		return pool.GetComponent<DrivingGameAnimalPool>();
	}

	/// <summary>
	/// A stop zone at a local point, entered along forward: its drive-in point 2 before, its stop
	/// point 6 after, and a stop camera.
	/// </summary>
	public static StopSituation Zone(Transform parent, Vector3 local, Vector3 forward, bool dontWaitForStop = true)
	{
		GameObject go = Box("Zone", parent, parent.TransformPoint(local), new Vector3(6f, 1f, 20f), true);
		go.transform.forward = forward;
		go.GetComponent<BoxCollider>().center += new Vector3(0f, 0f, 4f);
		StopSituation zone = go.AddComponent<StopSituation>();
		Set(zone, "driveInPoint", Point("driveIn", go.transform, new Vector3(0f, 0f, -2f), true));
		Set(zone, "stopPoint", Point("stop", go.transform, new Vector3(0f, 0f, 6f), true));
		GameObject camera = Scene.Make("stopcamera", go.transform);
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();
		zone.cameras = new BusStopCamera[] { camera.AddComponent<BusStopCamera>() };
		zone.dontWaitForStop = dontWaitForStop;
		return zone;
	}

	public static GameObject Crossing(string name, Transform patch, float z)
	{
		GameObject go = Scene.Build(name, patch);
		go.transform.localPosition = new Vector3(0f, 0f, z);
		return go;
	}

	/// <summary>The patch's zebra crossing at z 36 with two spots, each crossed to its target, and under it its stop zone 16 before it.</summary>
	public static ZebraCrossing Zebra(Transform patch, out StopSituation zone)
	{
		GameObject go = Crossing("Zebra", patch, 36f);
		go.layer = LayerMask.NameToLayer("zebra");
		go.AddComponent<BoxCollider>().size = new Vector3(12f, 1f, 4f);
		ZebraCrossing zebra = go.AddComponent<ZebraCrossing>();
		zebra.patch = patch.GetComponent<Patch>();
		zebra.ground = Scene.Make("ground", go.transform).transform;
		zone = Zone(go.transform, new Vector3(0f, 0f, -16f), Vector3.forward);
		zone.SetSituationType(StopSituation.SituationType.ZebraCrossing);
		zebra.stopSituations = new List<StopSituation> { zone };
		for (int i = 0; i < 2; i++)
		{
			ZebraAnimalSpot spot = Scene.Make("spot" + i, go.transform).AddComponent<ZebraAnimalSpot>();
			spot.transform.localPosition = new Vector3(-6f, 0f, i * 2f - 1f);
			Set(spot, "targetSpot", Scene.Make("target", go.transform).transform);
			spot.GetTargetSpot().localPosition = new Vector3(6f, 0f, i * 2f - 1f);
			Set(spot, "zebraCrossing", zebra);
		}
		go.SetActive(true);
		return zebra;
	}

	/// <summary>Builds the scene's objects, inactive, with their fields set; Start lets them wake.</summary>
	public static DrivingScene Build(DrivingGame.SteeringMode editorSteeringMode = DrivingGame.SteeringMode.Drag)
	{
		DrivingScene s = new DrivingScene();
		GameObject ground = Scene.Make("ground");
		BoxCollider groundBox = ground.AddComponent<BoxCollider>();
		groundBox.center = new Vector3(0f, -0.5f, 0f);
		groundBox.size = new Vector3(2000f, 1f, 2000f);

		s.gui = Scene.Make("GUICamera").AddComponent<Camera>();
		s.gui.transform.position = new Vector3(GuiX, 0f, -10f);
		s.gui.orthographic = true;
		s.gui.depth = 10f;
		s.gui.gameObject.AddComponent<GUICamera>();

		s.game = Scene.Build("DrivingGame");
		Set(s.game.AddComponent<DrivingGame>(), "guiCamera", s.gui);
		Set(s.game.GetComponent<DrivingGame>(), "editorSteeringMode", editorSteeringMode);

		s.bus = Scene.Build("bus");
		s.car = Vehicle(s.bus);
		BoxCollider box = s.bus.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 2f, 2f);
		box.size = new Vector3(2f, 1.6f, 4f);
		BusEvents events = s.bus.AddComponent<BusEvents>();
		s.outside = new Material((Shader)null);
		Set(events, "car", s.car);
		Set(events, "busOutsideMaterial", s.outside);
		Bus b = s.busScript = s.bus.AddComponent<Bus>();
		Set(b, "windowsMaterial", new Material((Shader)null));
		Set(b, "boostRenderers", new List<Renderer>());
		ParticleSystem bump = Scene.Make("bumpparticles", s.bus.transform).AddComponent<ParticleSystem>();
		bump.playOnAwake = false;
		Set(b, "bumpParticles", bump);
		GameObject body = Scene.Make("body", s.bus.transform);
		body.AddComponent<Animation>();
		CarBody carBody = body.AddComponent<CarBody>();
		Set(carBody, "car", s.car);
		Set(carBody, "windowRenderers", new List<Renderer>());
		Set(b, "body", carBody);

		GameObject rearObject = Touchable("rearcamera", s.bus.transform, new Vector3(0f, 4f, -10f), new Vector3(40f, 40f, 0.1f));
		rearObject.GetComponent<BoxCollider>().center = new Vector3(0f, 0f, 5f);
		rearObject.AddComponent<Camera>().tag = "MainCamera";
		rearObject.AddComponent<AudioListener>();
		s.rear = b.rearCamera = rearObject.AddComponent<BusRearCamera>();
		Set(s.rear, "car", s.car);
		BusNitro nitro = rearObject.AddComponent<BusNitro>();
		nitro.ownCamera = rearObject.GetComponent<Camera>();
		Set(nitro, "sound", Sound("nitrosound", rearObject.transform));

		GameObject insideObject = Scene.Make("insidecamera", s.bus.transform);
		insideObject.transform.localPosition = new Vector3(0f, 2f, 1f);
		Animation look = insideObject.AddComponent<Animation>();
		look.playAutomatically = false;
		look.clip = EngineHost.AnimationClip("lookback", 2f,
			new AnimationEvent { time = 1f, functionName = "OnAnimationAtBack" },
			new AnimationEvent { time = 2f, functionName = "OnAnimationAtForward" });
		insideObject.AddComponent<UnityInputDetectorBehaviour>();
		s.inside = b.insideCamera = insideObject.AddComponent<BusInsideCamera>();
		Camera insideCamera = Scene.Make("camera", insideObject.transform).AddComponent<Camera>();
		insideCamera.transform.localPosition = Vector3.zero;
		insideCamera.enabled = false;
		insideCamera.gameObject.AddComponent<FlareLayer>().enabled = false;
		insideCamera.gameObject.AddComponent<AudioListener>().enabled = false;
		Set(s.inside, "ownCamera", insideCamera);
		Set(s.inside, "car", s.car);
		Set(s.inside, "switchSound", Sound("lookbacksound", insideObject.transform));
		Transform holder = Point("wheelholder", insideObject.transform, new Vector3(0f, -0.5f, 1.5f));
		holder.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		s.wheel = b.steeringWheel = Touchable("steeringwheel", holder, holder.position, new Vector3(1f, 0.05f, 1f)).AddComponent<SteeringWheel>();
		s.wheel.transform.localRotation = Quaternion.identity;
		Set(s.wheel, "car", s.car);
		Set(s.wheel, "insideCamera", s.inside);
		s.mirror = Touchable("mirror", insideObject.transform, insideObject.transform.TransformPoint(new Vector3(1.5f, 0.5f, 2f)), new Vector3(0.5f, 0.5f, 0.1f));
		s.mirror.AddComponent<BusMirror>();

		BusSounds sounds = Scene.Make("sounds", s.bus.transform).AddComponent<BusSounds>();
		foreach (string name in new[] { "stationarySound", "drivingSound", "crashSound", "doorSound", "bumpSound" })
		{
			Set(sounds, name, Sound(name, sounds.transform));
		}
		s.leftBlinker = Plane("blinkerleft", s.bus.transform);
		s.leftBlinker.gameObject.AddComponent<BusBlinker>().isLeft = true;
		s.rightBlinker = Plane("blinkerright", s.bus.transform);
		s.rightBlinker.gameObject.AddComponent<BusBlinker>();
		s.brakeLight = Plane("brakelight", s.bus.transform);
		s.brakeLight.gameObject.AddComponent<BusBrakeLight>();

		s.ai = Scene.Build("aivehicle");
		s.ai.transform.position = new Vector3(20f, 0f, 0f);
		Vehicle(s.ai);
		Sound("aisound", s.ai.transform);
		Set(s.ai.AddComponent<AIVehicle>(), "graphics", new Renderer[0]);

		s.BuildGui();
		return s;
	}

	void BuildGui()
	{
		panel = Scene.Build("GUI");
		GameObject shifter = Touchable("gearshifter", panel.transform, new Vector3(GuiX + 3f, -2f, 0f), new Vector3(4f, 4f, 0.2f));
		lever = shifter.AddComponent<NewGearShifter>();
		lever.minAngle = 0f;
		lever.maxAngle = -90f;
		lever.material = new Material((Shader)null);
		lever.stickTransform = Point("stick", shifter.transform, Vector3.zero);
		lever.stickTransform.rotation = Quaternion.Euler(0f, -90f, 0f);
		lever.knobCollider = Scene.Make("knob", lever.stickTransform).AddComponent<BoxCollider>();
		lever.knobCollider.enabled = false;

		brake = Touchable("brakebutton", panel.transform, new Vector3(GuiX - 3f, -3f, 0f), Vector3.one);
		brake.AddComponent<MeshRenderer>();
		brake.AddComponent<BrakeButton>();

		horn = Touchable("hornbutton", panel.transform, new Vector3(GuiX - 3f, 3f, 0f), Vector3.one);
		HornButton hornButton = horn.AddComponent<HornButton>();
		Set(hornButton, "audioSource", Sound("hornsound", horn.transform, 2f));
		Set(hornButton, "buttonTransform", Point("hornknob", horn.transform, Vector3.zero));

		wiper = Touchable("wiperbutton", panel.transform, new Vector3(GuiX - 1f, 3f, 0f), Vector3.one);
		WiperButton wiperButton = wiper.AddComponent<WiperButton>();
		wiperButton.onRenderer = Point("on", wiper.transform, Vector3.zero, true).GetComponent<Renderer>();
		wiperButton.offRenderer = Point("off", wiper.transform, Vector3.zero, true).GetComponent<Renderer>();
		wiperButton.audioSource = Sound("wipersound", wiper.transform, 1f);
		wiperButton.wiperAnimation = Scene.Make("wiper", wiper.transform).AddComponent<Animation>();
		wiperButton.wiperAnimation.clip = EngineHost.AnimationClip("wipe", 1f);
		wiperButton.wiperAnimation.playAutomatically = false;

		radio = Touchable("radio", panel.transform, new Vector3(GuiX + 1f, 3f, 0f), Vector3.one);
		radio.AddComponent<Animation>().clip = EngineHost.AnimationClip("radio", 1f);
		radio.animation.playAutomatically = false;
		BusRadio busRadio = radio.AddComponent<BusRadio>();
		busRadio.musicNotes = Scene.Make("notes", radio.transform).AddComponent<ParticleSystem>();
		busRadio.switchSound = Sound("switchsound", radio.transform);
		Set(busRadio, "scanSound", Sound("scansound", radio.transform, 1f));
		Set(busRadio, "sources", new[] { Sound("station1", radio.transform, 60f), Sound("station2", radio.transform, 60f) });

		cameraSwitch = Touchable("cameraswitch", panel.transform, new Vector3(GuiX + 3f, 3f, 0f), Vector3.one);
		CameraSwitchButton switchButton = cameraSwitch.AddComponent<CameraSwitchButton>();
		Set(switchButton, "buttonRenderer", cameraSwitch.AddComponent<MeshRenderer>());
		Set(switchButton, "rearCamera", rear);
		Set(switchButton, "insideCamera", inside);
		Set(switchButton, "clickSound", Sound("clicksound", cameraSwitch.transform));
	}

	/// <summary>The seating camera on the bus, which a stop's release turns off.</summary>
	public void SeatingCamera()
	{
		GameObject seating = Scene.Make("seatingcamera", bus.transform);
		seating.AddComponent<Camera>();
		seating.AddComponent<AudioListener>();
		busScript.seatingCamera = seating.AddComponent<SeatingCamera>();
	}

	/// <summary>Lets every object of the scene wake, as loading the scene does.</summary>
	public DrivingScene Start()
	{
		foreach (GameObject go in new[] { game, bus, ai, panel })
		{
			go.SetActive(true);
		}
		return this;
	}

	public Vector3 Screen(Camera camera, Vector3 world)
	{
		return camera.WorldToScreenPoint(world);
	}

	/// <summary>Puts a finger down, or moves it, at a screen point from the next frame on.</summary>
	public void Touch(int fingerId, Vector3 screen)
	{
		next[fingerId] = held.ContainsKey(fingerId) ? TouchPhase.Moved : TouchPhase.Began;
		held[fingerId] = screen;
	}

	/// <summary>Lifts a finger on the next frame.</summary>
	public void Lift(int fingerId)
	{
		next[fingerId] = TouchPhase.Ended;
	}

	/// <summary>Runs frames; every finger down is reported each frame, still when it has not moved.</summary>
	public void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			foreach (KeyValuePair<int, Vector3> finger in held)
			{
				TouchPhase phase;
				EngineHost.AddTouch(finger.Key, finger.Value, next.TryGetValue(finger.Key, out phase) ? phase : TouchPhase.Stationary);
			}
			foreach (KeyValuePair<int, TouchPhase> change in next)
			{
				if (change.Value == TouchPhase.Ended)
				{
					held.Remove(change.Key);
				}
			}
			next.Clear();
			Scene.Run(1);
		}
	}

	public void Run(float seconds)
	{
		Run((int)System.Math.Ceiling(seconds / Scene.Frame));
	}

	/// <summary>Runs frames, the fingers held, until the condition holds, at most the given seconds.</summary>
	public bool RunUntil(System.Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds && !condition(); t += Scene.Frame)
		{
			Run(1);
		}
		return condition();
	}

	/// <summary>A finger put down on a screen point and lifted a frame later.</summary>
	public void Tap(Vector3 screen, int fingerId = 0)
	{
		Touch(fingerId, screen);
		Run(1);
		Lift(fingerId);
		Run(1);
	}
}
