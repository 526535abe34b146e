using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The crossings and the AI car, run through the game's own scripts.</summary>
public class CrossingTests
{
	/// <summary>A field as the scene gives it, private serialized ones too.</summary>
	static void Set(object target, string field, object value)
	{
		for (System.Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
		throw new System.ArgumentException(field);
	}

	static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, bool trigger = false)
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

	static Transform Point(string name, Transform parent, Vector3 local)
	{
		Transform t = Scene.Make(name, parent).transform;
		t.localPosition = local;
		t.gameObject.AddComponent<MeshRenderer>();
		return t;
	}

	/// <summary>The bus as the AI car and the zones see it: its transform and collider.</summary>
	static Transform BusAt(Vector3 position)
	{
		GameObject go = Box("Bus", null, position, new Vector3(2f, 2f, 4f));
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<Bus>().enabled = false;
		return go.transform;
	}

	/// <summary>The AI car: the Car with its four bottom points and whiskers, a sound and two graphics.</summary>
	static AIVehicle AICar()
	{
		GameObject go = Scene.Build("AICar");
		go.AddComponent<Rigidbody>().useGravity = false;
		go.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 1f);
		go.layer = LayerMask.NameToLayer("DrivingTouchables");
		Transform t = go.transform;
		CarWhiskers whiskers = go.AddComponent<CarWhiskers>();
		whiskers.whiskerCenterPoint = Point("center", t, new Vector3(0f, 0.5f, 2.5f));
		whiskers.frontWhiskerPoint = Point("front", t, new Vector3(0f, 0.5f, 8f));
		whiskers.leftWhiskerPoint = Point("left", t, new Vector3(-1f, 0.5f, 3.5f));
		whiskers.rightWhiskerPoint = Point("right", t, new Vector3(1f, 0.5f, 3.5f));
		Car car = go.AddComponent<Car>();
		car.rearBottomPoint = Scene.Make("rear", t).transform;
		car.frontBottomPoint = Point("frontBottom", t, new Vector3(0f, 0f, 2f));
		car.leftBottomPoint = Point("leftBottom", t, new Vector3(-0.5f, 0f, 1f));
		car.rightBottomPoint = Point("rightBottom", t, new Vector3(0.5f, 0f, 1f));
		car.accel = 100f;
		car.steerDegreeSecond = 90f;
		AIVehicle ai = go.AddComponent<AIVehicle>();
		ai.minSpeed = 10f;
		ai.maxSpeed = 40f;
		Set(ai, "graphics", new Renderer[] { Point("jeep", t, Vector3.zero).renderer, Point("car", t, Vector3.zero).renderer });
		Scene.Make("sound", t).AddComponent<AudioSource>().clip = EngineHost.AudioClip("engine", 1f);
		go.SetActive(true);
		return ai;
	}

	/// <summary>A patch with an entry at each local point, each facing out along the given direction.</summary>
	static Patch MakePatch(string name, params Vector3[] entries)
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

	/// <summary>Places and activates a started patch by one of its entries, as the road does.</summary>
	static void Activate(Patch patch, Vector3 position, Vector3 forward, int entry)
	{
		typeof(Patch).GetMethod("AttachAndActivate", BindingFlags.NonPublic | BindingFlags.Instance)
			.Invoke(patch, new object[] { position, forward, entry, null });
	}

	/// <summary>The animal pool with one animal prefab (kept under an inactive holder, as an asset).</summary>
	static void AnimalPool()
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
	}

	/// <summary>A stop zone of the given kind at z, its drive-in point 2 before and its stop point 6 after.</summary>
	static StopSituation Zone(Transform parent, float z, StopSituation.SituationType type)
	{
		GameObject go = Box("Zone", parent, new Vector3(0f, 0f, z), new Vector3(6f, 1f, 8f), true);
		StopSituation zone = go.AddComponent<StopSituation>();
		zone.SetSituationType(type);
		Set(zone, "driveInPoint", Point("driveIn", go.transform, new Vector3(0f, 0f, -2f)));
		Set(zone, "stopPoint", Point("stop", go.transform, new Vector3(0f, 0f, 6f)));
		zone.dontWaitForStop = true;
		return zone;
	}

	/// <summary>
	/// A patch (entries at z 0 and 60) holding a zebra crossing at z 30 with two spots, each
	/// crossed to its target, and the stop zone before it.
	/// </summary>
	static ZebraCrossing Zebra(out Patch patch)
	{
		patch = MakePatch("ZebraPatch", Vector3.zero, Vector3.back, new Vector3(0f, 0f, 60f), Vector3.forward);
		GameObject go = Scene.Build("Zebra", patch.transform);
		go.transform.localPosition = new Vector3(0f, 0f, 30f);
		go.layer = LayerMask.NameToLayer("zebra");
		go.AddComponent<BoxCollider>().size = new Vector3(12f, 1f, 4f);
		ZebraCrossing zebra = go.AddComponent<ZebraCrossing>();
		zebra.patch = patch;
		zebra.ground = Scene.Make("ground", go.transform).transform;
		zebra.stopSituations = new List<StopSituation> { Zone(patch.transform, 20f, StopSituation.SituationType.ZebraCrossing) };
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

	/// <summary>A fresh road with the zebra's patch activated at the origin; the animals waiting at its spots.</summary>
	static ZebraCrossing ZebraActivated(out Patch patch)
	{
		Scene.New();
		BusAt(new Vector3(0f, 1f, -5f));
		AICar();
		AnimalPool();
		ZebraCrossing zebra = Zebra(out patch);
		Scene.Run(6);
		Activate(patch, Vector3.zero, Vector3.forward, 0);
		return zebra;
	}

	[Fact]
	public void ZebraAnimalsWaitAtItsSpotsWhenItsPatchActivatesAndGoBackWhenItDeactivates()
	{
		Patch patch;
		ZebraCrossing zebra = ZebraActivated(out patch);
		List<DrivingGameAnimal> waiting = Waiting(zebra);
		Assert.InRange(waiting.Count, 1, 2);
		foreach (DrivingGameAnimal animal in waiting)
		{
			Assert.Equal(DrivingGameAnimal.State.WaitingForZebra, animal.GetState());
			Assert.Equal(6f, Mathf.Abs(animal.transform.position.x), 3);
		}
		patch.DeActivate();
		Assert.Empty(Waiting(zebra));
		Assert.All(waiting, a => Assert.Equal(DrivingGameAnimal.State.None, a.GetState()));
	}

	[Fact]
	public void ZebraCanPutALoneAnimalAtItsLastSpot()
	{
		for (int round = 0; round < 60; round++)
		{
			Patch patch;
			List<DrivingGameAnimal> waiting = Waiting(ZebraActivated(out patch));
			if (waiting.Count == 1 && waiting[0].transform.position.z > 30f)
			{
				return;
			}
		}
		Assert.Fail("the last spot never had a lone animal");
	}

	static Transform Road(float length)
	{
		return Box("Road", null, new Vector3(0f, -0.5f, length * 0.5f), new Vector3(40f, 1f, length)).transform;
	}

	/// <summary>
	/// The AI car, once the bus enters a patch, waits at another of its entries; it drives off
	/// ahead of the bus once the bus is near and hides when the bus is far behind.
	/// </summary>
	static AIVehicle AICarAhead(float roadLength, out Transform bus)
	{
		Scene.New();
		Road(roadLength);
		bus = BusAt(new Vector3(0f, 1f, -5f));
		AIVehicle ai = AICar();
		Patch patch = MakePatch("PatchA", Vector3.zero, Vector3.back, new Vector3(0f, 0f, 100f), Vector3.forward);
		MakePatch("PatchB", Vector3.zero, Vector3.back);
		Scene.Run(10);
		Activate(patch, Vector3.zero, Vector3.forward, 0);
		Assert.Equal(AIVehicle.State.None, ai.GetState());
		Assert.True(ai.transform.position.y > 4000f);

		bus.position = new Vector3(0f, 1f, 0f);
		Scene.Run(2);
		Assert.Equal(AIVehicle.State.WaitingForBus, ai.GetState());
		Assert.InRange(Vector3.Distance(new Vector3(0f, 0f, 100f), ai.transform.position), 0f, 0.01f);
		Scene.Run(1f);
		Assert.Equal(AIVehicle.State.WaitingForBus, ai.GetState());

		bus.position = new Vector3(0f, 1f, 75f);
		Scene.Run(2);
		Assert.Equal(AIVehicle.State.Normal, ai.GetState());
		return ai;
	}

	static float ZWhenHidden(AIVehicle ai)
	{
		float z = 0f;
		Assert.True(Scene.RunUntil(() => { if (ai.GetState() != AIVehicle.State.None) z = ai.transform.position.z; return ai.GetState() == AIVehicle.State.None; }, 20f));
		Assert.True(ai.transform.position.y > 4000f);
		return z;
	}

	[Fact]
	public void AICarWaitsAtAnotherEntryDrivesAheadAndHidesFarFromTheBus()
	{
		Transform bus;
		AIVehicle ai = AICarAhead(1000f, out bus);
		Scene.Run(1f);
		Assert.True(ai.transform.position.z > 120f);
		Assert.Equal(0f, ai.transform.position.y, 2);
		Assert.InRange(ZWhenHidden(ai), 370f, 380f);
	}

	[Fact]
	public void AICarHidesAfterTwoSecondsOffTheRoad()
	{
		Transform bus;
		AIVehicle ai = AICarAhead(150f, out bus);
		Assert.InRange(ZWhenHidden(ai), 260f, 330f);
	}
}
