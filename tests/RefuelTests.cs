/*
 * Drives the refuel minigame end to end through hand-built scene objects, simulated mouse presses
 * and frame stepping. Build puts the whole hierarchy under an inactive root and activates it last,
 * so every component wakes with its fields already set. The fields it keeps let the tests reach
 * the bus, face, gauge, gas fill and pipe afterwards. BuildAndPlugIn wraps Build for tests that
 * skip the loader, while Button and Hold turn a colour name into a press at that button's screen
 * point. Each test starts with Scene.New, so state from an earlier test does not carry over.
 */
using UnityEngine;
using Xunit;

/// <summary>The refuel minigame: the bus drives to the pump, a fuel is chosen and held until the tank is full.</summary>
public class RefuelTests
{
	internal Camera camera;
	Transform bus;
	BusFace face;
	internal LevelBar bar;
	Transform gas;
	Animation pipe;
	Transform root;

	/// <summary>Builds "minigameGas5" as the scene holds it: the bus, the gauge, the pump with its pipe and three buttons.</summary>
	internal void Build()
	{
		// Hold and the tests map world points to the screen through this camera, which
		// Scene.Camera places at z = -10 looking down +z and tags as the main camera.
		camera = Scene.Camera();
		// Build, not Make, leaves the root inactive, so nothing under it wakes until the SetActive
		// at the end.
		root = Scene.Build("Minigame5").transform;
		// The test waits for the bus to reach this point at x = 3, starting from x = -10.
		Scene.Make("pump_point", root).transform.position = new Vector3(3f, 0f, 0f);
		Scene.Sound("SoundApplaud", root, 1f);
		// The tests find these objects by path (FX/Confitti/left, SoundApplaud, GasPump/yellow),
		// so renaming any of them breaks the asserts.
		Transform confetti = Scene.Make("Confitti", Scene.Make("FX", root).transform).transform;
		Scene.Make("left", confetti).AddComponent<ParticleSystem>();
		Scene.Make("right", confetti).AddComponent<ParticleSystem>();

		bus = Scene.Make("EmptyBus", root).transform;
		bus.position = new Vector3(-10f, 0f, 0f);
		Scene.Make("3D_bus_outside", bus).AddComponent<MeshRenderer>();
		GameObject faceObject = Scene.Make("3D_ani_bus", bus);
		Scene.Clips(faceObject, "idle", "happy", "sad");
		face = faceObject.AddComponent<BusFace>();
		bus.gameObject.AddComponent<EmptyBus>();

		GameObject barObject = Scene.Make("LevelBar", root);
		gas = Scene.Make("Gas", barObject.transform).transform;
		// The tests read gas.localScale.y as the tank level, starting from 0 and about 1 when
		// full.
		gas.localScale = new Vector3(1f, 0f, 1f);
		Scene.Make("3D_ani_gas_add", barObject.transform);
		Scene.Sound("SoundFill", barObject.transform, 1f);
		Scene.Make("Bubbles", barObject.transform).AddComponent<ParticleSystem>();
		bar = barObject.AddComponent<LevelBar>();
		// The level ranges asserted later assume this 2 second value.
		bar.timeToFill = 2f;

		Transform pump = Scene.Make("GasPump", root).transform;
		pump.position = new Vector3(0f, 0f, 2f);
		// Scene.Clips returns the Animation, so pipe holds the component whose pipe_in, pipe_close
		// and pipe_out clips the tests poll.
		pipe = Scene.Clips(Scene.Make("Pipe", pump).gameObject, "pipe_in", "gasoline", "pipe_open", "pipe_close", "pipe_out");
		pipe.gameObject.AddComponent<Pipe>();
		Scene.Sound("SoundPlug", pump, 1f);
		Scene.Sound("SoundUnplug", pump, 1f);
		GasButton.ColorID[] colours = { GasButton.ColorID.red, GasButton.ColorID.yellow, GasButton.ColorID.green };
		for (int i = 0; i < colours.Length; i++)
		{
			GameObject button = Scene.Make(colours[i].ToString(), pump);
			// The x position is 2 * i - 2, so for i = 0, 1, 2 red sits at -2, yellow at 0 and
			// green at 2, all at y = -3; each object is named after its enum value, which is what
			// Button looks up.
			button.transform.position = new Vector3(2f * i - 2f, -3f, 0f);
			button.AddComponent<BoxCollider>();
			button.AddComponent<MeshRenderer>();
			// The sliding-off test relies on moves being reported while the mouse stays down.
			button.AddComponent<UnityInputDetectorBehaviour>().detectMove = true;
			Scene.Sound("SoundButton", button.transform, 1f);
			GasButton gasButton = button.AddComponent<GasButton>();
			gasButton.colorID = colours[i];
			// The tests treat an _AddColor of Color.white as a lit button and Color.black as an
			// unlit one.
			gasButton.brightColor = Color.white;
		}
		pump.gameObject.AddComponent<GasPump>();
		root.gameObject.AddComponent<Minigame5Game>();
		root.gameObject.SetActive(true);
	}

	/// <summary>The scene built straight, run until the pipe is in and the buttons take touches.</summary>
	void BuildAndPlugIn()
	{
		Scene.New();
		Build();
		Scene.Run(1);
		// The red collider turning on within 5 s is the sign that the pipe is in and presses will
		// count.
		Assert.True(Scene.RunUntil(() => Button("red").collider.enabled, 5f));
	}

	internal Transform Button(string colour)
	{
		// For example, Button("yellow") resolves GasPump/yellow under the root, and an unknown
		// colour gives null.
		return root.Find("GasPump/" + colour);
	}

	/// <summary>Presses the button, holds it for the given seconds, and lets go.</summary>
	void Hold(string colour, float seconds)
	{
		Vector3 screen = camera.WorldToScreenPoint(Button(colour).position);
		EngineHost.SetMouse(screen, true);
		Scene.Run(seconds);
		EngineHost.SetMouse(screen, false);
		// This extra frame lets the release be processed before the caller asserts.
		Scene.Run(1);
	}

	[Fact]
	public void TheBusDrivesInTheChosenFuelFillsTheTankAndTheDrivingGameLoads()
	{
		Scene.New();
		Scene.LoaderScene();
		Texture2D painted = new Texture2D(4, 4);
		SaveGame.SetBusTexture(painted);
		// The scene is registered as the builder for minigameGas5 and reached through
		// PandaBusLoader, so the loader overlay and the painted texture are exercised too.
		EngineHost.SetSceneBuilder("minigameGas5", Build);
		PandaBusLoader.LoadMinigame(MinigameType.Gas5);
		Assert.True(Scene.RunUntil(() => Application.loadedLevelName == "minigameGas5", 5f));
		// This is the baseline count, and finishing the game must add exactly one.
		int finished = PlayerPrefs.GetInt("minigameGas5.finished");
		Assert.Same(painted, bus.Find("3D_bus_outside").renderer.material.GetTexture("_MainTex"));

		Assert.True(Scene.RunUntil(() => bus.position == new Vector3(3f, 0f, 0f), 4f));
		Scene.Run(1);
		Assert.True(pipe.IsPlaying("pipe_in") && root.Find("GasPump/SoundPlug").audio.isPlaying);
		Material yellowLight = Button("yellow").renderer.material;
		Assert.True(Scene.RunUntil(() => yellowLight.GetColor("_AddColor") == Color.white, 2.5f));
		Assert.True(Scene.FinishLoading());

		Hold("yellow", 0.5f);
		// A half-second hold on yellow ends sad, and after another 0.5 s the level must lie
		// between 0.25 and 0.4 with the pipe closing.
		Assert.Equal(BusState.sad, face.State);
		Scene.Run(0.5f);
		float level = gas.localScale.y;
		Assert.InRange(level, 0.25f, 0.4f);
		Assert.True(pipe.IsPlaying("pipe_close"));

		Hold("red", 0.5f);
		// Pressing red leaves the level unchanged and turns the yellow light off.
		Assert.Equal(level, gas.localScale.y);
		Assert.Equal(Color.black, yellowLight.GetColor("_AddColor"));

		Vector3 screen = camera.WorldToScreenPoint(Button("yellow").position);
		// The mouse stays down here: after 0.5 s the face is happy and yellow is lit again, and
		// the bar must report full within 2 s more.
		EngineHost.SetMouse(screen, true);
		Scene.Run(0.5f);
		Assert.Equal(BusState.happy, face.State);
		Assert.Equal(Color.white, yellowLight.GetColor("_AddColor"));
		Assert.True(Scene.RunUntil(() => bar.IsFull, 2f));
		Assert.True(root.Find("SoundApplaud").audio.isPlaying && pipe.IsPlaying("pipe_out"));
		Assert.True(root.Find("FX/Confitti/left").GetComponent<ParticleSystem>().isPlaying);
		// With the collider off, the still-held press has no further effect, and releasing it
		// keeps the face happy.
		Assert.False(Button("yellow").collider.enabled);
		EngineHost.SetMouse(screen, false);
		Scene.Run(1f);
		Assert.Equal(BusState.happy, face.State);
		// The upper bound of 1.3 allows the level to pass 1.
		Assert.InRange(gas.localScale.y, 1f, 1.3f);

		Assert.True(Scene.RunUntil(() => Loader.GetCurrentScene() == "newdriving", 4.5f));
		Assert.True(Scene.FinishLoading());
		Assert.Equal("newdriving", Application.loadedLevelName);
		Assert.Equal(finished + 1, PlayerPrefs.GetInt("minigameGas5.finished"));
	}

	[Fact]
	public void LettingGoWithinAQuarterSecondStopsTheFillWithoutAFace()
	{
		BuildAndPlugIn();
		// A 0.1 s hold on green leaves the face idle with no clip playing, and the level, sampled
		// after 0.5 s, stays fixed between 0.04 and 0.15.
		Hold("green", 0.1f);
		Scene.Run(0.5f);
		float level = gas.localScale.y;
		Scene.Run(0.5f);

		Assert.Equal(BusState.idle, face.State);
		Assert.False(face.animation.isPlaying);
		Assert.Equal(level, gas.localScale.y);
		Assert.InRange(level, 0.04f, 0.15f);
	}

	[Fact]
	public void AWrongButtonLetGoWhileItsBlinkFadesCountsAsLettingGo()
	{
		BuildAndPlugIn();
		Material redLight = Button("red").renderer.material;
		Assert.True(Scene.RunUntil(() => redLight.GetColor("_AddColor") == Color.white, 2f));
		// Tap releases on the very next frame; the yellow tap while red is lit leaves the face
		// idle, while the red tap ends sad and turns the red light off.
		Scene.Tap(camera, Button("yellow").position);
		Assert.Equal(BusState.idle, face.State);
		Scene.Tap(camera, Button("red").position);

		Assert.Equal(BusState.sad, face.State);
		Assert.Equal(Color.black, redLight.GetColor("_AddColor"));
	}

	[Fact]
	public void SlidingOffTheButtonCountsAsLettingGo()
	{
		BuildAndPlugIn();
		Vector3 screen = camera.WorldToScreenPoint(Button("green").position);
		EngineHost.SetMouse(screen, true);
		Scene.Run(0.5f);
		Assert.Equal(BusState.happy, face.State);
		// Moving the held mouse to (0, 3, 0), off the button, must turn the face sad, close the
		// pipe and freeze the level.
		EngineHost.SetMouse(camera.WorldToScreenPoint(new Vector3(0f, 3f, 0f)), true);
		Scene.Run(1);

		Assert.Equal(BusState.sad, face.State);
		Assert.True(pipe.IsPlaying("pipe_close"));
		Scene.Run(0.5f);
		float level = gas.localScale.y;
		Scene.Run(0.5f);
		Assert.Equal(level, gas.localScale.y);
	}
}
