using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Stands in for the engine's flare layer, which the inside camera looks up by name.</summary>
public class FlareLayer : MonoBehaviour
{
}

/// <summary>Stop situations and their signs, bus stops and the seating game.</summary>
public class BusStopTests
{
	Bus bus;
	NewGearShifter gear;
	Camera rearCamera;
	Patch patch;
	BusStop busStop;
	StopSituation zone;
	StopSituation normalZone;
	StopSituation serviceZone;
	NewBusStopSign sign;
	Material signMaterial;
	List<Seat> seats = new List<Seat>();

	static readonly int Inside = LayerMask.NameToLayer("insideitems");

	static void Set(object target, string field, object value)
	{
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
		throw new System.ArgumentException(field);
	}

	static GameObject At(string name, Transform parent, Vector3 local)
	{
		GameObject go = Scene.Make(name, parent);
		go.transform.localPosition = local;
		return go;
	}

	static Transform Marker(string name, Transform parent, Vector3 local)
	{
		GameObject go = At(name, parent, local);
		go.AddComponent<MeshRenderer>();
		return go.transform;
	}

	static AudioSource Sound(string name, Transform parent)
	{
		AudioSource source = Scene.Make(name, parent).AddComponent<AudioSource>();
		source.clip = EngineHost.AudioClip(name, 0.5f);
		return source;
	}

	static Camera Cam(string name, Transform parent, Vector3 local)
	{
		GameObject go = At(name, parent, local);
		go.AddComponent<AudioListener>();
		return go.AddComponent<Camera>();
	}

	/// <summary>A car's ground points (the rear one at its origin) and short whiskers.</summary>
	static Car Vehicle(GameObject go)
	{
		go.AddComponent<Rigidbody>().useGravity = false;
		Car car = go.AddComponent<Car>();
		car.rearBottomPoint = At("rearPoint", go.transform, Vector3.zero).transform;
		car.frontBottomPoint = At("frontPoint", go.transform, new Vector3(0f, 0f, 2f)).transform;
		car.leftBottomPoint = At("leftPoint", go.transform, new Vector3(-0.5f, 0f, 1f)).transform;
		car.rightBottomPoint = At("rightPoint", go.transform, new Vector3(0.5f, 0f, 1f)).transform;
		CarWhiskers whiskers = go.AddComponent<CarWhiskers>();
		whiskers.whiskerCenterPoint = Marker("whiskerCenter", go.transform, new Vector3(0f, 1f, 2f));
		whiskers.frontWhiskerPoint = Marker("whiskerFront", go.transform, new Vector3(0f, 1f, 2.01f));
		whiskers.leftWhiskerPoint = Marker("whiskerLeft", go.transform, new Vector3(-0.01f, 1f, 2f));
		whiskers.rightWhiskerPoint = Marker("whiskerRight", go.transform, new Vector3(0.01f, 1f, 2f));
		return car;
	}

	/// <summary>
	/// The bus with its cameras, lever, wheel, mirror and seats, and the GUI camera, camera button
	/// and AI car the stop scripts look up, as the driving scene holds them.
	/// </summary>
	void BuildBus(List<GameObject> roots)
	{
		GameObject gui = Scene.Build("GUICamera");
		gui.AddComponent<Camera>().orthographic = true;
		gui.AddComponent<GUICamera>();

		GameObject gearObject = Scene.Build("gear");
		gearObject.AddComponent<BoxCollider>();
		gear = gearObject.AddComponent<NewGearShifter>();
		gear.stickTransform = Scene.Make("stick", gearObject.transform).transform;
		gear.knobCollider = Scene.Make("knob", gearObject.transform).AddComponent<BoxCollider>();
		gear.material = new Material((Shader)null);
		gear.maxAngle = 60f;

		GameObject busObject = Scene.Build("bus");
		Car car = Vehicle(busObject);
		car.maxSpeed = 10f;
		car.accel = 10f;
		car.breakTimeFromMaxSpeedTo0 = 1f;
		BoxCollider body = busObject.AddComponent<BoxCollider>();
		body.center = new Vector3(0f, 1f, 1f);
		body.size = new Vector3(1f, 1f, 2f);
		bus = busObject.AddComponent<Bus>();
		Set(bus, "windowsMaterial", new Material((Shader)null));
		Set(bus, "boostRenderers", new List<Renderer>());

		GameObject rear = At("rearCamera", busObject.transform, new Vector3(0f, 3f, -6f));
		rearCamera = Cam("camera", rear.transform, Vector3.zero);
		bus.rearCamera = rear.AddComponent<BusRearCamera>();
		Set(bus.rearCamera, "car", car);

		Camera inside = Cam("insideCamera", busObject.transform, new Vector3(0f, 1.5f, 1.5f));
		inside.enabled = false;
		inside.gameObject.AddComponent<FlareLayer>();
		inside.gameObject.AddComponent<Animation>();
		bus.insideCamera = inside.gameObject.AddComponent<BusInsideCamera>();
		Set(bus.insideCamera, "ownCamera", inside);
		Set(bus.insideCamera, "switchSound", Sound("switchSound", inside.transform));
		Set(bus.insideCamera, "gear", gear);
		Scene.Make("mirror", busObject.transform).AddComponent<BusMirror>();
		bus.steeringWheel = Scene.Make("wheel", busObject.transform).AddComponent<SteeringWheel>();
		Set(bus.steeringWheel, "insideCamera", bus.insideCamera);
		Set(bus.steeringWheel, "car", car);

		// Inside the bus: the seats below a camera looking down, the waiting spot and the door.
		Camera seating = Cam("seatingCamera", busObject.transform, new Vector3(0f, 6f, 1f));
		seating.orthographic = true;
		seating.orthographicSize = 3f;
		seating.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
		bus.seatingCamera = seating.gameObject.AddComponent<SeatingCamera>();
		seats.Clear();
		for (int i = 0; i < 2; i++)
		{
			GameObject seat = At("seat" + i, busObject.transform, new Vector3(i == 0 ? -1f : 1f, 0.5f, 0f));
			seat.layer = Inside;
			seat.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.2f, 0.8f);
			Seat s = seat.AddComponent<Seat>();
			Set(s, "id", i);
			Set(s, "seatingPoint", Scene.Make("point", seat.transform).transform);
			s.clickArea = seat.AddComponent<UnityInputDetectorBehaviour>();
			seats.Add(s);
		}
		BoxCollider dragArea = At("dragArea", busObject.transform, new Vector3(0f, 0.4f, 1f)).AddComponent<BoxCollider>();
		dragArea.size = new Vector3(4f, 0.1f, 4f);
		dragArea.gameObject.layer = Inside;
		Set(bus, "seatingGameDragArea", dragArea);
		Set(bus, "seatingGameWaitPoints", new[] { At("waitSpot", busObject.transform, new Vector3(0f, 0.5f, 2f)).AddComponent<SeatingGameWaitingSpot>() });
		Set(bus, "seatingWalkInSpot", At("walkIn", busObject.transform, new Vector3(1.5f, 0.5f, 2f)).transform);
		Set(bus, "seatingWalkOutSpot", At("walkOut", busObject.transform, new Vector3(3f, 0.5f, 2f)).transform);

		GameObject button = Scene.Build("cameraButton");
		button.AddComponent<BoxCollider>();
		CameraSwitchButton switchButton = button.AddComponent<CameraSwitchButton>();
		Set(switchButton, "buttonRenderer", button.AddComponent<MeshRenderer>());
		Set(switchButton, "rearCamera", bus.rearCamera);
		Set(switchButton, "insideCamera", bus.insideCamera);

		GameObject ai = Scene.Build("aicar");
		Vehicle(ai);
		Set(ai.AddComponent<AIVehicle>(), "graphics", new Renderer[0]);

		GameObject ground = Scene.Build("ground");
		BoxCollider road = ground.AddComponent<BoxCollider>();
		road.center = new Vector3(0f, -0.5f, 0f);
		road.size = new Vector3(400f, 1f, 400f);
		roots.AddRange(new[] { gui, gearObject, busObject, button, ai, ground });
	}

	/// <summary>A patch parked by its own Start, with one entry facing back along -z at local z -4.</summary>
	static Patch Road(string name, List<GameObject> roots)
	{
		GameObject go = Scene.Build(name);
		Patch p = go.AddComponent<Patch>();
		GameObject entry = At("entry", go.transform, new Vector3(0f, 0f, -4f));
		entry.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		entry.AddComponent<BoxCollider>().isTrigger = true;
		Marker("arrow", entry.transform, Vector3.zero);
		Set(entry.AddComponent<EntryMarker>(), "speedBump", Scene.Make("bump", entry.transform).AddComponent<SpeedBump>());
		roots.Add(go);
		return p;
	}

	/// <summary>A stop zone 8 long: drive-in point 3 before its centre, stop point 3 after it, one stop camera.</summary>
	static StopSituation Zone(GameObject go, StopSituation.SituationType type)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(4f, 4f, 8f);
		StopSituation situation = go.AddComponent<StopSituation>();
		situation.SetSituationType(type);
		Set(situation, "driveInPoint", Marker("driveIn", go.transform, new Vector3(0f, 0f, -3f)));
		Set(situation, "stopPoint", Marker("stopPoint", go.transform, new Vector3(0f, 0f, 3f)));
		situation.cameras = new[] { Cam("stopCamera", go.transform, new Vector3(5f, 3f, 0f)).gameObject.AddComponent<BusStopCamera>() };
		return situation;
	}

	/// <summary>
	/// A driving scene: the bus, patch A with a bus stop (its zone at z 10, two animal spots),
	/// patch B, the seating game and an animal pool of one prefab.
	/// </summary>
	void BuildStop(int animals = 1)
	{
		Scene.New();
		SaveGame.Clear();
		List<GameObject> roots = new List<GameObject>();
		BuildBus(roots);
		patch = Road("patchA", roots);
		GameObject stop = At("busstop", patch.transform, new Vector3(0f, 0f, 10f));
		zone = Zone(stop, StopSituation.SituationType.BusStop);
		busStop = stop.AddComponent<BusStop>();
		busStop.patch = patch;
		Set(busStop, "situations", new[] { zone });
		for (int i = 0; i < 2; i++)
		{
			Set(At("spot" + i, stop.transform, new Vector3(3f, 0f, i)).AddComponent<BusStopAnimalSpot>(), "busStop", busStop);
		}
		normalZone = Zone(At("normal", patch.transform, new Vector3(0f, 0f, 30f)), StopSituation.SituationType.Normal);
		serviceZone = Zone(At("service", patch.transform, new Vector3(0f, 0f, 50f)), StopSituation.SituationType.ServiceBuilding);
		Road("patchB", roots);
		sign = Sign(roots);

		GameObject seating = Scene.Build("seating");
		seating.AddComponent<Minigame1Seating>();
		GameObject pool = Scene.Build("pool");
		DrivingGameAnimalPool animalPool = pool.AddComponent<DrivingGameAnimalPool>();
		Set(animalPool, "prefabs", new[] { Animal(Scene.Build("prefabs").transform) });
		Set(animalPool, "preAllocate", animals);
		roots.Add(seating);
		roots.Add(pool);
		foreach (GameObject go in roots)
		{
			go.SetActive(true);
		}
		Scene.Run(10);
	}

	/// <summary>The sign that drops at every stop, with its sounds, light and one picture a situation type.</summary>
	NewBusStopSign Sign(List<GameObject> roots)
	{
		GameObject go = Scene.Build("sign");
		go.AddComponent<BoxCollider>();
		go.AddComponent<UnityInputDetectorBehaviour>();
		NewBusStopSign s = go.AddComponent<NewBusStopSign>();
		s.animation = go.AddComponent<Animation>();
		s.inClip = EngineHost.AnimationClip("signIn", 1f);
		s.outClip = EngineHost.AnimationClip("signOut", 1f);
		Sound("signFallSound", go.transform);
		Sound("signFlipSound", go.transform);
		Set(s, "light", Marker("light", go.transform, Vector3.zero).GetComponent<MeshRenderer>());
		signMaterial = new Material((Shader)null);
		Set(s, "material", signMaterial);
		SituationSignUV[] uvs = new SituationSignUV[3];
		for (int i = 0; i < 3; i++)
		{
			uvs[i] = new SituationSignUV();
			uvs[i].type = (StopSituation.SituationType)i;
			uvs[i].x = 0.25f * i;
			uvs[i].y = 0.5f;
		}
		Set(s, "uvs", uvs);
		roots.Add(go);
		return s;
	}

	/// <summary>The bus put facing +z with its rear at the given point; the zones see it in the next fixed step.</summary>
	void MoveBus(Vector3 position)
	{
		bus.GetTransform().position = position;
		bus.GetTransform().forward = Vector3.forward;
		Scene.Run(2);
	}

	/// <summary>A tap on a sign shown just ahead of the driving camera.</summary>
	void TapSign(Component s)
	{
		s.transform.position = rearCamera.transform.position + rearCamera.transform.forward * 3f;
		Scene.Tap(rearCamera, s.transform.position);
	}

	/// <summary>An animal prefab (active under a holder that never wakes), as the pool clones it.</summary>
	static GameObject Animal(Transform holder)
	{
		GameObject go = At("animal", holder, Vector3.zero);
		go.layer = Inside;
		go.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
		go.AddComponent<DrivingGameAnimal>();
		GameObject model = Scene.Make("model", go.transform);
		model.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		Animation animation = model.AddComponent<Animation>();
		DrivingGameAnimalGraphic graphic = go.AddComponent<DrivingGameAnimalGraphic>();
		Set(graphic, "animation", animation);
		foreach (string clip in new[] { "sitClip", "standClip", "walkClip", "sittingClip", "holdClip", "cheerSit", "cheerStand" })
		{
			Set(graphic, clip, EngineHost.AnimationClip(clip, 1f));
		}
		DrivingGameAnimalAudioSet set = Scene.Make("sounds", go.transform).AddComponent<DrivingGameAnimalAudioSet>();
		set.happy = Sound("happy", set.transform);
		set.walk = Sound("walk", set.transform);
		set.curious = Sound("curious", set.transform);
		set.sad = Sound("sad", set.transform);
		set.cheer = Sound("cheer", set.transform);
		set.bye = Sound("bye", set.transform);
		Set(go.AddComponent<DrivingGameAnimalAudio>(), "audioSet", set);
		go.AddComponent<UnityInputDetectorBehaviour>();
		go.AddComponent<SeatingGameDrag>();
		Sound("footstep_sound", go.transform);
		Sound("sit_sound", go.transform);
		Sound("pickup_sound", go.transform);
		return go;
	}

	[Fact]
	public void TappingTheDroppedSignDrivesTheBusInToRestUnderTheStopCameraAndReleaseHandsBackControl()
	{
		BuildStop();
		Patch.PlaceFirst(new Vector3(0f, 0f, -4f), Vector3.forward);
		bool stopped = false;
		normalZone.onBusStopped += s => stopped = true;
		MoveBus(normalZone.GetDriveInPosition());
		Assert.True(sign.collider.enabled);
		Assert.True(sign.animation.IsPlaying("signIn"));
		Assert.Equal(new Vector2(0f, -0.5f), signMaterial.mainTextureOffset);

		TapSign(sign);
		Assert.False(bus.IsPlayerControlled());
		Assert.True(normalZone.cameras[0].GetCamera().enabled);
		Assert.False(rearCamera.enabled);
		Assert.True(Scene.RunUntil(() => stopped, 10f));
		Assert.Equal(0f, bus.GetSpeed());
		Assert.True(Vector3.Distance(normalZone.GetStopPosition(), bus.GetTransform().position) < 0.5f, bus.GetTransform().position.ToString());

		normalZone.Release();
		Scene.Run(2);
		Assert.True(bus.IsPlayerControlled());
		Assert.True(rearCamera.enabled);
		Assert.False(normalZone.cameras[0].GetCamera().enabled);
	}

	/// <summary>The first patch placed as the driving game places it; returns the animal waiting at the stop.</summary>
	DrivingGameAnimal PlaceStop()
	{
		Assert.Equal(busStop, Patch.PlaceFirst(new Vector3(0f, 0f, -4f), Vector3.forward));
		Scene.Run(1);
		return busStop.GetAnimalSpots().Find(spot => spot.GetAnimal() != null).GetAnimal();
	}

	[Fact]
	public void AtTheStopTheWaitingAnimalBoardsTakesTheTappedSeatAndTheBusDrivesOn()
	{
		BuildStop();
		DrivingGameAnimal animal = PlaceStop();
		Assert.Equal(DrivingGameAnimal.State.WaitingForBus, animal.GetState());
		zone.dontWaitForStop = true;
		MoveBus(zone.GetDriveInPosition());
		Assert.False(bus.IsPlayerControlled());
		Assert.False(sign.collider.enabled);

		Assert.True(Scene.RunUntil(() => animal.GetState() == DrivingGameAnimal.State.WaitingForSeat, 15f));
		Assert.True(Minigame1Seating.GetInstance().IsPlaying());
		Assert.True(bus.seatingCamera.GetCamera().enabled);
		Scene.Tap(bus.seatingCamera.GetCamera(), seats[1].transform.position);
		Assert.True(Scene.RunUntil(() => bus.IsPlayerControlled(), 3f));
		Assert.Equal(DrivingGameAnimal.State.InBus, animal.GetState());
		Assert.Equal(animal, seats[1].GetAnimal());
		Assert.False(Minigame1Seating.GetInstance().IsPlaying());
		Assert.False(bus.seatingCamera.GetCamera().enabled);
		Assert.True(rearCamera.enabled);
	}
}
