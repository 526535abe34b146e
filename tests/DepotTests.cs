using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Service buildings and the depot on a patch of road beside the driving scene, and the trip from a
/// stop into a mini-game and back.
/// </summary>
public class DepotTests
{
	DrivingScene s;
	Patch patch;
	StopSituation situation;
	Depot depot;
	Camera stopCamera;
	Renderer[] houses, signs;
	DepotAnimal animal;

	/// <summary>
	/// One patch holding an entry behind the bus and a stop zone ahead of it (drive-in point at
	/// z 20, stop point at z 30, a fixed stop camera off the road), restored in place by the
	/// "patchglobal" save as DrivingGame's first Update does when the scene comes back.
	/// </summary>
	void Road(string name, bool isDepot)
	{
		s = DrivingScene.Build().Start();
		// No passengers are built yet: the list they register in is made empty, as their Awake makes it.
		typeof(SeatingGameDrag).GetField("instances", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new List<SeatingGameDrag>());
		Transform p = Scene.Build(name).transform;
		patch = p.gameObject.AddComponent<Patch>();
		Transform entry = Scene.Make("entry", p).transform;
		entry.position = new Vector3(0f, 0f, -10f);
		entry.rotation = Quaternion.Euler(0f, 180f, 0f);
		entry.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		Scene.Make("marker", entry).AddComponent<MeshRenderer>();
		DrivingScene.Set(entry.gameObject.AddComponent<EntryMarker>(), "speedBump", Scene.Make("bump", entry).AddComponent<SpeedBump>());

		GameObject zone = Scene.Make("stop", p);
		zone.transform.position = new Vector3(0f, 1f, 25f);
		BoxCollider box = zone.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(6f, 4f, 10f);
		GameObject cameraObject = Scene.Make("stopcamera", zone.transform);
		cameraObject.transform.position = new Vector3(50f, 0f, -10f);
		stopCamera = cameraObject.AddComponent<Camera>();
		stopCamera.orthographic = true;
		cameraObject.AddComponent<AudioListener>();
		BusStopCamera busStopCamera = cameraObject.AddComponent<BusStopCamera>();
		busStopCamera.lookAtBus = false;
		situation = zone.AddComponent<StopSituation>();
		DrivingScene.Set(situation, "driveInPoint", Scene.Make("drivein", p).transform);
		DrivingScene.Set(situation, "stopPoint", Scene.Make("stoppoint", p).transform);
		foreach (string point in new[] { "drivein", "stoppoint" })
		{
			p.Find(point).gameObject.AddComponent<MeshRenderer>();
		}
		p.Find("drivein").position = new Vector3(0f, 0f, 20f);
		p.Find("stoppoint").position = new Vector3(0f, 0f, 30f);
		situation.cameras = new[] { busStopCamera };
		situation.dontWaitForStop = true;
		situation.keepCameraOn = isDepot;
		if (isDepot)
		{
			DepotObjects(p);
		}
		else
		{
			BuildingObjects(p);
		}
		Hashtable data = new Hashtable();
		data["currentpatch"] = data["activepatch0"] = name;
		data["activepatch0position"] = new Vector3(0f, 0f, -10f);
		data["activepatch0forward"] = Vector3.forward;
		data["activepatch0entry"] = 0;
		SaveGame.Save("patchglobal", data);
		p.gameObject.SetActive(true);
	}

	void BuildingObjects(Transform p)
	{
		GameObject go = Scene.Make("servicebuilding", p);
		houses = new Renderer[3];
		signs = new Renderer[3];
		GameObject signObject = Scene.Make("sign", go.transform);
		ServiceBuildingSign sign = signObject.AddComponent<ServiceBuildingSign>();
		string[] names = { "gas", "washing", "painting" };
		for (int i = 0; i < 3; i++)
		{
			houses[i] = Scene.Make(names[i], go.transform).AddComponent<MeshRenderer>();
			signs[i] = Scene.Make(names[i], signObject.transform).AddComponent<MeshRenderer>();
			DrivingScene.Set(sign, names[i] + "Renderer", signs[i]);
		}
		GameObject animalObject = Scene.Make("animal", go.transform);
		animalObject.AddComponent<Animation>();
		animal = animalObject.AddComponent<DepotAnimal>();
		DrivingScene.Set(animal, "waitingClip", EngineHost.AnimationClip("waiting", 1f));
		DrivingScene.Set(animal, "wavingClip", EngineHost.AnimationClip("waving", 1f));
		foreach (string sound in new[] { "happySound", "yeahSound", "byeSound" })
		{
			DrivingScene.Set(animal, sound, DrivingScene.Sound(sound, animalObject.transform, 3f));
		}
		ServiceBuilding building = go.AddComponent<ServiceBuilding>();
		building.markerRenderer = Scene.Make("marker", go.transform).AddComponent<MeshRenderer>();
		building.gasBuilding = houses[0];
		building.washBuilding = houses[1];
		building.customizeBuilding = houses[2];
		building.depotSign = sign;
		building.patch = patch;
		building.stopSituations = new List<StopSituation> { situation };
		DrivingScene.Set(building, "depotAnimal", animal);
	}

	void DepotObjects(Transform p)
	{
		Scene.Make("backbutton").AddComponent<DrivingGameBackButton>();
		DrivingScene.Set(GameObject.Find("backbutton").GetComponent<DrivingGameBackButton>(), "graphic", GameObject.Find("backbutton").AddComponent<MeshRenderer>());
		GameObject go = Scene.Make("depot", p);
		Camera driveOut = Scene.Make("driveoutcamera", go.transform).AddComponent<Camera>();
		driveOut.gameObject.AddComponent<AudioListener>();
		depot = go.AddComponent<Depot>();
		DrivingScene.Set(depot, "driveOutCamera", driveOut);
		DrivingScene.Set(depot, "situation", situation);
		DrivingScene.Set(depot, "patch", patch);
		DrivingScene.Set(depot, "roadColliderToDisable", Scene.Make("road", go.transform).AddComponent<BoxCollider>());
		DrivingScene.Set(depot, "washingButton", DrivingScene.Touchable("washing", go.transform, new Vector3(48f, 0f, 0f), Vector3.one).GetComponent<UnityInputDetectorBehaviour>());
		DrivingScene.Set(depot, "paintingButton", DrivingScene.Touchable("fuel", go.transform, new Vector3(52f, 0f, 0f), Vector3.one).GetComponent<UnityInputDetectorBehaviour>());
	}

	/// <summary>Moves the bus into the stop zone and runs until it has stopped there.</summary>
	void DriveIn()
	{
		s.Run(6);
		s.bus.transform.position = new Vector3(0f, 0f, 22f);
		s.Run(1);
		Assert.False(s.busScript.IsPlayerControlled());
		Assert.True(Scene.RunUntil(() => !s.busScript.IsAutoDriving(), 10f));
		Assert.InRange(s.bus.transform.position.z, 26f, 31f);
		s.Run(1.1f);
	}

	/// <summary>
	/// A new run (which forgets a drive-out asked for before) with the loader, the road built
	/// whenever "newdriving" loads, and that scene loaded.
	/// </summary>
	void Start(string name, bool isDepot)
	{
		DrivingScene.New();
		typeof(Depot).GetField("driveOutOnLoad", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Scene.LoaderScene();
		EngineHost.SetSceneBuilder("newdriving", () => Road(name, isDepot));
		Application.LoadLevel("newdriving");
		Scene.Run(3);
	}

	void Press(string button)
	{
		s.Tap(s.Screen(stopCamera, depot.transform.Find(button).position));
	}

	/// <summary>Leaves for a mini-game, comes back to the road and runs until the bus has driven out of the depot.</summary>
	void ComeBack()
	{
		Assert.True(Scene.FinishLoading());
		PandaBusLoader.LoadDrivingGame(false);
		Assert.True(Scene.RunUntil(() => Application.loadedLevelName == "newdriving" && patch.IsActivated(), 3f));
		Assert.True(Scene.RunUntil(() => !s.busScript.IsAutoDriving(), 10f));
		Assert.True(Scene.FinishLoading());
	}

	[Fact]
	public void AServiceBuildingShowsOneGameLoadsItWhenTheBusStopsAndShowsItAgainWhenTheRoadComesBack()
	{
		Start("servicepatch", false);
		int shown = System.Array.FindIndex(houses, r => r.enabled);
		MinigameType[] games = { MinigameType.Gas5, MinigameType.Washing4, MinigameType.Painting6 };
		StopSituation.SituationType[] types = { StopSituation.SituationType.Gas, StopSituation.SituationType.Washing, StopSituation.SituationType.Painting };
		Assert.Single(houses, r => r.enabled);
		Assert.Single(signs, r => r.enabled);
		Assert.True(signs[shown].enabled);
		Assert.Equal(types[shown], situation.GetSituationType());
		Assert.True(animal.animation.IsPlaying("waving"));

		DriveIn();
		Assert.Equal("servicepatch", SaveGame.Load("entered_servicedepot")["name"]);
		s.Run(0.3f);
		Assert.False(Loader.IsLoading());
		s.Run(0.2f);
		Assert.True(Loader.IsLoading());
		Assert.True(Scene.FinishLoading());
		Assert.Equal(PandaBusLoader.GetMinigameScene(games[shown]), Application.loadedLevelName);
		Assert.Equal(games[shown], SaveGame.Load("servicepatch_servicebuilding")["game"]);

		PandaBusLoader.LoadDrivingGame(false);
		Assert.True(Scene.RunUntil(() => Application.loadedLevelName == "newdriving" && patch.IsActivated(), 3f));
		Assert.True(houses[shown].enabled && signs[shown].enabled);
		Assert.Null(SaveGame.Load("servicepatch_servicebuilding"));
		Assert.Equal(types[shown], situation.GetSituationType());
		Assert.True(animal.animation.IsPlaying("waiting"));
		AudioSource bye = animal.transform.Find("byeSound").audio;
		Assert.False(bye.isPlaying);
		s.Run(2.1f);
		Assert.True(bye.isPlaying);
		Assert.True(Scene.FinishLoading());
	}

	[Fact]
	public void TheDepotsWashingButtonLoadsWashingAndWhenTheRoadComesBackTheBusDrivesOutAndDrivesOn()
	{
		Start("depotpatch", true);
		DriveIn();
		Assert.True(GameObject.Find("backbutton").renderer.enabled);
		Press("washing");
		Assert.Equal("minigameWashing4", Loader.GetCurrentScene());
		Assert.True(Scene.FinishLoading());
		Assert.Equal("minigameWashing4", Application.loadedLevelName);

		PandaBusLoader.LoadDrivingGame(false);
		Assert.True(Scene.RunUntil(() => Application.loadedLevelName == "newdriving" && patch.IsActivated(), 3f));
		s.Run(1);
		Assert.True(s.busScript.IsAutoDriving());
		Assert.Equal(-1f, s.bus.transform.forward.z, 2);
		Assert.True(depot.transform.Find("driveoutcamera").camera.enabled);
		Assert.False(s.rear.GetCamera().enabled);
		Assert.True(Scene.RunUntil(() => !s.busScript.IsAutoDriving(), 10f));
		Assert.InRange(s.bus.transform.position.z, 18f, 22f);
		Assert.False(depot.transform.Find("driveoutcamera").camera.enabled);
		Assert.True(s.rear.GetCamera().enabled);
		Assert.True(s.lever.transform.position.y < 100f);

		Assert.True(Scene.FinishLoading());
		s.Touch(1, s.Screen(s.gui, s.lever.transform.position + new Vector3(-1.5f, 0.2f, 0f)));
		s.Run(1);
		s.Touch(1, s.Screen(s.gui, s.lever.transform.position + new Vector3(0f, 1.5f, 0f)));
		s.Run(1f);
		Assert.True(s.bus.transform.position.z < 18f);
	}

	[Fact]
	public void AfterADriveOutTheNextStopKeepsTheBusAndItsCamera()
	{
		Start("depotpatch", true);
		DriveIn();
		Press("washing");
		ComeBack();
		s.bus.transform.position = new Vector3(0f, 0f, 10f);
		s.bus.transform.rotation = Quaternion.identity;
		DriveIn();
		Assert.False(s.busScript.IsPlayerControlled());
		Assert.False(s.rear.GetCamera().enabled);
		Assert.True(s.lever.transform.position.y > 100f);
	}

	[Fact]
	public void TheDepotsFuelButtonLoadsTheRefuelGameWhoseButtonsTakeTouches()
	{
		Start("depotpatch", true);
		RefuelTests refuel = new RefuelTests();
		EngineHost.SetSceneBuilder("minigameGas5", refuel.Build);
		DriveIn();
		Press("fuel");
		Assert.True(Scene.FinishLoading());
		Assert.Equal("minigameGas5", Application.loadedLevelName);
		Assert.True(Scene.RunUntil(() => refuel.Button("red").collider.enabled, 5f));
		s.Touch(0, s.Screen(refuel.camera, refuel.Button("red").position));
		s.Run(1f);
		Assert.True(refuel.bar.transform.Find("Gas").localScale.y > 0.2f);
	}
}
