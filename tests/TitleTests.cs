/*
 * Tests for the title scene, each rebuilding it with BuildTitle and then driving it with runs of
 * simulated time, taps, key presses and mouse holds. BuildTitle keeps the camera, bus, logo, play
 * button, overlay, promotion screen, promotion scene and lock window in fields for the tests and
 * HoldLock to check. Tests that expect a level load call Scene.LoaderScene first. The promotion
 * tests change or pause the CrossPromotionScript2 data to control what the screen shows.
 */
using UnityEngine;
using Xunit;

/// <summary>The title scene: the bus and the logo, the start button, the parents gate and the promotion screen.</summary>
public class TitleTests
{
	/// <summary>
	/// Set on each BuildTitle call, so a test must build the title before it or HoldLock reads
	/// them.
	/// </summary>
	Camera camera;
	GameObject bus;
	Transform logo;
	Transform playButton;
	MainScreenOverlay overlay;
	ScreenPromotionScript2 screen;
	GameObject promotionScene;
	Transform lockWindow;

	/// <summary>Builds "Intro" as the scene holds it, then lets it wake.</summary>
	void BuildTitle(bool withPromotionData = true)
	{
		camera = Scene.Camera();

		bus = Scene.Build("3D_ani_bus");
		Scene.Clips(bus, "idle", "happy", "itch", "sad", "thirsty")["idle"].wrapMode = WrapMode.Loop;
		bus.AddComponent<BusFace>();
		SplashBus splashBus = bus.AddComponent<SplashBus>();
		// The SplashBus target is at (2,0,0), the exact position the first test expects the bus to
		// hold after 3.5 seconds.
		splashBus.targetPos = Scene.Make("busTarget").transform;
		splashBus.targetPos.position = new Vector3(2f, 0f, 0f);
		Scene.Sound("SoundBusBrake", bus.transform).gameObject.AddComponent<AudioVolumeControl>();

		GameObject ui = Scene.Build("SplashUI");
		ui.AddComponent<SplashUI>();
		Scene.Sound("SoundLogo", ui.transform);
		Scene.Sound("SoundShowButton", ui.transform);
		logo = Scene.Make("LogoSprite", ui.transform).transform;
		logo.localScale = new Vector3(2f, 2f, 1f);
		playButton = Scene.Button("backbutton", ui.transform, new Vector3(0f, -2f, 0f)).transform;
		Scene.Sound("SoundStartButton", playButton);
		playButton.gameObject.AddComponent<StartButton>();

		GameObject overlayObject = Scene.Build("MainScreenOverlay");
		Scene.Clips(overlayObject, "overlay");
		overlay = overlayObject.AddComponent<MainScreenOverlay>();
		// The parents button is at (-5,3) and the Screen button at (5,3); both open the parents
		// gate in later tests, one leading to the parents page and the other to the promotion
		// slide-in.
		Scene.Sound("PopUpSound", Scene.Button("parentsbutton", overlayObject.transform, new Vector3(-5f, 3f, 0f)).transform);
		Scene.Button("Screen", overlayObject.transform, new Vector3(5f, 3f, 0f));

		GameObject screenObject = Scene.Build("PromotionScreen");
		Scene.Clips(screenObject, "screen");
		screen = screenObject.AddComponent<ScreenPromotionScript2>();
		Scene.Make("PromotionalImage", screenObject.transform).AddComponent<TexturePlane>().renderer.enabled = false;
		GameObject loading = Scene.Make("LoadingImage", screenObject.transform);
		loading.AddComponent<MeshRenderer>();
		tk2dSpriteAnimation spinner = new tk2dSpriteAnimation();
		spinner.clips = new[] { new tk2dSpriteAnimationClip("spin", 10f, tk2dSpriteAnimationClip.WrapMode.Loop, 0, 1) };
		loading.AddComponent<tk2dAnimatedSprite>().anim = spinner;
		Scene.Sound("PopUpSound", screenObject.transform);
		Scene.Make("text", screenObject.transform).AddComponent<tk2dTextMesh>();

		promotionScene = Scene.Build("PromotionScene");
		promotionScene.AddComponent<PromotionScene>();
		Scene.Clips(promotionScene, "crosspromotionslidein");

		GameObject parentLock = Scene.Build("ParentLock");
		lockWindow = Scene.Make("window", parentLock.transform).transform;
		Scene.Button("lock", lockWindow, new Vector3(0f, 2f, -1f));
		Scene.Make("title", lockWindow).AddComponent<tk2dTextMesh>();
		Scene.Make("hint", lockWindow).AddComponent<tk2dTextMesh>();
		parentLock.AddComponent<ParentLock>();

		GameObject promotion = Scene.Build("CrossPromotion");
		CrossPromotionScript2 data = promotion.AddComponent<CrossPromotionScript2>();
		// Setting promotionData to crosspromotion/none is how the last test builds a title with no
		// promotion image; otherwise the component keeps its own value.
		if (!withPromotionData)
		{
			data.promotionData = "crosspromotion/none";
		}

		// Each root is switched on only after every root is built and filled, so all components
		// and children exist when they are activated.
		foreach (GameObject go in new[] { bus, ui, overlayObject, screenObject, promotionScene, parentLock, promotion })
		{
			go.SetActive(true);
		}
	}

	[Fact]
	public void TheBusArrivesTheLogoAndPlayButtonPopAndStartLoadsTheDrivingGameOnce()
	{
		Scene.New();
		Scene.LoaderScene();
		BuildTitle();
		Scene.Run(1);
		Assert.Contains(Object.FindObjectsOfType(typeof(AudioSource)), s => ((AudioSource)s).clip != null && ((AudioSource)s).clip.name == "title" && ((AudioSource)s).isPlaying);

		// By 3.5 seconds the bus is idle at (2,0,0), the logo is back at its built scale and the
		// button at scale one, while the overlay and promotion screen animate.
		Scene.Run(3.5f);
		Assert.Equal(new Vector3(2f, 0f, 0f), bus.transform.position);
		Assert.Equal(BusState.idle, bus.GetComponent<BusFace>().State);
		Assert.True(bus.animation.IsPlaying("idle"));
		Assert.Equal(new Vector3(2f, 2f, 1f), logo.localScale);
		Assert.Equal(Vector3.one, playButton.localScale);
		Assert.True(overlay.animation.isPlaying);
		Assert.True(screen.IsLoaded() && screen.animation.isPlaying);

		// After two quick taps the start sound plays, the button's collider is off, and the log
		// shows the loader level loaded additively just once.
		Scene.Tap(camera, playButton.position);
		Scene.Tap(camera, playButton.position);
		Assert.True(playButton.Find("SoundStartButton").audio.isPlaying);
		Assert.False(playButton.collider.enabled);
		Assert.True(Scene.FinishLoading());
		Assert.Equal("newdriving", Application.loadedLevelName);
		Assert.Single(EngineHost.log.FindAll(line => line == "Loaded level loader (additive)"));
	}

	[Fact]
	public void MutedSettingsSilenceSoundAndMusicAndEscapeQuits()
	{
		Scene.New();
		BusOverlayConnector connector = new BusOverlayConnector();
		connector.SetSoundEnabled(false);
		connector.SetMusicEnabled(false);
		try
		{
			BuildTitle();
			Scene.Run(1);
			Assert.Equal(0f, AudioVolumeControl.getSoundVolume());
			Assert.Equal(0f, AudioVolumeControl.getMusicVolume());

			// Escape held down must not quit; quitting is expected only after the key is released.
			EngineHost.SetKey(KeyCode.Escape, true);
			Scene.Run(1);
			Assert.False(EngineHost.quit);
			EngineHost.SetKey(KeyCode.Escape, false);
			Scene.Run(1);
			Assert.True(EngineHost.quit);
		}
		finally
		{
			// Restores the settings and static volumes so later tests start unmuted, even when an
			// assertion above fails.
			connector.SetSoundEnabled(true);
			connector.SetMusicEnabled(true);
			AudioVolumeControl.SetSoundVolume(1f);
			AudioVolumeControl.SetMusicVolume(1f);
		}
	}

	/// <summary>
	/// Presses the mouse on the lock button's screen point, keeps it down for the given seconds,
	/// then releases and runs once more so the release is seen. The gate tests pass with 3.1
	/// seconds and fail with 1.
	/// </summary>
	void HoldLock(float seconds)
	{
		Vector3 screenPoint = camera.WorldToScreenPoint(lockWindow.Find("lock").position);
		EngineHost.SetMouse(screenPoint, true);
		Scene.Run(seconds);
		EngineHost.SetMouse(screenPoint, false);
		Scene.Run(1);
	}

	[Fact]
	public void PassingTheGateFromTheParentsButtonLoadsTheParentsPageAndFailingItDoesNothing()
	{
		Scene.New();
		Scene.LoaderScene();
		BuildTitle();
		Scene.Run(3.5f);

		Scene.Tap(camera, overlay.transform.Find("parentsbutton").position);
		Assert.True(lockWindow.gameObject.activeSelf);
		Assert.Equal("For parents", lockWindow.Find("title").GetComponent<tk2dTextMesh>().text);
		// A 1 second hold, a tap, then 3.1 seconds of waiting must all leave the window open,
		// nothing loading and no slide-in.
		HoldLock(1f);
		Scene.Tap(camera, lockWindow.Find("lock").position);
		Scene.Run(3.1f);
		Assert.True(lockWindow.gameObject.activeSelf);
		Assert.False(Loader.IsLoading());
		Assert.False(promotionScene.animation.isPlaying);

		// A 3.1 second hold closes the window and sends the loader to parentspage, still without
		// the slide-in.
		HoldLock(3.1f);
		Assert.False(lockWindow.gameObject.activeSelf);
		Assert.Equal("parentspage", Loader.GetCurrentScene());
		Assert.False(promotionScene.animation.isPlaying);
		Assert.True(Scene.FinishLoading());
	}

	[Fact]
	public void PassingTheGateFromTheForParentsButtonLoadsTheParentsPage()
	{
		Scene.New();
		Scene.LoaderScene();
		BuildTitle();
		Transform button = Scene.Button("forparents", null, new Vector3(5f, -3f, 0f)).transform;
		button.gameObject.AddComponent<ForParentsButton>();
		Scene.Run(3.5f);

		Scene.Tap(camera, button.position);
		HoldLock(3.1f);

		Assert.False(lockWindow.gameObject.activeSelf);
		Assert.Equal("parentspage", Loader.GetCurrentScene());
		Assert.True(Scene.FinishLoading());
	}

	[Fact]
	public void PassingTheGateFromThePromotionScreenSlidesThePromotionIn()
	{
		Scene.New();
		BuildTitle();
		Scene.Run(3.5f);

		Scene.Tap(camera, overlay.transform.Find("Screen").position);
		HoldLock(3.1f);

		Assert.True(promotionScene.animation.IsPlaying("crosspromotionslidein"));
		Assert.False(Loader.IsLoading());
	}

	[Fact]
	public void ThePromotionScreenShowsTheLoadedImageAndTheSystemLanguagesText()
	{
		Scene.New();
		// The language is set before the build, so the screen picks the German text Mehr Apps.
		EngineHost.systemLanguage = SystemLanguage.German;
		BuildTitle();
		CrossPromotionScript2 data = Object.FindObjectOfType<CrossPromotionScript2>();
		// With the data component disabled, the screen stays unloaded and the image has no texture
		// after 4 seconds. Once the component is re-enabled, Scene.Run(2) is enough for the screen
		// to load, enable the image and show the very texture the component returns.
		data.enabled = false;
		Renderer image = screen.transform.Find("PromotionalImage").renderer;

		Scene.Run(4f);
		Assert.False(screen.IsLoaded());
		Assert.Null(image.sharedMaterial.mainTexture);

		data.enabled = true;
		Scene.Run(2);
		Assert.True(screen.IsLoaded() && image.enabled);
		Assert.Same(data.GetPromotionalTexture(), image.sharedMaterial.mainTexture);
		Assert.Equal("Mehr Apps", screen.transform.Find("text").GetComponent<tk2dTextMesh>().text);
	}

	[Fact]
	public void WithNoPromotionImageThePromotionScreenIsGone()
	{
		Scene.New();
		BuildTitle(false);
		Scene.Run(2);
		// screen == null uses Unity's overloaded equality, which is true once the component or its
		// object has been destroyed.
		Assert.True(screen == null);
	}
}
