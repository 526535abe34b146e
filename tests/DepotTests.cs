/*
 * Tests that load the "newdriving" scene through the loader with Road as its builder. Road builds
 * the driving scene, two seats, the seating game, an animal pool and one patch with a stop zone
 * holding either a service building or a depot, then saves "patchglobal" so the patch is restored.
 * Start must run first in each test: it resets the run, installs the builder and loads the scene.
 * DriveIn then drives the bus into a zone with the lever, and the tests follow the load into a
 * mini-game and back, checking saves, cameras, buttons, the bus and its passenger. Road runs again
 * on each load, so the fields always refer to the newest objects.
 */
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
	/// <summary>
	/// All set by Road. Houses, signs and animal are filled only for a service building; depot and
	/// nextZone are filled only for the depot.
	/// </summary>
	DrivingScene s;
	Patch patch;
	StopSituation situation;
	Depot depot;
	Camera stopCamera;
	Renderer[] houses, signs;
	DepotAnimal animal;
	Seat[] seats;
	StopSituation nextZone;

	/// <summary>
	/// The driving scene with two seats, the seating game and a pool of animals, and one patch
	/// holding a stop zone ahead of the bus (drive-in point at z 22, stop point at z 28, a fixed
	/// stop camera off the road; the depot's patch has a second zone behind the start, facing
	/// back), restored in place by the "patchglobal" save as DrivingGame's first Update does when
	/// the scene comes back.
	/// </summary>
	void Road(string name, bool isDepot)
	{
		s = DrivingScene.Build();
		seats = new Seat[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject seat = Scene.Make("seat" + i, s.bus.transform);
			seats[i] = seat.AddComponent<Seat>();
			// Seat ids are 0 and 1. The trip test saves its passenger into seat 1.
			DrivingScene.Set(seats[i], "id", i);
			DrivingScene.Set(seats[i], "seatingPoint", Scene.Make("point", seat.transform).transform);
			seats[i].clickArea = seat.AddComponent<UnityInputDetectorBehaviour>();
		}
		Camera seating = Scene.Make("seatingcamera", s.bus.transform).AddComponent<Camera>();
		seating.gameObject.AddComponent<AudioListener>();
		s.busScript.seatingCamera = seating.gameObject.AddComponent<SeatingCamera>();
		// The drag area goes on the "insideitems" layer before the bus script gets it.
		BoxCollider dragArea = Scene.Make("dragarea", s.bus.transform).AddComponent<BoxCollider>();
		dragArea.gameObject.layer = LayerMask.NameToLayer("insideitems");
		DrivingScene.Set(s.busScript, "seatingGameDragArea", dragArea);
		Scene.Make("seatinggame").AddComponent<Minigame1Seating>();
		DrivingGameAnimalPool pool = Scene.Make("animalpool").AddComponent<DrivingGameAnimalPool>();
		// The pool holds one animal prefab, with one instance made up front.
		DrivingScene.Set(pool, "prefabs", new[] { BusStopTests.Animal(Scene.Build("prefabs").transform) });
		DrivingScene.Set(pool, "preAllocate", 1);
		// The scene starts before the patch exists. The patch is built and then switched on only
		// after the save.
		s.Start();
		patch = BusStopTests.Road(name);
		Transform p = patch.transform;
		GameObject zone = Scene.Make("stop", p);
		zone.transform.position = new Vector3(0f, 0f, 25f);
		situation = BusStopTests.Zone(zone, StopSituation.SituationType.Normal);
		situation.cameras[0].lookAtBus = false;
		stopCamera = situation.cameras[0].camera;
		// A fixed orthographic camera off to the side. Press uses it to find the depot buttons at
		// x 48 and 52.
		stopCamera.transform.position = new Vector3(50f, 0f, -10f);
		stopCamera.orthographic = true;
		// Only the depot keeps the stop camera on after the stop.
		situation.keepCameraOn = isDepot;
		if (isDepot)
		{
			GameObject back = Scene.Make("next", p);
			// The second zone sits behind the start at z -15, turned 180 degrees so it faces back,
			// the way a driving-out bus travels.
			back.transform.position = new Vector3(0f, 0f, -15f);
			back.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
			nextZone = BusStopTests.Zone(back, StopSituation.SituationType.Normal);
			DepotObjects(p);
		}
		else
		{
			BuildingObjects(p);
		}
		Hashtable data = new Hashtable();
		// The patch is saved as both the current patch and active patch 0, at z -4 facing forward
		// on entry 0.
		data["currentpatch"] = data["activepatch0"] = name;
		data["activepatch0position"] = new Vector3(0f, 0f, -4f);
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
		// The index order gas, washing, painting matches the games and types arrays in the
		// service-building test.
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
			// Each sound becomes a child named after its field. The test later finds byeSound by
			// that name.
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
		// The back button is made at the scene root, outside the patch.
		GameObject backButton = Scene.Make("backbutton");
		DrivingScene.Set(backButton.AddComponent<DrivingGameBackButton>(), "graphic", backButton.AddComponent<MeshRenderer>());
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

	/// <summary>Grabs the lever and pushes it all the way.</summary>
	void Push()
	{
		Vector3 lever = s.lever.transform.position;
		// Finger 1 grabs left of the lever and drags up, and each touch is held for one step.
		s.Touch(1, s.Screen(s.gui, lever + new Vector3(-1.5f, 0.2f, 0f)));
		s.Run(1);
		s.Touch(1, s.Screen(s.gui, lever + new Vector3(0f, 1.5f, 0f)));
		s.Run(1);
	}

	/// <summary>Drives into the zone with the lever, pulls it back and runs until the bus has stopped there.</summary>
	void DriveIn(StopSituation zone)
	{
		bool stopped = false;
		zone.onBusStopped += z => stopped = true;
		Vector3 lever = s.lever.transform.position;
		Push();
		// Runs up to 600 steps until the bus is inside this zone.
		for (int i = 0; i < 600 && !(StopSituation.BusIsInsideAny() && StopSituation.GetWhereBusIs() == zone); i++)
		{
			s.Run(1);
		}
		// Pulls the lever back, then lifts the finger, so the bus goes over to the zone's own
		// driving.
		s.Touch(1, s.Screen(s.gui, lever + new Vector3(-1.5f, -0.5f, 0f)));
		s.Run(1);
		s.Lift(1);
		s.Run(1);
		Assert.False(s.busScript.IsPlayerControlled());
		Assert.True(Scene.RunUntil(() => stopped, 10f));
		// The bus must come to rest within 1 unit of the zone's stop position.
		Assert.True(Vector3.Distance(zone.GetStopPosition(), s.bus.transform.position) < 1f);
	}

	/// <summary>
	/// A new run (which forgets a drive-out asked for before) with the
	/// loader, the road built whenever "newdriving" loads, and that scene loaded. The trip's run
	/// has the seed with which the building draws the refuel game, and a passenger in seat 1.
	/// </summary>
	void Start(string name, bool isDepot, bool trip = false)
	{
		DrivingScene.New();
		// The flag is static and would otherwise carry over from an earlier test, so it is cleared
		// through reflection.
		typeof(Depot).GetField("driveOutOnLoad", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		if (trip)
		{
			EngineHost.randomSeed = 1;
			// Saves a passenger for seat 1 as "animal0", with type 0 and group 0.
			Hashtable passenger = new Hashtable();
			passenger["seat"] = 1;
			passenger["type"] = 0;
			passenger["group"] = 0;
			SaveGame.Save("animal0", passenger);
		}
		Scene.LoaderScene();
		EngineHost.SetSceneBuilder("newdriving", () => Road(name, isDepot));
		Application.LoadLevel("newdriving");
		Scene.Run(3);
	}

	void Press(string button)
	{
		// Taps the button's screen point as seen through the stop camera.
		s.Tap(s.Screen(stopCamera, depot.transform.Find(button).position));
	}

	/// <summary>Leaves for a mini-game, comes back to the road and runs until the bus has driven out of the depot.</summary>
	void ComeBack()
	{
		Assert.True(Scene.FinishLoading());
		PandaBusLoader.LoadDrivingGame(false);
		// Waits until the road is back and the bus has stopped driving out by itself.
		Assert.True(Scene.RunUntil(() => Application.loadedLevelName == "newdriving" && patch.IsActivated(), 3f));
		Assert.True(Scene.RunUntil(() => !s.busScript.IsAutoDriving(), 10f));
		Assert.True(Scene.FinishLoading());
	}

	[Fact]
	public void AServiceBuildingShowsOneGameLoadsItWhenTheBusStopsAndShowsItAgainWhenTheRoadComesBack()
	{
		Start("servicepatch", false);
		// The one house shown picks the game, the sign and the zone type that the test checks.
		int shown = System.Array.FindIndex(houses, r => r.enabled);
		MinigameType[] games = { MinigameType.Gas5, MinigameType.Washing4, MinigameType.Painting6 };
		StopSituation.SituationType[] types = { StopSituation.SituationType.Gas, StopSituation.SituationType.Washing, StopSituation.SituationType.Painting };
		Assert.Single(houses, r => r.enabled);
		Assert.Single(signs, r => r.enabled);
		Assert.True(signs[shown].enabled);
		Assert.Equal(types[shown], situation.GetSituationType());
		Assert.True(animal.animation.IsPlaying("waving"));

		DriveIn(situation);
		// Driving in writes the patch name under "entered_servicedepot".
		Assert.Equal("servicepatch", SaveGame.Load("entered_servicedepot")["name"]);
		// Loading begins between 0.3 and 0.55 s after the stop, with no button pressed.
		s.Run(0.3f);
		Assert.False(Loader.IsLoading());
		s.Run(0.25f);
		Assert.True(Loader.IsLoading());
		Assert.True(Scene.FinishLoading());
		Assert.Equal(PandaBusLoader.GetMinigameScene(games[shown]), Application.loadedLevelName);
		// The chosen game is saved under the patch's service-building key while the mini-game
		// runs.
		Assert.Equal(games[shown], SaveGame.Load("servicepatch_servicebuilding")["game"]);

		PandaBusLoader.LoadDrivingGame(false);
		Assert.True(Scene.RunUntil(() => Application.loadedLevelName == "newdriving" && patch.IsActivated(), 3f));
		// On return the same house and sign show, the saved choice is gone, and the animal
		// switches from waving to waiting. It says bye after about 2.1 s.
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
		DriveIn(situation);
		Assert.True(GameObject.Find("backbutton").renderer.enabled);
		Press("washing");
		// Pressing the button sets the loader's current scene at once.
		Assert.Equal("minigameWashing4", Loader.GetCurrentScene());
		Assert.True(Scene.FinishLoading());
		Assert.Equal("minigameWashing4", Application.loadedLevelName);

		PandaBusLoader.LoadDrivingGame(false);
		Assert.True(Scene.RunUntil(() => Application.loadedLevelName == "newdriving" && patch.IsActivated(), 3f));
		s.Run(1);
		Assert.True(s.busScript.IsAutoDriving());
		// On return the bus drives out by itself facing back, seen through the depot's drive-out
		// camera while the rear camera is off.
		Assert.Equal(-1f, s.bus.transform.forward.z, 2);
		Assert.True(depot.transform.Find("driveoutcamera").camera.enabled);
		Assert.False(s.rear.GetCamera().enabled);
		Assert.True(Scene.RunUntil(() => !s.busScript.IsAutoDriving(), 10f));
		Vector3 driven = s.bus.transform.position;
		// The drive-out ends between z 20 and 24, which hands back the rear camera and the lever.
		Assert.InRange(driven.z, 20f, 24f);
		Assert.False(depot.transform.Find("driveoutcamera").camera.enabled);
		Assert.True(s.rear.GetCamera().enabled);
		Assert.True(s.lever.transform.position.y < 100f);

		Assert.True(Scene.FinishLoading());
		Push();
		s.Run(1f);
		// Pushing the lever moves the bus more than 1 unit toward lower z, the way it now faces.
		Assert.True(s.bus.transform.position.z < driven.z - 1f);
	}

	[Fact]
	public void AfterADriveOutTheNextStopKeepsTheBusAndItsCamera()
	{
		Start("depotpatch", true);
		DriveIn(situation);
		Press("washing");
		ComeBack();
		// Moves the bus to z -8, ahead of the backward-facing zone at -15.
		s.bus.transform.position = new Vector3(0f, 0f, -8f);
		DriveIn(nextZone);
		// Unlike the drive-out, the stop at the next zone keeps the bus, its stop camera and the
		// lever, with the lever above y 100 rather than below it.
		Assert.False(s.busScript.IsPlayerControlled());
		Assert.False(s.rear.GetCamera().enabled);
		Assert.True(s.lever.transform.position.y > 100f);
	}

	[Fact]
	public void TheDepotsFuelButtonLoadsTheRefuelGameWhoseButtonsTakeTouches()
	{
		Start("depotpatch", true);
		RefuelTests refuel = new RefuelTests();
		// Loading "minigameGas5" builds the refuel scene from RefuelTests.
		EngineHost.SetSceneBuilder("minigameGas5", refuel.Build);
		DriveIn(situation);
		Press("fuel");
		Assert.True(Scene.FinishLoading());
		Assert.Equal("minigameGas5", Application.loadedLevelName);
		// The refuel buttons take touches only once their colliders are on.
		Assert.True(Scene.RunUntil(() => refuel.Button("red").collider.enabled, 5f));
		s.Touch(0, s.Screen(refuel.camera, refuel.Button("red").position));
		s.Run(1f);
		Assert.True(refuel.bar.transform.Find("Gas").localScale.y > 0.2f);
	}

	[Fact]
	public void TheTripFromAServiceBuildingThroughTheRefuelGameComesBackToTheSameRoadBusAndPassenger()
	{
		Start("servicepatch", false, true);
		RefuelTests refuel = new RefuelTests();
		EngineHost.SetSceneBuilder("minigameGas5", refuel.Build);
		Assert.NotNull(seats[1].GetAnimal());
		Vector3 road = patch.transform.position;
		DriveIn(situation);
		Vector3 stopped = s.bus.transform.position;
		// The service building loads its game by itself within 1 s of the stop.
		Assert.True(Scene.RunUntil(() => Loader.IsLoading(), 1f));
		Assert.True(Scene.FinishLoading());
		Assert.Equal("minigameGas5", Application.loadedLevelName);
		Assert.True(Scene.RunUntil(() => refuel.Button("red").collider.enabled, 5f));
		s.Touch(0, s.Screen(refuel.camera, refuel.Button("red").position));
		// Holding the red button for 2.5 s fills the bar. Lifting the finger then brings the road
		// back with no call from the test.
		s.Run(2.5f);
		Assert.True(refuel.bar.IsFull);
		s.Lift(0);
		s.Run(1);

		Assert.True(Scene.RunUntil(() => Application.loadedLevelName == "newdriving" && patch.IsActivated(), 8f));
		Assert.True(Scene.FinishLoading());
		// The patch is restored at the same position, the bus is within 0.1 of where it stopped,
		// and the seat 1 passenger is back in the bus.
		Assert.Equal(road, patch.transform.position);
		Assert.True(Vector3.Distance(stopped, s.bus.transform.position) < 0.1f);
		Assert.NotNull(seats[1].GetAnimal());
		Assert.Equal(DrivingGameAnimal.State.InBus, seats[1].GetAnimal().GetState());
		Push();
		s.Run(1f);
		// Pushing the lever now moves the bus forward, toward higher z.
		Assert.True(s.bus.transform.position.z > stopped.z + 1f);
	}
}
