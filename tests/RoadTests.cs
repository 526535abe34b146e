/*
 * Tests for the endless road. Helpers build a disabled bus, a pool of small buildings and three
 * patches with two entries each, then place them with Patch.PlaceFirst. Most tests begin with New.
 * MakeBus reassigns the static bus, and Drive and RearCamera read it. Drive moves the bus by its
 * transform across an entry. Entry, Attached, BuildingAt and Layout then read back which patch is
 * current, where patches meet and which building stands in each slot. Other tests build single
 * triggers for a tunnel, a bridge, birds and a horn, and check rotating, hue-cycling and
 * colour-conversion helpers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The endless road: patches placed, crossed, saved and restored, and what stands along it.</summary>
public class RoadTests
{
	/// <summary>
	/// The point handed to PlaceFirst. The first patch's chosen entry sits here facing back, and
	/// its entries lie 10 either side of its centre, so the centre lands at z 6.
	/// </summary>
	static readonly Vector3 Start = new Vector3(0f, 0f, -4f);
	/// <summary>
	/// Shared by the helpers and replaced by each MakeBus. Drive and RearCamera need MakeBus to
	/// have run in the same test, directly or through Road.
	/// </summary>
	static Transform bus;

	/// <summary>A serialized field, set before the object wakes as the scene would.</summary>
	static T Set<T>(T target, string field, object value)
	{
		// GetField finds public or private instance fields on the runtime type. Returning the
		// target lets calls nest, as in Set(Set(pool, ...), ...). A name with no such field makes
		// GetField return null and SetValue throw.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		return target;
	}

	/// <summary>A new run: a new engine and an empty save store.</summary>
	static void New()
	{
		Scene.New();
		SaveGame.Clear();
	}

	/// <summary>
	/// The bus as the road's scripts look it up: Bus, its Car and its shaking body wake but do not
	/// start (running the bus is its own issue's part); a test moves it by its transform.
	/// </summary>
	static Transform MakeBus()
	{
		GameObject go = Scene.Build("bus");
		// The box is 4 long along z. This is why Drive's steps, 4 apart, can put it before, across
		// and past a 1-deep entry trigger.
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 4f);
		// Kinematic, so physics never moves it, while its rigidbody still lets trigger contacts
		// register as the tests set its position.
		go.AddComponent<Rigidbody>().isKinematic = true;
		GameObject body = Scene.Make("body", go.transform);
		// The half-second clip is what the speed bump test finds playing after a shake.
		body.AddComponent<Animation>().clip = EngineHost.AnimationClip("bump", 0.5f);
		// The links between Bus, CarBody and Car are set before activation so they exist when the
		// components wake.
		Set(go.AddComponent<Bus>(), "body", body.AddComponent<CarBody>());
		Set(body.GetComponent<CarBody>(), "car", go.AddComponent<Car>());
		// Passing true also reaches inactive children. In Unity, disabled scripts still get Awake
		// when their object activates, but never Start or Update.
		foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
		{
			mb.enabled = false;
		}
		go.SetActive(true);
		return bus = go.transform;
	}

	/// <summary>
	/// The bus, a pool of two kinds of small building and three road pieces 20 long (the second turns
	/// right), each with two entries facing out, a speed bump just inside each, and a slot for a
	/// small building; a bus stop (its own work is the driving issue's) on the first.
	/// </summary>
	static Patch[] Road()
	{
		MakeBus();
		// The prefabs lie under an inactive holder, as assets that never wake.
		GameObject prefabs = Scene.Build("prefabs");
		GameObject[] houses = new GameObject[2];
		for (int i = 0; i < houses.Length; i++)
		{
			houses[i] = Scene.Make("house" + i, prefabs.transform);
			Scene.Make("mesh", houses[i].transform).AddComponent<MeshRenderer>();
			// Every prefab is small, matching the small slot each patch has. largePrefabs is left
			// empty.
			Set(houses[i].AddComponent<Building>(), "size", Building.BuildingSize.Small);
		}
		BuildingPool pool = Scene.Build("pool").AddComponent<BuildingPool>();
		// One group of each prefab at first, so the third small slot makes the pool grow.
		Set(Set(Set(pool, "smallPrefabs", houses), "largePrefabs", new GameObject[0]), "preAllocateGroups", 1).gameObject.SetActive(true);

		Patch[] road = new Patch[3];
		for (int i = 0; i < road.Length; i++)
		{
			GameObject go = Scene.Build("patch" + i);
			Marker(go.transform, new Vector3(0f, 0f, -10f), Vector3.back);
			// Entry 0 sits at local z -10 facing back. Entry 1 sits at z 10 facing forward, except
			// on patch1, where it sits at x 10 facing right, so a patch attached there turns the
			// road.
			Marker(go.transform, i == 1 ? new Vector3(10f, 0f, 0f) : new Vector3(0f, 0f, 10f), i == 1 ? Vector3.right : Vector3.forward);
			GameObject slot = Scene.Make("slot", go.transform);
			// BuildingAt identifies a slot's building by matching this slot's world position
			// within 0.001.
			slot.transform.localPosition = new Vector3(6f, 0f, -6f);
			Set(Set(slot.AddComponent<Placeholder>(), "size", Building.BuildingSize.Small), "markerRenderer", slot.AddComponent<MeshRenderer>());
			// Patch is added only after its entries and slot exist. All patches are woken together
			// at the end.
			road[i] = go.AddComponent<Patch>();
		}
		BusStop stop = Scene.Make("stop", road[0].transform).AddComponent<BusStop>();
		// PlaceFirst hands this stop back. The placement test uses it to know that road[0] was
		// chosen as the start.
		stop.patch = road[0];
		stop.enabled = false;
		foreach (Patch patch in road)
		{
			patch.gameObject.SetActive(true);
		}
		return road;
	}

	static void Marker(Transform patch, Vector3 position, Vector3 forward)
	{
		GameObject go = Scene.Make("entry", patch);
		go.transform.localPosition = position;
		go.transform.localRotation = Quaternion.LookRotation(forward);
		BoxCollider trigger = go.AddComponent<BoxCollider>();
		// 8 across the road but 1 deep along it. The 4-long bus touches it only while its centre
		// is within 2.5 of the marker.
		trigger.size = new Vector3(8f, 4f, 1f);
		trigger.isTrigger = true;
		go.AddComponent<MeshRenderer>();
		GameObject bump = Scene.Make("bump", go.transform);
		// The marker's forward points out of the patch, so local z -1 is one unit inside it. Where
		// two patches meet, their bumps lie 1 either side of the join.
		bump.transform.localPosition = new Vector3(0f, 0f, -1f);
		bump.AddComponent<BoxCollider>().isTrigger = true;
		Set(go.AddComponent<EntryMarker>(), "speedBump", bump.AddComponent<SpeedBump>());
	}

	/// <summary>The road placed as the driving game places it, once the scene's objects have started.</summary>
	static Patch[] PlacedRoad()
	{
		New();
		Patch[] road = Road();
		// One frame first, so patches and pool have started before placement.
		Scene.Run(1);
		Patch.PlaceFirst(Start, Vector3.forward);
		return road;
	}

	static Transform Entry(Patch patch, bool chosen)
	{
		List<EntryMarker> entries = patch.GetAllEntries();
		// Assumes exactly two entries. A chosen index of 0 gives 1 for the other entry, and 1
		// gives 0.
		return entries[chosen ? patch.GetChosenEntry() : 1 - patch.GetChosenEntry()].GetTransform();
	}

	/// <summary>Whether the patch's chosen entry meets the point, facing against the forward.</summary>
	static bool Attached(Patch patch, Transform at)
	{
		Transform entry = Entry(patch, true);
		// Entries face outward, so two patches meet back to back: same position and opposite
		// forwards, each within 0.001.
		return Vector3.Distance(entry.position, at.position) < 0.001f && Vector3.Distance(entry.forward, -at.forward) < 0.001f;
	}

	/// <summary>Drives the bus through the marker along its forward.</summary>
	static void Drive(Transform marker)
	{
		// Worked: at along -4 the bus spans -6 to -2 along the marker, clear of the trigger (-0.5
		// to 0.5) and its bump. At 0 it spans -2 to 2 and touches both. At 4 it spans 2 to 6 and
		// has left. Three frames at each step let the enter and exit events run.
		bus.rotation = marker.rotation;
		foreach (float along in new[] { -4f, 0f, 4f })
		{
			bus.position = marker.position + marker.forward * along;
			Scene.Run(3);
		}
	}

	static Building BuildingAt(Patch patch)
	{
		Transform slot = patch.GetComponentInChildren<Placeholder>().GetTransform();
		// Array.Find gives null when nothing stands at the slot, and Layout prints that as "-".
		return Array.Find(UnityObjectHelper.FindObjectsByType<Building>(), b => Vector3.Distance(b.transform.position, slot.position) < 0.001f);
	}

	static int PlacedBuildings()
	{
		// Only buildings below y 1000 count. The driving test shows a parked patch lifted to y
		// 5000, so anything up there is left out.
		return Array.FindAll(UnityObjectHelper.FindObjectsByType<Building>(), b => b.transform.position.y < 1000f).Length;
	}

	static void AssertNoErrors()
	{
		Assert.DoesNotContain(EngineHost.log, line => line.StartsWith("Error") || line.StartsWith("Exception"));
	}

	[Fact]
	public void PlaceFirstPutsTheStopsPatchAtTheStartFilledAndAttachesPatchesAtItsEntries()
	{
		New();
		Patch[] road = Road();
		Scene.Run(1);

		BusStop stop = Patch.PlaceFirst(Start, Vector3.forward);

		Patch first = road[0];
		Assert.Same(first.GetComponentInChildren<BusStop>(), stop);
		Assert.Same(first, Patch.GetCurrentPatch());
		Transform startEntry = Entry(first, true);
		Assert.True(Vector3.Distance(Start, startEntry.position) < 0.001f && Vector3.Distance(Vector3.back, startEntry.forward) < 0.001f);
		List<Patch> waiting = Patch.GetWaitingPatches();
		Assert.Equal(2, waiting.Count);
		Assert.Single(waiting, p => Attached(p, Entry(first, false)));
		// One waiting patch sits at the first patch's far entry. The other sits back at the start
		// entry, behind the bus.
		Assert.Single(waiting, p => Attached(p, startEntry));
		List<Building> buildings = new List<Building>();
		foreach (Patch patch in road)
		{
			Assert.True(patch.IsActivated());
			buildings.Add(BuildingAt(patch));
		}
		Assert.DoesNotContain(null, buildings);
		// Three distinct buildings, although the pool began with one group of the two prefabs.
		Assert.Equal(3, new HashSet<Building>(buildings).Count);
		AssertNoErrors();
	}

	[Fact]
	public void DrivingThroughAnExitMakesTheNextPatchCurrentAndParksThePatchBehind()
	{
		Patch[] road = PlacedRoad();
		List<string> parked = new List<string>();
		foreach (Patch patch in road)
		{
			// Each record holds the name, the new active flag, the patch's height at that moment
			// and the count of buildings on the road.
			patch.onActiveChange += (p, active) => parked.Add(p.name + " " + active + " " + p.transform.position.y + " " + PlacedBuildings());
		}
		Patch first = road[0];
		Transform exit = Entry(first, false);
		Patch next = Patch.GetWaitingPatches().Find(p => Attached(p, exit));
		// The waiting patch that is not at the exit is the one attached behind the start.
		Patch behind = Patch.GetWaitingPatches().Find(p => p != next);

		// The markers ignore the bus in their first five frames.
		Drive(exit);
		Assert.Same(first, Patch.GetCurrentPatch());
		// The bus is held away for five frames so that the warm-up passes without it resting on
		// the marker, and the next Drive is a fresh crossing.
		bus.position = Vector3.zero;
		Scene.Run(5);

		Drive(exit);
		Assert.Same(next, Patch.GetCurrentPatch());
		// Parked with its building back in the pool, then attached again at the new exit.
		Assert.Equal(new[] { behind.name + " False 5000 2", behind.name + " True 0 3" }, parked);
		Assert.Equal(new[] { behind }, Patch.GetWaitingPatches());
		Assert.True(Attached(behind, Entry(next, false)));
		// The patch just left stays activated; only the one beyond it is moved.
		Assert.True(first.IsActivated());

		// The next exit parks the patch the bus came from.
		parked.Clear();
		Drive(Entry(next, false));
		Assert.Same(behind, Patch.GetCurrentPatch());
		// The three patches cycle. The former start patch is now parked and reattached ahead.
		Assert.Equal(first.name + " False 5000 2", parked[0]);
		Assert.True(Attached(first, Entry(behind, false)));
		AssertNoErrors();
	}

	/// <summary>Whole units; adding zero turns -0 into 0.</summary>
	static string Round(Vector3 v)
	{
		return (Mathf.Round(v.x) + 0f) + "," + (Mathf.Round(v.y) + 0f) + "," + (Mathf.Round(v.z) + 0f);
	}

	static string Layout(Patch[] road)
	{
		// Two layouts match only if the current patch, the waiting order, each patch's activation,
		// rounded position and forward, chosen entry, and building type and pool group all agree.
		string layout = Patch.GetCurrentPatch().name + " before " + string.Join(",", Patch.GetWaitingPatches().ConvertAll(p => p.name));
		foreach (Patch patch in road)
		{
			Building b = BuildingAt(patch);
			layout += "; " + patch.name + " " + patch.IsActivated() + " " + Round(patch.transform.position) + " " + Round(patch.transform.forward)
				+ " " + patch.GetChosenEntry() + " " + (b == null ? "-" : b.typeId + "/" + b.poolGroup);
		}
		return layout;
	}

	[Fact]
	public void TheSavedRoadIsRebuiltWithItsBuildingsWhenTheDrivingSceneComesBack()
	{
		Patch[] road = PlacedRoad();
		// Five frames, so the markers' warm-up is over before the drive.
		Scene.Run(5);
		Drive(Entry(road[0], false));
		string saved = Layout(road);

		// As the driving game does when the loader leaves its scene.
		Patch.Save();
		// The lambda reassigns the local road. After the load, road holds the rebuilt patches that
		// Layout reads.
		EngineHost.SetSceneBuilder("newdriving", () => road = Road());
		Application.LoadLevel("newdriving");
		Scene.Run(2);

		// With a saved road present, PlaceFirst restores it and returns no stop.
		Assert.Null(Patch.PlaceFirst(Start, Vector3.forward));
		Assert.Equal(saved, Layout(road));
		Patch current = Patch.GetCurrentPatch();
		Scene.Run(5);
		// Crossing the restored exit shows that the rebuilt markers still switch patches.
		Drive(Entry(current, false));
		Assert.NotSame(current, Patch.GetCurrentPatch());
		AssertNoErrors();
	}

	static GameObject Trigger(string name, Vector3 position, Vector3 size, Transform parent = null)
	{
		GameObject go = Scene.Build(name, parent);
		go.transform.localPosition = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		go.AddComponent<MeshRenderer>();
		return go;
	}

	/// <summary>The bus's rear camera, 10 behind and 4 above it, steering by drags on its collider.</summary>
	static Transform RearCamera()
	{
		GameObject rear = Scene.Build("rear", bus);
		// 4 up and 10 back puts the camera about 10.8 from the bus (the square root of 116). The
		// tunnel test expects this distance outside the tunnel.
		rear.transform.localPosition = new Vector3(0f, 4f, -10f);
		Scene.Make("camera", rear.transform).AddComponent<Camera>().gameObject.AddComponent<AudioListener>();
		rear.AddComponent<BoxCollider>();
		rear.AddComponent<UnityInputDetectorBehaviour>();
		Set(rear.AddComponent<BusRearCamera>(), "car", bus.GetComponent<Car>()).gameObject.SetActive(true);
		return rear.transform;
	}

	[Fact]
	public void LeavingTheSceneTheRearCameraHandsTouchesBackToTheNextScenesCameras()
	{
		New();
		MakeBus();
		RearCamera();
		Scene.Run(1);
		Camera camera = null;
		Recorder target = null;
		EngineHost.SetSceneBuilder("next", () =>
		{
			camera = Scene.Camera();
			target = Scene.Make("target").AddComponent<Recorder>();
			target.gameObject.AddComponent<BoxCollider>();
			target.gameObject.AddComponent<UnityInputDetectorBehaviour>();
		});
		Application.LoadLevel("next");
		Scene.Run(1);

		// Only a touch routed through the new scene's camera reaches the target's OnTouch, which
		// Recorder logs.
		Scene.Tap(camera, Vector3.zero);
		Assert.Contains("OnTouch", target.messages);
	}

	[Fact]
	public void ATunnelOnAPlacedPatchTellsFlarePollenAndRearCameraWhenTheBusIsInside()
	{
		New();
		Patch[] road = Road();
		// Centred on the start patch, which PlaceFirst puts at z 6, the 4-deep box covers z 4 to
		// 8.
		GameObject tunnel = Trigger("tunnel", Vector3.zero, new Vector3(8f, 4f, 4f), road[0].transform);
		Set(tunnel.AddComponent<TunnelMarker>(), "patch", road[0]).gameObject.SetActive(true);
		GameObject flare = Scene.Make("flare", bus);
		LensFlare lensFlare = flare.AddComponent<LensFlare>();
		flare.AddComponent<DrivingGameFlare>();
		ParticleSystem pollen = Scene.Make("pollen", bus).AddComponent<ParticleSystem>();
		pollen.gameObject.AddComponent<PollenParticles>();
		Transform rear = RearCamera();
		Scene.Run(1);
		Patch.PlaceFirst(Start, Vector3.forward);
		bus.GetComponent<Car>().ImmediateSetSpeed(1f);

		// The start patch runs from z -4 to 16, the tunnel across its middle.
		bus.position = new Vector3(0f, 0f, 6f);
		Scene.Run(1f);
		Assert.True(TunnelMarker.IsBusInTunnel());
		Assert.False(lensFlare.enabled || pollen.isPlaying);
		// Inside the tunnel the camera sits 5.4 away, half its usual 10.8.
		Assert.Equal(5.4f, Vector3.Distance(bus.position, rear.position), 1);

		// At z 12 the 4-long bus spans z 10 to 14, clear of the tunnel.
		bus.position = new Vector3(0f, 0f, 12f);
		Scene.Run(1f);
		Assert.False(TunnelMarker.IsBusInTunnel());
		Assert.True(lensFlare.enabled && pollen.isPlaying);
		Assert.Equal(10.8f, Vector3.Distance(bus.position, rear.position), 1);
		AssertNoErrors();
	}

	[Fact]
	public void OnlyTheSpeedBumpAtTheEntryAPatchIsAttachedByShakesTheBus()
	{
		Patch[] road = PlacedRoad();
		int shakes = 0;
		Bus.GetInstance().onShakeFromBump += () => shakes++;
		Scene.Run(5);

		// The bus leaves the first patch by the entry it is not attached by.
		Drive(Entry(road[0], false));
		// Worked: at along 0 the bus spans 2 either side of the exit. That covers both the first
		// patch's bump one unit inside and the next patch's bump one unit past the join, yet only
		// one shake is counted.
		Assert.Equal(1, shakes);
		Assert.True(bus.Find("body").animation.isPlaying);
	}

	[Fact]
	public void BridgePlanksSoundEachHalfUnitTheBusDrivesOverThem()
	{
		New();
		MakeBus();
		GameObject bridge = Trigger("bridge", Vector3.zero, new Vector3(8f, 4f, 10f));
		AudioPool pool = Scene.Make("planks").AddComponent<AudioPool>();
		pool.maxPlaying = 100;
		// A 10-second clip means no plank stops before the check, and maxPlaying 100 keeps the
		// pool from capping the count.
		Set(Set(bridge.AddComponent<BridgeMarker>(), "pool", pool), "audioClip", EngineHost.AudioClip("plank", 10f));
		bridge.SetActive(true);

		// 40 units at 0.1 a frame, 14 of them over the bridge.
		for (float z = -20f; z <= 20f; z += 0.1f)
		{
			bus.position = new Vector3(0f, 0f, z);
			Scene.Run(1);
		}
		AudioSource[] planks = pool.GetComponentsInChildren<AudioSource>();
		// One sound per half unit over 14 units gives at most 28; the range accepts 20 to 28.
		Assert.InRange(planks.Length, 20, 28);
		// Each plank plays within 7 of the centre: the bridge's half-length 5 plus half the bus,
		// 2.
		Assert.All(planks, plank => Assert.True(plank.isPlaying && Mathf.Abs(plank.transform.position.z) < 7f));
	}

	static Bird Bird(Vector3 position)
	{
		GameObject go = Trigger("bird", position, Vector3.one);
		Animation flight = go.AddComponent<Animation>();
		// The one-second flight fires OnAnimationComplete at its end. After that, the bird test
		// finds the flight no longer playing.
		flight.clip = EngineHost.AnimationClip("fly", 1f, new AnimationEvent { time = 1f, functionName = "OnAnimationComplete" });
		flight.playAutomatically = false;
		GameObject wings = Scene.Make("wings", go.transform);
		wings.AddComponent<Animation>().clip = EngineHost.AnimationClip("flap", 0.2f);
		wings.animation.playAutomatically = false;
		Bird bird = Set(Set(go.AddComponent<Bird>(), "wingAnimation", wings.animation), "flappingSound", go.AddComponent<AudioSource>());
		go.audio.clip = EngineHost.AudioClip("flapping", 1f);
		go.SetActive(true);
		return bird;
	}

	[Fact]
	public void BirdsFlyOffAtTheHornNearbyOrWhenTouchedAndSitAgainOnceTheBusIsFar()
	{
		New();
		MakeBus();
		Camera camera = Scene.Camera();
		GameObject car = Scene.Build("car");
		car.AddComponent<BoxCollider>();
		car.AddComponent<Rigidbody>().isKinematic = true;
		car.AddComponent<AIVehicle>();
		// The car's scripts are disabled, so it serves only as a collider moved by the test.
		foreach (MonoBehaviour mb in car.GetComponents<MonoBehaviour>())
		{
			mb.enabled = false;
		}
		car.SetActive(true);
		GameObject horn = Trigger("horn", new Vector3(4f, 0f, 0f), Vector3.one);
		horn.AddComponent<UnityInputDetectorBehaviour>();
		Set(Set(horn.AddComponent<HornButton>(), "audioSource", horn.AddComponent<AudioSource>()), "buttonTransform", horn.transform);
		horn.SetActive(true);
		Bird near = Bird(new Vector3(0f, 5f, 10f));
		Bird far = Bird(new Vector3(0f, 5f, 40f));
		Scene.Run(1);

		Scene.Tap(camera, horn.transform.position);
		// The near bird is about 11.2 from the bus at the origin and the far one about 40.3, so
		// only the near bird takes off at the horn.
		Assert.True(near.animation.isPlaying && near.audio.isPlaying && near.transform.Find("wings").animation.isPlaying);
		Assert.False(far.animation.isPlaying);
		car.transform.position = far.transform.position;
		Scene.Run(3);
		// The far bird ignored the horn but flies once the car's collider reaches it.
		Assert.True(far.animation.isPlaying);

		// Flown off, the bird sits again only once the bus is 200 away.
		Scene.Run(1f);
		Assert.False(near.animation.isPlaying);
		bus.position = near.transform.position;
		Scene.Run(3);
		// The bus touching the bird before it has been 200 away does not send it off again.
		Assert.False(near.animation.isPlaying);
		// At z -300 the bus is about 310 from the bird, past 200, so the bird sits again and the
		// next touch sends it off.
		bus.position = new Vector3(0f, 0f, -300f);
		Scene.Run(3);
		bus.position = near.transform.position;
		Scene.Run(3);
		Assert.True(near.animation.isPlaying);
		AssertNoErrors();
	}

	[Fact]
	public void WindmillsAndRotorsTurnAboutTheirAxis()
	{
		New();
		WindMill mill = Scene.Make("mill").AddComponent<WindMill>();
		mill.rotateSpeed = 10f;
		mill.rotationAxis = RotationAxis.AlongZ;
		ConstantRotate rotor = Scene.Make("rotor").AddComponent<ConstantRotate>();
		rotor.axis = ConstantRotate.RotatingAxis.X;
		rotor.speed = 30f;

		Scene.Run(1f);

		// A windmill turns at one, two or three times its speed.
		Vector3 turned = mill.transform.eulerAngles;
		Assert.Contains(Mathf.Round(turned.z), new[] { 10f, 20f, 30f });
		Assert.Equal(0f, turned.x + turned.y, 3);
		Assert.Equal(30f, rotor.transform.eulerAngles.x, 1);
		Assert.Equal(0.5f, rotor.GetIncrease(), 3);
	}

	static void AssertColour(Color expected, Color actual)
	{
		// Sums the absolute differences of all four channels, alpha included, against 0.01. The
		// message prints both colours.
		Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) + Mathf.Abs(expected.a - actual.a) < 0.01f, expected + " != " + actual);
	}

	[Fact]
	public void RainbowLightsCycleEveryVertexRoundTheHuesFromTheirOwnStart()
	{
		New();
		GameObject go = Scene.Build("rainbow");
		MeshFilter filter = go.AddComponent<MeshFilter>();
		filter.mesh = new Mesh();
		// Three vertices, so the colour array must hold one colour for each.
		filter.mesh.vertices = new Vector3[3];
		// Light 3 starts at 60 degrees and turns 360 a second.
		Set(Set(go.AddComponent<RainbowLight>(), "meshFilter", filter), "id", 3f);
		go.SetActive(true);

		// Green is hue 120 and blue 240. Light 3 starts at 60, so 10 frames bring it to 120, 20
		// more reach 240, and 40 more go round to 480, green again.
		Scene.Run(10);
		Assert.Equal(3, filter.mesh.colors.Length);
		Assert.All(filter.mesh.colors, c => AssertColour(Color.green, c));
		Scene.Run(20);
		AssertColour(Color.blue, filter.mesh.colors[2]);
		Scene.Run(40);
		AssertColour(Color.green, filter.mesh.colors[0]);
	}

	[Fact]
	public void AhsbColoursFollowHueSaturationBrightnessAndAlpha()
	{
		// Brightness behaves like lightness: 0.5 gives the pure hue, 0 gives black and 1 gives
		// white whatever the hue. Saturation 0 gives a grey at the brightness. Hue 360 wraps to
		// red. Alpha 0 to 255 maps to 0 to 1.
		AssertColour(new Color(1f, 1f, 0f), HSBColorModel.FromAhsb(255, 60f, 1f, 0.5f));
		AssertColour(new Color(0f, 1f, 1f), HSBColorModel.FromAhsb(255, 180f, 1f, 0.5f));
		AssertColour(new Color(1f, 0f, 1f), HSBColorModel.FromAhsb(255, 300f, 1f, 0.5f));
		AssertColour(Color.red, HSBColorModel.FromAhsb(255, 360f, 1f, 0.5f));
		AssertColour(new Color(0.3f, 0.3f, 0.3f), HSBColorModel.FromAhsb(255, 200f, 0f, 0.3f));
		AssertColour(new Color(1f, 0.5f, 0.5f, 0f), HSBColorModel.FromAhsb(0, 0f, 1f, 0.75f));
		// Worked: hue 270 at full saturation and brightness 0.5 is (0.5, 0, 1). Brightness 0.25
		// halves it to (0.25, 0, 0.5), and alpha 128 gives about 0.5.
		AssertColour(new Color(0.25f, 0f, 0.5f, 0.5f), HSBColorModel.FromAhsb(128, 270f, 1f, 0.25f));
		AssertColour(Color.black, HSBColorModel.FromAhsb(255, 90f, 1f, 0f));
		AssertColour(Color.white, HSBColorModel.FromAhsb(255, 90f, 1f, 1f));
	}
}
