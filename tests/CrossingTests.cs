/*
 * Tests for the zebra, train, drawbridge and car crossings and for the AI car, run against the
 * game's own scripts. Each test calls Build to make the driving scene and the crossing patch, adds
 * a crossing or zone to that patch, then calls Start so the scene's first frames place the patch.
 * The bus is then moved into a stop zone or driven there with the lever, and the tests check
 * animal states, gates, lights, sounds and whether control has gone back to the player. The fields
 * s, patch and stopped carry the scene, the patch and the stop event from the helpers to the test
 * body.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The crossings and the AI car, run through the game's own scripts.</summary>
public class CrossingTests
{
	/// <summary>
	/// The scene handle from the latest Build. Every helper after Build reads it, so Build must run
	/// first.
	/// </summary>
	DrivingScene s;

	/// <summary>
	/// Writes a component field by name through DrivingScene.Set. This covers fields such as
	/// lightLeft, which Light reads back as non-public.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		DrivingScene.Set(target, field, value);
	}

	/// <summary>
	/// Makes a TexturePlane child whose renderer gets a new material built from a null shader.
	/// Light later reads the colour alpha of such a plane.
	/// </summary>
	static TexturePlane Plane(string name, Transform parent)
	{
		TexturePlane plane = Scene.Make(name, parent).AddComponent<TexturePlane>();
		plane.renderer.sharedMaterial = new Material((Shader)null);
		return plane;
	}

	/// <summary>
	/// Returns the animals that the zebra's spots hold right now and skips spots that are empty. An
	/// empty list means that no animal is waiting.
	/// </summary>
	static List<DrivingGameAnimal> Waiting(ZebraCrossing zebra)
	{
		List<DrivingGameAnimal> waiting = new List<DrivingGameAnimal>();
		foreach (ZebraAnimalSpot spot in zebra.GetComponentsInChildren<ZebraAnimalSpot>())
		{
			if (spot.GetAnimal() != null)
			{
				waiting.Add(spot.GetAnimal());
			}
		}
		return waiting;
	}

	/// <summary>
	/// The crossing patch from the latest Build, with entries at z 0 (facing back) and z 60 (facing
	/// forward). Crossings point their patch field at it, and the tests deactivate it directly.
	/// </summary>
	Patch patch;

	/// <summary>
	/// The driving scene in the editor (the mouse is the finger), with the seating camera a release
	/// turns off, a body on the AI car, the seating game, an animal pool, a bus stop's patch and a
	/// spare one, and a patch (entries at z 0 and 60) for the crossing the caller builds in it,
	/// forced as the start by its first entry.
	/// </summary>
	Transform Build()
	{
		DrivingScene.New();
		EngineHost.platform = RuntimePlatform.OSXPlayer;
		EngineHost.isEditor = true;
		s = DrivingScene.Build();
		s.SeatingCamera();
		Scene.Make("seatinggame").AddComponent<Minigame1Seating>();
		DrivingScene.AnimalPool();
		// The box gives the AI car a body about 4 long: its centre (0, 2, 2) and size (2, 1.6, 4)
		// span local z 0 to 4 and y 1.2 to 2.8.
		BoxCollider body = s.ai.AddComponent<BoxCollider>();
		body.center = new Vector3(0f, 2f, 2f);
		body.size = new Vector3(2f, 1.6f, 4f);
		DrivingScene.BusStopPatch("Stop");
		DrivingScene.MakePatch("Spare", Vector3.zero, Vector3.back);
		patch = DrivingScene.MakePatch("CrossingPatch", Vector3.zero, Vector3.back, new Vector3(0f, 0f, 60f), Vector3.forward);
		// Forcing the start patch and entry 0 makes DrivingGame begin on the crossing patch with
		// its z 0 entry, not on the other two patches.
		Set(s.game.GetComponent<DrivingGame>(), "editorForceStartPatch", patch);
		Set(s.game.GetComponent<DrivingGame>(), "editorForceEntryPoint", 0);
		return patch.transform;
	}

	/// <summary>Lets the scene start: DrivingGame's first Update places the patch with its first entry at z -4, behind the bus.</summary>
	void Start()
	{
		s.Start();
		s.Run(6);
	}

	/// <summary>
	/// Set by the onBusStopped handlers that StopIn and the car-crossing test attach. It is never
	/// reset, so each test relies on a fresh instance.
	/// </summary>
	bool stopped;

	/// <summary>
	/// True once the bus is back under player control. While a crossing holds the bus this stays
	/// false.
	/// </summary>
	bool Released
	{
		get { return s.busScript.IsPlayerControlled(); }
	}

	/// <summary>Puts the bus into the zone, which drives it in, and runs until it has stopped there.</summary>
	void StopIn(StopSituation zone)
	{
		// The handler is attached before the bus moves, so the stop event cannot fire unseen.
		zone.onBusStopped += z => stopped = true;
		// Places the bus 3 units behind the zone along the zone's forward direction, so the zone
		// itself drives the bus in.
		s.bus.transform.position = zone.transform.position - zone.transform.forward * 3f;
		Assert.True(Scene.RunUntil(() => stopped, 10f));
		// Stopping alone must not hand control back; only the crossing's own sequence releases the
		// bus.
		Assert.False(Released);
	}

	ZebraCrossing ZebraActivated(out StopSituation zone)
	{
		Transform road = Build();
		// The zebra and its zone are built inside the patch before Start, so they exist when the
		// patch activates.
		ZebraCrossing zebra = DrivingScene.Zebra(road, out zone);
		Start();
		return zebra;
	}

	[Fact]
	public void ZebraAnimalsWaitAtItsSpotsWhenItsPatchActivatesAndGoBackWhenItDeactivates()
	{
		StopSituation zone;
		ZebraCrossing zebra = ZebraActivated(out zone);
		List<DrivingGameAnimal> waiting = Waiting(zebra);
		// The zebra seats one or two animals, so the tests only require a count within that range.
		Assert.InRange(waiting.Count, 1, 2);
		foreach (DrivingGameAnimal animal in waiting)
		{
			Assert.Equal(DrivingGameAnimal.State.WaitingForZebra, animal.GetState());
			// Waiting animals stand 6 units to either side of the road, checked to three decimal
			// places.
			Assert.Equal(6f, Mathf.Abs(animal.transform.position.x), 3);
		}
		// Deactivating the patch must empty every spot and return each animal that waited to
		// State.None.
		patch.DeActivate();
		Assert.Empty(Waiting(zebra));
		Assert.All(waiting, a => Assert.Equal(DrivingGameAnimal.State.None, a.GetState()));
	}

	[Fact]
	public void ZebraAnimalsCrossWhenTheBusStopsWhichGoesOnTwoSecondsAfterTheLastWavesAndTheyGoBackWhenItLeaves()
	{
		StopSituation zone;
		ZebraCrossing zebra = ZebraActivated(out zone);
		List<DrivingGameAnimal> waiting = Waiting(zebra);
		Assert.NotEmpty(waiting);
		StopIn(zone);
		// Once the bus has stopped, every animal that waited is walking on the zebra.
		Assert.All(waiting, a => Assert.Equal(DrivingGameAnimal.State.WalkingOnZebra, a.GetState()));
		Assert.True(Scene.RunUntil(() => waiting.TrueForAll(a => a.GetState() == DrivingGameAnimal.State.WavingToBus), 8f));
		// After crossing, each animal ends 6 units to one side in the zebra's local frame.
		Assert.All(waiting, a => Assert.Equal(6f, Mathf.Abs(zebra.transform.InverseTransformPoint(a.transform.position).x), 2));
		// The bus is still held 1.8 s after the last animal waves and is free by 2.1 s. This
		// brackets the two seconds in the test name.
		Scene.Run(1.8f);
		Assert.False(Released);
		Scene.Run(0.3f);
		Assert.True(Released);

		// The patch's far entry sits at world z 56 (60 minus the 4 it was shifted back). Moving
		// the bus to z 55 takes it near that exit, and the animals leave.
		s.bus.transform.position = new Vector3(0f, 0f, 55f);
		s.Run(2);
		Assert.Empty(Waiting(zebra));
		Assert.All(waiting, a => Assert.Equal(DrivingGameAnimal.State.None, a.GetState()));
	}

	[Fact]
	public void ZebraCanPutALoneAnimalAtItsLastSpot()
	{
		// Builds a fresh scene up to 60 times, because the animals seated differ between builds.
		// The test passes as soon as a single animal stands on the spot at positive local z, and
		// fails if that never happens.
		for (int round = 0; round < 60; round++)
		{
			StopSituation zone;
			ZebraCrossing zebra = ZebraActivated(out zone);
			List<DrivingGameAnimal> waiting = Waiting(zebra);
			if (waiting.Count == 1 && zebra.transform.InverseTransformPoint(waiting[0].transform.position).z > 0f)
			{
				return;
			}
		}
		Assert.Fail("the last spot never had a lone animal");
	}

	/// <summary>An animation clip that sends one event at 1 s and another at its end, 2 s.</summary>
	static Animation Clip(GameObject go, string first, string second)
	{
		// With playAutomatically off, the clip runs only when a script plays it. Its two events
		// call the named methods on the object's components at 1 s and at 2 s.
		Animation animation = go.AddComponent<Animation>();
		animation.playAutomatically = false;
		animation.clip = EngineHost.AnimationClip(first, 2f,
			new AnimationEvent { time = 1f, functionName = first },
			new AnimationEvent { time = 2f, functionName = second });
		return animation;
	}

	static TrainGate Gate(Transform crossing)
	{
		// The gate object is switched on only after its clip and both lights are set, so the
		// gate's start-up code sees them.
		GameObject go = Scene.Build("gate", crossing);
		Clip(go, "OnLowered", "OnRaised");
		TrainGate gate = go.AddComponent<TrainGate>();
		Set(gate, "lightLeft", Plane("left", go.transform));
		Set(gate, "lightRight", Plane("right", go.transform));
		go.SetActive(true);
		return gate;
	}

	static float Light(TrainGate gate)
	{
		// Reads only the left light's alpha through reflection. Zero means the gate is dark.
		return ((TexturePlane)typeof(TrainGate).GetField("lightLeft", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gate)).color.a;
	}

	/// <summary>The rail crossing in the patch at z 40: bell, horn, the train with its sound, two gates, and its zone.</summary>
	TrainCrossing Train(Transform road, StopSituation zone)
	{
		GameObject go = DrivingScene.Crossing("TrainCrossing", road, 40f);
		// The bell loops, so it keeps sounding until the crossing stops it.
		DrivingScene.Sound("DingSoundContainer", go.transform).loop = true;
		DrivingScene.Sound("HornSoundContainer", go.transform);
		GameObject train = Scene.Make("animatedtrain", go.transform);
		train.AddComponent<Animation>().clip = EngineHost.AnimationClip("train", 5f);
		DrivingScene.Sound("TrainSoundContainer", train.transform);
		TrainCrossing crossing = go.AddComponent<TrainCrossing>();
		Set(crossing, "train", train);
		Set(crossing, "gateA", Gate(go.transform));
		Set(crossing, "gateB", Gate(go.transform));
		crossing.patch = patch;
		// The zone is typed as a train crossing and is the crossing's only stop situation, so
		// stopping there starts the crossing.
		zone.SetSituationType(StopSituation.SituationType.TrainCrossing);
		crossing.stopSituations = new List<StopSituation> { zone };
		go.SetActive(true);
		return crossing;
	}

	[Fact]
	public void TrainCrossingRingsAndBlinksLowersItsGatesForTheTrainAndReleasesTheBusOnceTheyRise()
	{
		Transform road = Build();
		StopSituation zone = DrivingScene.Zone(road, new Vector3(0f, 0f, 20f), Vector3.forward);
		TrainCrossing crossing = Train(road, zone);
		GameObject train = crossing.transform.Find("animatedtrain").gameObject;
		AudioSource ding = crossing.transform.Find("DingSoundContainer").audio;
		TrainGate[] gates = crossing.GetComponentsInChildren<TrainGate>();
		Start();
		// The train stays hidden until the bus stops.
		Assert.False(train.activeSelf);

		StopIn(zone);
		Assert.True(ding.isPlaying);
		Assert.Contains(gates, g => Light(g) > 0f);
		// The train must appear within 1.1 s of the stop, with its clip and both gates' clips
		// playing.
		Assert.True(Scene.RunUntil(() => train.activeSelf, 1.1f));
		Assert.True(train.animation.isPlaying);
		Assert.All(gates, g => Assert.True(g.animation.isPlaying));
		// The bus is still held 7 s after the train appears and is released within the next
		// second. After that the gates are still, the lights are dark and the bell is quiet.
		Scene.Run(7f);
		Assert.False(Released);
		Assert.True(Scene.RunUntil(() => Released, 1f));
		Assert.All(gates, g => Assert.False(g.animation.isPlaying));
		Assert.All(gates, g => Assert.Equal(0f, Light(g)));
		Assert.False(ding.isPlaying);
	}

	[Fact]
	public void DrawbridgeRisesForTheBoatAndLowersAfterwardsThenTheBusGoesOn()
	{
		Transform road = Build();
		GameObject go = DrivingScene.Crossing("BoatCrossing", road, 40f);
		foreach (string sound in new[] { "boatPassingSound", "boatHornSound", "bridgeOpenSound", "bridgeCloseSound" })
		{
			DrivingScene.Sound(sound, go.transform);
		}
		BoatCrossing crossing = go.AddComponent<BoatCrossing>();
		Animation boat = Scene.Make("boat", go.transform).AddComponent<Animation>();
		// The boat and its wake start stopped, so seeing them play proves the crossing started
		// them.
		boat.playAutomatically = false;
		boat.clip = EngineHost.AnimationClip("boat", 6f);
		Set(crossing, "boatAnimation", boat);
		ParticleSystem wake = Scene.Make("wake", boat.transform).AddComponent<ParticleSystem>();
		wake.playOnAwake = false;
		crossing.boatParticleSystems = new List<ParticleSystem> { wake };
		Animation[] bridges = new Animation[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject bridge = Scene.Make("bridge" + i, go.transform);
			// Both bridges first get the 2 s clip, with BridgeUp at 1 s and BridgeDown at 2 s.
			bridges[i] = Clip(bridge, "BridgeUp", "BridgeDown");
			Set(crossing, i == 0 ? "bridgeA" : "bridgeB", bridge.AddComponent<DrawBridge>());
		}
		// The second bridge gets a longer 3 s clip, with BridgeUp at 1.5 s and BridgeDown at 3 s,
		// so the two bridges finish at different times.
		bridges[1].clip = EngineHost.AnimationClip("BridgeUp", 3f,
			new AnimationEvent { time = 1.5f, functionName = "BridgeUp" },
			new AnimationEvent { time = 3f, functionName = "BridgeDown" });
		crossing.patch = patch;
		StopSituation zone = DrivingScene.Zone(road, new Vector3(0f, 0f, 20f), Vector3.forward);
		zone.SetSituationType(StopSituation.SituationType.BoatCrossing);
		crossing.stopSituations = new List<StopSituation> { zone };
		go.SetActive(true);
		Start();

		StopIn(zone);
		// The boat starts between 1.2 and 1.6 s after the stop. That window holds the longer
		// bridge's BridgeUp event at 1.5 s.
		Scene.Run(1.2f);
		Assert.False(boat.isPlaying);
		Assert.True(Scene.RunUntil(() => boat.isPlaying, 0.4f));
		Assert.True(wake.isPlaying);
		// 6.5 + 1.4 = 7.9 s more with the bus still held, then release within 0.3 s, with both
		// bridges and the wake stopped.
		Scene.Run(6.5f + 1.4f);
		Assert.False(Released);
		Assert.True(Scene.RunUntil(() => Released, 0.3f));
		Assert.All(bridges, b => Assert.False(b.isPlaying));
		Assert.False(wake.isPlaying);
	}

	static TrafficLight TrafficLight(Transform parent)
	{
		// The light object is switched on only after its three bulbs are set.
		GameObject go = Scene.Build("trafficlight", parent);
		TrafficLight light = go.AddComponent<TrafficLight>();
		// Each bulb child is named after its colour, gets that colour, and fills the light field
		// of the lower-case name (red, orange, green). Lit finds a bulb by that child name.
		foreach (TrafficLight.LightColor color in new[] { global::TrafficLight.LightColor.Red, global::TrafficLight.LightColor.Orange, global::TrafficLight.LightColor.Green })
		{
			TrafficLightBulb bulb = Plane(color.ToString(), go.transform).gameObject.AddComponent<TrafficLightBulb>();
			Set(bulb, "color", color);
			Set(light, color.ToString().ToLower(), bulb);
		}
		go.SetActive(true);
		return light;
	}

	static bool Lit(TrafficLight light, TrafficLight.LightColor color)
	{
		return light.transform.Find(color.ToString()).GetComponent<TrafficLightBulb>().IsOn();
	}

	/// <summary>Holds the mouse, or lets it go, at a point beside the lever from the next frame on.</summary>
	void Lever(float x, float y, bool pressed = true)
	{
		// Converts the point beside the lever to a screen point through the GUI camera.
		EngineHost.SetMouse(s.Screen(s.gui, s.lever.transform.position + new Vector3(x, y, 0f)), pressed);
	}

	[Fact]
	public void CarCrossingHoldsTheBusWhileTheAICarCrossesOnItsGreenThenGivesTheBusGreen()
	{
		Transform road = Build();
		GameObject go = DrivingScene.Crossing("CarCrossing", road, 50f);
		CarCrossing crossing = go.AddComponent<CarCrossing>();
		AudioSource ding = DrivingScene.Sound("ding", go.transform);
		Set(crossing, "dingSound", ding);
		Set(crossing, "patch", patch);
		List<StopSituation> zones = new List<StopSituation>();
		List<TrafficLight> lights = new List<TrafficLight>();
		// Builds three zones 16 units back from the crossing centre, one for each approach, each
		// with its own light. Index 0 faces forward and is the bus's approach.
		foreach (Vector3 forward in new[] { Vector3.forward, Vector3.left, Vector3.right })
		{
			zones.Add(DrivingScene.Zone(go.transform, -16f * forward, forward, false));
			zones[zones.Count - 1].SetSituationType(StopSituation.SituationType.CarCrossing);
			lights.Add(TrafficLight(zones[zones.Count - 1].transform));
		}
		Set(crossing, "stopSituations", zones);
		Set(crossing, "trafficLights", lights);
		go.SetActive(true);
		Start();
		AIVehicle ai = s.ai.GetComponent<AIVehicle>();
		// Only a stop in the bus's zone sets the flag.
		zones[0].onBusStopped += z => stopped = true;

		// Grabbing left of the lever and dragging up pushes it forward, so the bus drives toward
		// the crossing.
		Lever(-1.5f, 0.2f);
		s.Run(1);
		Lever(0f, 1.5f);
		// The bell sounds within 5 s as the bus comes near. No light is green then, and within 0.6
		// s all three turn orange.
		Assert.True(Scene.RunUntil(() => ding.isPlaying, 5f));
		Assert.True(lights.TrueForAll(l => !Lit(l, global::TrafficLight.LightColor.Green)));
		Assert.True(Scene.RunUntil(() => lights.TrueForAll(l => Lit(l, global::TrafficLight.LightColor.Orange)), 0.6f));

		// Pulls the lever back and lets go, so the bus slows into its zone.
		Lever(-1.5f, -0.5f);
		s.Run(1);
		Lever(-1.5f, -0.5f, false);
		s.Run(1);
		// All lights are red and the AI car waits 10 units to the side of the crossing centre.
		Assert.True(lights.TrueForAll(l => Lit(l, global::TrafficLight.LightColor.Red)));
		Assert.Equal(AIVehicle.State.WaitingAtCrossing, ai.GetState());
		Assert.Equal(10f, Mathf.Abs(go.transform.InverseTransformPoint(ai.transform.position).x), 1);
		// Vector3.left times -16 puts zone 1 at x +16, so a car at positive x belongs to light 1
		// and a car at negative x belongs to light 2.
		TrafficLight carLight = lights[go.transform.InverseTransformPoint(ai.transform.position).x > 0f ? 1 : 2];

		// While the car crosses on its own green, the bus is stopped but still held.
		Assert.True(Scene.RunUntil(() => stopped, 10f));
		Assert.Equal(AIVehicle.State.Crossing, ai.GetState());
		Assert.True(Lit(carLight, global::TrafficLight.LightColor.Green));
		Assert.False(Released);
		// Once the car is back to Normal its light turns red and the bus is released within 1.1 s.
		// The bus's own green comes only after the release, within another 1.1 s.
		Assert.True(Scene.RunUntil(() => ai.GetState() == AIVehicle.State.Normal, 6f));
		Assert.True(Lit(carLight, global::TrafficLight.LightColor.Red));
		Assert.True(Scene.RunUntil(() => Released, 1.1f));
		Assert.False(Lit(lights[0], global::TrafficLight.LightColor.Green));
		Assert.True(Scene.RunUntil(() => Lit(lights[0], global::TrafficLight.LightColor.Green), 1.1f));
	}

	[Fact]
	public void TrainCrossingStopsRingingAndBlinkingWhenTheBusLeavesWithoutStopping()
	{
		Transform road = Build();
		StopSituation zone = DrivingScene.Zone(road, new Vector3(0f, 0f, 20f), Vector3.forward, false);
		TrainCrossing crossing = Train(road, zone);
		Start();
		// Puts the bus straight into the zone, which starts the bell and the blinking without a
		// stop.
		s.bus.transform.position = zone.transform.position;
		s.Run(0.3f);
		Assert.True(crossing.transform.Find("DingSoundContainer").audio.isPlaying);
		Assert.Contains(crossing.GetComponentsInChildren<TrainGate>(), g => Light(g) > 0f);
		// Moving the bus past the zone to z 40 must silence the bell and darken every gate, with
		// player control kept.
		s.bus.transform.position = new Vector3(0f, 0f, 40f);
		s.Run(2);
		Assert.False(crossing.transform.Find("DingSoundContainer").audio.isPlaying);
		Assert.All(crossing.GetComponentsInChildren<TrainGate>(), g => Assert.Equal(0f, Light(g)));
		// The lights must stay dark a second later, not start blinking again.
		s.Run(1f);
		Assert.All(crossing.GetComponentsInChildren<TrainGate>(), g => Assert.Equal(0f, Light(g)));
		Assert.True(Released);
	}

	/// <summary>
	/// The AI car, once the bus enters a patch, waits at another of its entries; it drives off
	/// ahead of the bus once the bus is near.
	/// </summary>
	AIVehicle AICarAhead(float roadEnd)
	{
		// Adds a stop zone at patch z 90, which is world z 86 once the patch is shifted back by 4.
		DrivingScene.Zone(Build(), new Vector3(0f, 0f, 90f), Vector3.forward);
		BoxCollider ground = GameObject.Find("ground").GetComponent<BoxCollider>();
		// The ground spans z -1000 to roadEnd. For roadEnd 1000 the centre is 0 and the size is
		// 2000; for 100 the centre is -450 and the size is 1100.
		ground.center = new Vector3(0f, -0.5f, (roadEnd - 1000f) * 0.5f);
		ground.size = new Vector3(2000f, 1f, roadEnd + 1000f);
		AIVehicle ai = s.ai.GetComponent<AIVehicle>();
		ai.minSpeed = 10f;
		ai.maxSpeed = 40f;
		s.ai.GetComponent<Car>().accel = 100f;
		Start();
		// Before the bus enters the patch, the AI car is hidden high above the scene.
		Assert.Equal(AIVehicle.State.None, ai.GetState());
		Assert.True(ai.transform.position.y > 4000f);

		// The bus at z -4.5 is just behind the first entry at -4. Two steps later the car waits at
		// the far entry, z 56.
		s.bus.transform.position = new Vector3(0f, 0f, -4.5f);
		s.Run(2);
		Assert.Equal(AIVehicle.State.WaitingForBus, ai.GetState());
		Assert.InRange(Vector3.Distance(new Vector3(0f, 0f, 56f), ai.transform.position), 0f, 0.01f);
		s.Run(1f);
		Assert.Equal(AIVehicle.State.WaitingForBus, ai.GetState());

		// With the bus at z 31, 25 units from the car, the car drives off.
		s.bus.transform.position = new Vector3(0f, 0f, 31f);
		s.Run(2);
		Assert.Equal(AIVehicle.State.Normal, ai.GetState());
		return ai;
	}

	static float ZWhenHidden(AIVehicle ai)
	{
		float z = 0f;
		// Keeps the car's last z while it is still active, and returns it once the car's state
		// becomes None.
		Assert.True(Scene.RunUntil(() => { if (ai.GetState() != AIVehicle.State.None) z = ai.transform.position.z; return ai.GetState() == AIVehicle.State.None; }, 20f));
		Assert.True(ai.transform.position.y > 4000f);
		return z;
	}

	[Fact]
	public void AICarWaitsAtAnotherEntryDrivesAheadAndHidesFarFromTheBus()
	{
		AIVehicle ai = AICarAhead(1000f);
		Scene.Run(1f);
		// A second later the car is past z 61 and on the ground, and it hides somewhere between z
		// 326 and 336.
		Assert.True(ai.transform.position.z > 61f);
		Assert.Equal(0f, ai.transform.position.y, 2);
		Assert.InRange(ZWhenHidden(ai), 326f, 336f);
	}

	[Fact]
	public void AICarHidesWhenTheBusDrivesIntoAStopThatIsNoCarCrossingAndCrossesOnlyWhenPlacedAtOne()
	{
		AIVehicle ai = AICarAhead(1000f);
		// Z 83 is inside the stop zone at world z 86, which is not a car crossing, so the car is
		// hidden.
		s.bus.transform.position = new Vector3(0f, 0f, 83f);
		s.Run(2);
		Assert.Equal(AIVehicle.State.None, ai.GetState());
		Assert.True(ai.transform.position.y > 4000f);
		// Starting a crossing without a prior WaitForCrossing leaves the car in None and logs an
		// error.
		ai.StartCrossing();
		Assert.Equal(AIVehicle.State.None, ai.GetState());
		Assert.Contains("Error: Need to placed using WaitForCrossing() first", EngineHost.log);
	}

	[Fact]
	public void ADestroyedAICarIsNoLongerSentAwayWhenTheBusDrivesIntoAStop()
	{
		AIVehicle ai = AICarAhead(1000f);
		// After the car's object is destroyed, a stop still holds the bus, and the old component's
		// state stays Normal.
		GameObject.Destroy(s.ai);
		s.Run(1);
		s.bus.transform.position = new Vector3(0f, 0f, 83f);
		s.Run(2);
		Assert.False(Released);
		Assert.Equal(AIVehicle.State.Normal, ai.GetState());
	}

	[Fact]
	public void AICarHidesAfterTwoSecondsOffTheRoad()
	{
		AIVehicle ai = AICarAhead(100f);
		// With the ground ending at z 100, the car hides between z 150 and 260, well before the
		// far-road case.
		Assert.InRange(ZWhenHidden(ai), 150f, 260f);
	}
}
