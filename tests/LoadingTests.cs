/*
 * Tests scene changes through PandaBusLoader and LoaderSplash, the loader overlay, the back button
 * and the minigame test button. Minigame start, finish and cancel counts are read back from
 * PlayerPrefs. Scene.LoaderScene prepares the loader before a test loads anything.
 * EngineHost.SetSceneBuilder registers code that fills a named scene when it loads. EngineHost.log
 * records lines such as "Loaded level X", so a test can check the exact order of loads.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Scene loads through PandaBusLoader and the loader overlays, with the minigame statistics.</summary>
public class LoadingTests
{
	/// <summary>
	/// Keeps only the level-load lines of the host log, in order. Callers clear the log first so
	/// that earlier loads are left out.
	/// </summary>
	static List<string> Levels()
	{
		return EngineHost.log.FindAll(line => line.StartsWith("Loaded level"));
	}

	[Fact]
	public void LeavingAMinigameForTheDrivingGamePassesThroughTheLoaderAndCountsItFinished()
	{
		Scene.New();
		Scene.LoaderScene();
		// The test enters the minigame first, so that leaving it for the driving game counts as
		// finishing it.
		PandaBusLoader.LoadMinigame(MinigameType.Gas5);
		Assert.True(Scene.FinishLoading());
		Assert.Equal("minigameGas5", Application.loadedLevelName);
		// Taking the starting count as a baseline lets the check below expect exactly one more,
		// whatever was stored before.
		int finished = PlayerPrefs.GetInt("minigameGas5.finished");
		List<bool> raised = new List<bool>();
		PandaBusLoader.OnLoad handler = isDrivingGame => raised.Add(isDrivingGame);
		PandaBusLoader.onLoad += handler;
		EngineHost.log.Clear();

		PandaBusLoader.LoadDrivingGame(false);
		// The handler is removed before anything is asserted, so onLoad must have fired during the
		// LoadDrivingGame call itself.
		PandaBusLoader.onLoad -= handler;

		Assert.Equal(new[] { true }, raised);
		// Right after the call the load is still in progress, with newdriving as its target.
		Assert.True(Loader.IsLoading());
		Assert.Equal("newdriving", Loader.GetCurrentScene());
		Assert.True(Scene.FinishLoading());
		// The additive loader overlay comes first, then the empty scene, then the target.
		Assert.Equal(new[] { "Loaded level loader (additive)", "Loaded level empty", "Loaded level newdriving" }, Levels());
		Assert.Equal("newdriving", Application.loadedLevelName);
		Assert.Equal(finished + 1, PlayerPrefs.GetInt("minigameGas5.finished"));
	}

	[Fact]
	public void AMinigameStartIsCountedAndTheBackButtonCountsACancel()
	{
		Scene.New();
		Scene.LoaderScene();
		// When minigameGas5 loads, its builder adds a BackButton.
		EngineHost.SetSceneBuilder("minigameGas5", () => Scene.Make("back").AddComponent<BackButton>());

		PandaBusLoader.LoadMinigame(MinigameType.Gas5);
		// The start is counted as soon as the load is requested, before the scene finishes
		// loading.
		Assert.Equal(1, PlayerPrefs.GetInt("minigameGas5.started"));
		Assert.True(Scene.FinishLoading());
		// Escape is pressed for one frame and released for one, and a cancel is counted instead of
		// a finish.
		EngineHost.SetKey(KeyCode.Escape, true);
		Scene.Run(1);
		EngineHost.SetKey(KeyCode.Escape, false);
		Scene.Run(1);

		Assert.Equal(1, PlayerPrefs.GetInt("minigameGas5.cancelled"));
		Assert.Equal(0, PlayerPrefs.GetInt("minigameGas5.finished"));
		Assert.True(MinigameStatistics.GetInstance().IsGameCancelled());
		Assert.True(Scene.FinishLoading());
		Assert.Equal("newdriving", Application.loadedLevelName);
	}

	[Fact]
	public void TheOverlayStaysUpWhileATextureLoaderIsBusy()
	{
		Scene.New();
		Scene.LoaderScene();
		tk2dTextureLoader atlas = null;
		EngineHost.SetSceneBuilder("newdriving", () => atlas = Scene.Make("atlas").AddComponent<tk2dTextureLoader>());
		// Reset so that the wait below ends only on an atlas made by the newdriving load.
		atlas = null;
		PandaBusLoader.LoadDrivingGame(false);
		Assert.True(Scene.RunUntil(() => atlas != null, 5f));
		// With -1 the texture loader never finishes; five seconds later the overlay must still be
		// up.
		atlas.framesToLoad = -1;

		Scene.Run(5f);
		Assert.True(Loader.IsLoading());
		Assert.NotNull(GameObject.Find("loader"));

		// 0 frames left lets the loader finish, and the overlay go with it.
		atlas.framesToLoad = 0;
		Assert.True(Scene.FinishLoading());
	}

	[Fact]
	public void LoaderSplashReachesItsTargetAndGoesTellingItsListenerOnceTheTextureLoaderIsDone()
	{
		Scene.New();
		Scene.LoaderScene(true);
		// The Intro scene holds a texture loader that needs 10 frames.
		EngineHost.SetSceneBuilder("Intro", () => Scene.Make("atlas").AddComponent<tk2dTextureLoader>().framesToLoad = 10);
		Recorder listener = Scene.Make("listener").AddComponent<Recorder>();
		// Kept across the scene change so it is still there to get the completion message.
		Object.DontDestroyOnLoad(listener.gameObject);
		EngineHost.log.Clear();

		LoaderSplash.LoadScene("Intro");
		Assert.True(Scene.RunUntil(() => GameObject.Find("loader") != null, 1f));
		// The listener can only be added once the overlay object named "loader" exists.
		GameObject.Find("loader").GetComponent<LoaderSplash>().AddEventListener(listener.gameObject);

		Assert.True(Scene.RunUntil(() => Application.loadedLevelName == "Intro", 5f));
		Assert.True(Scene.RunUntil(() => GameObject.Find("loader") == null, 5f));
		Assert.Equal(new[] { "Loaded level loader (additive)", "Loaded level empty", "Loaded level Intro" }, Levels());
		// The listener is told exactly once, after Intro has loaded and the overlay has gone.
		Assert.Equal(new[] { "OnLoadSequenceComplete" }, listener.messages);
	}

	[Fact]
	public void MinigameTestButtonShowsItsMinigameAndLoadsItOnTouch()
	{
		Scene.New();
		Scene.LoaderScene();
		Camera camera = Scene.Camera();
		GameObject button = Scene.Build("button");
		button.AddComponent<BoxCollider>();
		button.AddComponent<UnityInputDetectorBehaviour>();
		tk2dTextMesh text = button.AddComponent<tk2dTextMesh>();
		button.AddComponent<MinigameTestButton>().minigame = MinigameType.Washing4;
		button.SetActive(true);
		Scene.Run(1);
		// After one frame the label shows the minigame's name without the "minigame" prefix.
		Assert.Equal("Washing4", text.text);

		Scene.Tap(camera, Vector3.zero);

		// The tap starts a load of the scene named "minigame" plus that name.
		Assert.Equal("minigameWashing4", Loader.GetCurrentScene());
	}
}
