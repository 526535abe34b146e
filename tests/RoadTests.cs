using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The endless road: patches placed, crossed, saved and restored, and what stands along it.</summary>
public class RoadTests
{
	static readonly Vector3 Start = new Vector3(0f, 0f, -4f);
	static Transform bus;

	/// <summary>A serialized field, set before the object wakes as the scene would.</summary>
	static T Set<T>(T target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		return target;
	}

	/// <summary>A new engine, and a new run's empty save store for the road.</summary>
	static void New()
	{
		Scene.New();
		SaveGame.Save("patchglobal", null);
	}

	/// <summary>
	/// The bus as the road's scripts look it up: Bus, its Car and its shaking body wake but do not
	/// start (running the bus is its own issue's part); a test moves it by its transform.
	/// </summary>
	static Transform Bus()
	{
		GameObject go = Scene.Build("bus");
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 4f);
		go.AddComponent<Rigidbody>().isKinematic = true;
		GameObject body = Scene.Make("body", go.transform);
		body.AddComponent<Animation>().clip = EngineHost.AnimationClip("bump", 0.5f);
		Set(go.AddComponent<Bus>(), "body", body.AddComponent<CarBody>());
		go.AddComponent<Car>();
		foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
		{
			mb.enabled = false;
		}
		go.SetActive(true);
		return bus = go.transform;
	}

	/// <summary>
	/// The bus, a pool of two small buildings and three road pieces 20 long (the second turns
	/// right), each with two entries facing out, a speed bump just inside each, and a slot for a
	/// small building; a bus stop (its own work is the driving issue's) on the first.
	/// </summary>
	static Patch[] Road()
	{
		Bus();
		GameObject prefabs = Scene.Build("prefabs");
		GameObject[] houses = new GameObject[2];
		for (int i = 0; i < houses.Length; i++)
		{
			houses[i] = Scene.Make("house" + i, prefabs.transform);
			Scene.Make("mesh", houses[i].transform).AddComponent<MeshRenderer>();
			Set(houses[i].AddComponent<Building>(), "size", Building.BuildingSize.Small);
		}
		BuildingPool pool = Scene.Build("pool").AddComponent<BuildingPool>();
		Set(Set(pool, "smallPrefabs", houses), "largePrefabs", new GameObject[0]).gameObject.SetActive(true);

		Patch[] road = new Patch[3];
		for (int i = 0; i < road.Length; i++)
		{
			GameObject go = Scene.Build("patch" + i);
			Entry(go.transform, new Vector3(0f, 0f, -10f), Vector3.back);
			Entry(go.transform, i == 1 ? new Vector3(10f, 0f, 0f) : new Vector3(0f, 0f, 10f), i == 1 ? Vector3.right : Vector3.forward);
			GameObject slot = Scene.Make("slot", go.transform);
			slot.transform.localPosition = new Vector3(6f, 0f, -6f);
			Set(Set(slot.AddComponent<Placeholder>(), "size", Building.BuildingSize.Small), "markerRenderer", slot.AddComponent<MeshRenderer>());
			road[i] = go.AddComponent<Patch>();
		}
		BusStop stop = Scene.Make("stop", road[0].transform).AddComponent<BusStop>();
		stop.patch = road[0];
		stop.enabled = false;
		foreach (Patch patch in road)
		{
			patch.gameObject.SetActive(true);
		}
		return road;
	}

	static void Entry(Transform patch, Vector3 position, Vector3 forward)
	{
		GameObject go = Scene.Make("entry", patch);
		go.transform.localPosition = position;
		go.transform.localRotation = Quaternion.LookRotation(forward);
		BoxCollider trigger = go.AddComponent<BoxCollider>();
		trigger.size = new Vector3(8f, 4f, 1f);
		trigger.isTrigger = true;
		go.AddComponent<MeshRenderer>();
		GameObject bump = Scene.Make("bump", go.transform);
		bump.transform.localPosition = new Vector3(0f, 0f, -1f);
		bump.AddComponent<BoxCollider>().isTrigger = true;
		Set(go.AddComponent<EntryMarker>(), "speedBump", bump.AddComponent<SpeedBump>());
	}

	/// <summary>The road placed as the driving game places it, once the scene's objects have started.</summary>
	static Patch[] PlacedRoad()
	{
		New();
		Patch[] road = Road();
		Scene.Run(1);
		Patch.PlaceFirst(Start, Vector3.forward);
		return road;
	}

	static Transform Entry(Patch patch, bool chosen)
	{
		List<EntryMarker> entries = patch.GetAllEntries();
		return entries[chosen ? patch.GetChosenEntry() : 1 - patch.GetChosenEntry()].GetTransform();
	}

	/// <summary>Whether the patch's chosen entry meets the point, facing against the forward.</summary>
	static bool Attached(Patch patch, Transform at)
	{
		Transform entry = Entry(patch, true);
		return Vector3.Distance(entry.position, at.position) < 0.001f && Vector3.Distance(entry.forward, -at.forward) < 0.001f;
	}

	/// <summary>Drives the bus through the marker along its forward.</summary>
	static void Drive(Transform marker)
	{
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
		return Array.Find(UnityObjectHelper.FindObjectsByType<Building>(), b => Vector3.Distance(b.transform.position, slot.position) < 0.001f);
	}

	static int PlacedBuildings()
	{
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
		Assert.Single(waiting, p => Attached(p, startEntry));
		List<Building> buildings = new List<Building>();
		foreach (Patch patch in road)
		{
			Assert.True(patch.IsActivated());
			buildings.Add(BuildingAt(patch));
		}
		Assert.DoesNotContain(null, buildings);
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
			patch.onActiveChange += (p, active) => parked.Add(p.name + " " + active + " " + p.transform.position.y + " " + PlacedBuildings());
		}
		Patch first = road[0];
		Transform exit = Entry(first, false);
		Patch next = Patch.GetWaitingPatches().Find(p => Attached(p, exit));
		Patch behind = Patch.GetWaitingPatches().Find(p => p != next);

		// The markers ignore the bus in their first five frames.
		Drive(exit);
		Assert.Same(first, Patch.GetCurrentPatch());
		bus.position = Vector3.zero;
		Scene.Run(5);

		Drive(exit);
		Assert.Same(next, Patch.GetCurrentPatch());
		// Parked with its building back in the pool, then attached again at the new exit.
		Assert.Equal(new[] { behind.name + " False 5000 2", behind.name + " True 0 3" }, parked);
		Assert.Equal(new[] { behind }, Patch.GetWaitingPatches());
		Assert.True(Attached(behind, Entry(next, false)));
		Assert.True(first.IsActivated());

		// The next exit parks the patch the bus came from.
		parked.Clear();
		Drive(Entry(next, false));
		Assert.Same(behind, Patch.GetCurrentPatch());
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
		string layout = Patch.GetCurrentPatch().name;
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
		Scene.Run(5);
		Drive(Entry(road[0], false));
		string saved = Layout(road);

		// As the driving game does when the loader leaves its scene.
		Patch.Save();
		EngineHost.SetSceneBuilder("newdriving", () => road = Road());
		Application.LoadLevel("newdriving");
		Scene.Run(2);

		Assert.Null(Patch.PlaceFirst(Start, Vector3.forward));
		Assert.Equal(saved, Layout(road));
		Patch current = Patch.GetCurrentPatch();
		Scene.Run(5);
		Drive(Entry(current, false));
		Assert.NotSame(current, Patch.GetCurrentPatch());
		AssertNoErrors();
	}
}
