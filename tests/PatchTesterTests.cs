using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>PatchTester, the editor's loop that drives the bus through a switch, a zebra crossing and a bus stop.</summary>
public class PatchTesterTests
{
	/// <summary>
	/// The driving scene in the editor: three patches 60 long, each with a zebra crossing (its
	/// zone at z 20) and a bus stop (its zone at z 44, one animal spot), the first forced as the
	/// start so no stop is driven into, the seating game, an animal pool and the tester set to run.
	/// Without crossings the other two are bare.
	/// </summary>
	static Patch[] Build(bool crossings = true)
	{
		DrivingScene.New();
		EngineHost.platform = RuntimePlatform.OSXPlayer;
		EngineHost.isEditor = true;
		EngineHost.randomSeed = 1;
		DrivingScene s = DrivingScene.Build();
		s.SeatingCamera();
		Scene.Make("seatinggame").AddComponent<Minigame1Seating>();
		DrivingScene.Set(DrivingScene.AnimalPool(), "preAllocate", 10);
		Patch[] road = new Patch[3];
		for (int i = 0; i < road.Length; i++)
		{
			if (!crossings && i > 0)
			{
				road[i] = DrivingScene.MakePatch("patch" + i, Vector3.zero, Vector3.back, new Vector3(0f, 0f, 60f), Vector3.forward);
				continue;
			}
			road[i] = DrivingScene.BusStopPatch("patch" + i);
			StopSituation zone;
			DrivingScene.Zebra(road[i].transform, out zone);
			zone.dontWaitForStop = false;
		}
		DrivingScene.Set(s.game.GetComponent<DrivingGame>(), "editorForceStartPatch", road[0]);
		DrivingScene.Set(s.game.AddComponent<PatchTester>(), "execute", true);
		s.Start();
		return road;
	}

	[Fact]
	public void InTheEditorItDrivesTheBusIntoTheNextPatchThenThroughItsZebraCrossingAndIntoItsBusStop()
	{
		Patch[] road = Build();
		List<string> seen = new List<string>();
		Patch.onBusEnterAny += (patch, marker) => seen.Add("enter " + patch.name);
		StopSituation.onBusStoppedAny += zone => seen.Add(zone.GetSituationType() + " " + zone.transform.root.name);
		StopSituation.onBusReleaseAny += zone => seen.Add("release " + zone.GetSituationType());

		Assert.True(Scene.RunUntil(() => Minigame1Seating.GetInstance().IsPlaying(), 40f));
		string next = Patch.GetCurrentPatch().name;
		Assert.NotEqual(road[0].name, next);
		Assert.Equal(new[] { "enter " + next, "ZebraCrossing " + next, "release ZebraCrossing", "BusStop " + next }, seen);
		StopSituation stop = Patch.GetCurrentPatch().GetComponentInChildren<BusStop>().GetComponentInChildren<StopSituation>();
		Assert.True(Vector3.Distance(stop.GetStopPosition(), Bus.GetInstance().transform.position) < 0.5f);
	}

	[Fact]
	public void OnPatchesWithoutAZebraCrossingOrBusStopItSwitchesOnToAnotherPatch()
	{
		Build(false);
		Assert.True(Scene.RunUntil(() => EngineHost.log.Contains("switchCount 2"), 10f));
		Assert.DoesNotContain(EngineHost.log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void OutsideTheEditorItRemovesItself()
	{
		DrivingScene.New();
		PatchTester tester = Scene.Make("tester").AddComponent<PatchTester>();
		Scene.Run(1);
		Assert.True(tester == null);
	}
}
