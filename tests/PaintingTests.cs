/*
 * Builds the painting minigame scene by hand and drives it with mouse or finger input. It checks
 * painting, erasing, the end button, the poster tear and the painted texture reaching the bus and
 * the driving game, and it tests the line drawer too. BuildPainting puts every object at a fixed
 * position. AtTexel turns canvas texel coordinates into world points, which Drag presses, moves
 * through and releases at, one frame each. Results come from the canvas renderer's current main
 * texture, compared texel by texel with the original, a 64×64 gradient. Set writes private fields
 * by reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The painting mini-game: pots, the canvas, the end button, tearing the poster; and the line drawers.</summary>
public class PaintingTests
{
	const int Size = 64;
	/// <summary>
	/// Color32 matches exactly, so a painted texel must be pure opaque red.
	/// </summary>
	static readonly Color32 Red = new Color32(255, 0, 0, 255);

	/// <summary>
	/// Filled by BuildPainting, which must run first, either directly or through a scene builder,
	/// before any helper below reads them.
	/// </summary>
	Camera camera;
	GameObject root;
	Texture2D original;
	PaintingCanvas canvas;
	Transform poster;
	Transform corner;
	Transform endButton;
	Transform bus;

	/// <summary>
	/// Looks a field up by name, public or not, and sets it. GetField returns null for an unknown
	/// name, so a misspelt name throws NullReferenceException.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(target, value);
	}

	/// <summary>
	/// Makes a square texture and colours each texel with color(x, y).
	/// </summary>
	static Texture2D Fill(int size, System.Func<int, int, Color> color)
	{
		Texture2D texture = new Texture2D(size, size);
		for (int y = 0; y < size; y++)
		{
			for (int x = 0; x < size; x++)
			{
				texture.SetPixel(x, y, color(x, y));
			}
		}
		return texture;
	}

	/// <summary>
	/// Its collider is square in x and y and 0.1 deep, so the camera can hit it.
	/// </summary>
	static GameObject Touchable(string name, Transform parent, Vector3 position, float size = 1f)
	{
		GameObject go = Scene.Make(name, parent);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = new Vector3(size, size, 0.1f);
		go.AddComponent<UnityInputDetectorBehaviour>();
		return go;
	}

	/// <summary>
	/// Sets up a touchable paint pot with its brush texture, eraser flag and a child sound.
	/// </summary>
	static void Pot(string name, Transform parent, Vector3 position, Texture2D brush, bool erase)
	{
		GameObject pot = Touchable(name, parent, position);
		ColorPot colorPot = pot.AddComponent<ColorPot>();
		colorPot.brush = brush;
		colorPot.erase = erase;
		Scene.Sound("sound", pot.transform);
	}

	/// <summary>
	/// The painting scene as it holds its objects: a 64-texel canvas on the poster at (-1, -1),
	/// 1/38.4 unit a texel, the tearing corner at (1.2, 1.2), the pots on the left, the end button
	/// off-screen at (-8, -3), and the bus, hidden.
	/// </summary>
	void BuildPainting(Texture2D lineup = null)
	{
		camera = Scene.Camera();
		root = Scene.Build("minigame6");
		root.AddComponent<Minigame6Main>();

		poster = Scene.Make("3D_customization_backgroud", root.transform).transform;
		// The tear is played only on demand; tear_idle is the default clip that the poster rests
		// in.
		Animation tear = poster.gameObject.AddComponent<Animation>();
		tear.playAutomatically = false;
		tear.AddClip(EngineHost.AnimationClip("tear", 1f), "tear");
		tear.AddClip(EngineHost.AnimationClip("tear_idle", 1f), "tear_idle");
		tear.clip = tear.GetClip("tear_idle");
		poster.gameObject.AddComponent<PosterAnimationHandler>();
		Scene.Sound("SoundPaper", poster);
		GameObject canvasObject = Touchable("canvas", poster, new Vector3(-1f, -1f, 0f));
		// 64 × 2 × 10 / 768 ≈ 1.667 units, that is 64 texels at 20/768 unit each. The centre below
		// shifts the box by half of that, so it spans from the canvas origin up and to the right.
		float side = Size * 2f * 10f / 768f;
		canvasObject.GetComponent<BoxCollider>().size = new Vector3(side, side, 0.1f);
		canvasObject.GetComponent<BoxCollider>().center = new Vector3(side / 2f, side / 2f, 0f);
		canvasObject.AddComponent<TexturePlane>().orthoCameraHeight = 10f;
		canvasObject.AddComponent<Painting3D>();
		canvas = canvasObject.AddComponent<PaintingCanvas>();
		// Red rises with x and green with y, so no two texels are equal and any change can be
		// seen.
		original = Fill(Size, (x, y) => new Color(x / 64f, y / 64f, 0.5f, 1f));
		// origTexture is not public, so it is set through reflection.
		Set(canvas, "origTexture", original);
		canvas.origLineup = lineup;
		corner = Touchable("corner", poster, new Vector3(1.2f, 1.2f, 0f), 0.3f).transform;
		// Without detectMove the corner would not follow a drag.
		corner.GetComponent<UnityInputDetectorBehaviour>().detectMove = true;
		corner.gameObject.AddComponent<PosterTearingArea>();

		GameObject pots = Scene.Make("pots", root.transform);
		pots.AddComponent<PotsManager>();
		Pot("red", pots.transform, new Vector3(-4f, 3f, 0f), Fill(8, (x, y) => Color.red), false);
		Pot("eraser", pots.transform, new Vector3(-4f, 1.5f, 0f), Fill(8, (x, y) => Color.white), true);

		// The end button starts off-screen; the first test expects it at x -6 after 0.6 s.
		endButton = Touchable("endbutton", root.transform, new Vector3(-8f, -3f, 0f)).transform;
		Animation shake = endButton.gameObject.AddComponent<Animation>();
		shake.playAutomatically = false;
		shake.clip = EngineHost.AnimationClip("shake", 1f);
		endButton.gameObject.AddComponent<EndPaintingButton>();

		Scene.Make("particles", Scene.Make("FX", root.transform).transform).AddComponent<ParticleSystem>().playOnAwake = false;
		foreach (string name in new[] { "SoundApplaud", "SoundBoom", "SoundBusAlive" })
		{
			Scene.Sound(name, root.transform);
		}
		bus = Scene.Make("3D_ani_bus", root.transform).transform;
		bus.gameObject.AddComponent<BusFace>();
		Scene.Make("3D_bus_outside", bus).AddComponent<MeshRenderer>().enabled = false;
		// The first test expects the bus to be moved to show_point, (3, 0, 0), when the end button
		// is pressed.
		Scene.Make("restart_position", root.transform).transform.position = new Vector3(0f, 8f, 0f);
		Scene.Make("show_point", root.transform).transform.position = new Vector3(3f, 0f, 0f);
		root.SetActive(true);
	}

	/// <summary>The world point at the middle of a canvas texel.</summary>
	Vector3 AtTexel(int x, int y)
	{
		// Each texel is 20/768 units wide. Texel (30, 20) gives (30.5, 20.5) × 0.02604 ≈ (0.794,
		// 0.534), added to the canvas at (-1, -1): about (-0.206, -0.466).
		return canvas.transform.position + new Vector3(x + 0.5f, y + 0.5f, 0f) * (20f / 768f);
	}

	/// <summary>A mouse press at the first point, a move to each next one a frame, then the release.</summary>
	void Drag(params Vector3[] points)
	{
		// Each point is held for one frame. The release happens at the last point, so a one-point
		// drag is a tap.
		foreach (Vector3 point in points)
		{
			EngineHost.SetMouse(camera.WorldToScreenPoint(point), true);
			Scene.Run(1);
		}
		EngineHost.SetMouse(camera.WorldToScreenPoint(points[points.Length - 1]), false);
		Scene.Run(1);
	}

	Texture2D Painted
	{
		// Read fresh each time, so it follows any texture the canvas swaps in.
		get { return (Texture2D)canvas.renderer.sharedMaterial.mainTexture; }
	}

	Color32 Pixel(int x, int y)
	{
		return Painted.GetPixel(x, y);
	}

	Color32 Original(int x, int y)
	{
		return original.GetPixel(x, y);
	}

	Texture BusTexture
	{
		get { return bus.Find("3D_bus_outside").renderer.material.mainTexture; }
	}

	[Fact]
	public void APotsStrokePaintsTheCanvasAndTheEndButtonKeepsThePaintedBusForTheDrivingGame()
	{
		Scene.New();
		// Editor mode makes the scripts read the mouse that Drag sets.
		EngineHost.isEditor = true;
		Scene.LoaderScene();
		// The line-up overlay is clear except for a black row at y 60; it is expected to appear
		// only once the painting ends.
		EngineHost.SetSceneBuilder("minigamePainting6", () => BuildPainting(Fill(Size, (x, y) => y == 60 ? Color.black : Color.clear)));
		CarBody body = null;
		EngineHost.SetSceneBuilder("newdriving", () =>
		{
			GameObject busObject = Scene.Build("bus");
			body = busObject.AddComponent<CarBody>();
			body.bodyMaterial = new Material((Shader)null);
			// The private CarBody fields are set through reflection.
			Set(body, "isBus", true);
			Set(body, "car", Scene.Build("car", busObject.transform).AddComponent<Car>());
			Set(body, "windowRenderers", new List<Renderer>());
			busObject.SetActive(true);
		});
		PandaBusLoader.LoadMinigame(MinigameType.Painting6);
		Assert.True(Scene.FinishLoading());
		Scene.Run(1f);

		Scene.Tap(camera, root.transform.Find("pots/red").position);
		// A stroke along row 20. Texels at x 20 and x 40 turn red, while row 40 keeps its original
		// colour.
		Drag(AtTexel(10, 20), AtTexel(30, 20), AtTexel(50, 20));
		Assert.Equal(Red, Pixel(20, 20));
		Assert.Equal(Red, Pixel(40, 20));
		Assert.Equal(Original(30, 40), Pixel(30, 40));
		// The bus shows the same texture object as the canvas, not a copy.
		Assert.Same(Painted, BusTexture);

		// In 0.6 s the end button slides in from x -8 to x -6.
		Scene.Run(0.6f);
		Assert.Equal(new Vector3(-6f, -3f, 0f), endButton.position);
		Scene.Tap(camera, endButton.position);
		// Once pressed, the end button and the tearing corner stop taking input, the bus is shown
		// at show_point and applause plays.
		Assert.False(endButton.collider.enabled);
		Assert.False(corner.collider.enabled);
		Assert.True(bus.Find("3D_bus_outside").renderer.enabled);
		Assert.Equal(new Vector3(3f, 0f, 0f), bus.position);
		Assert.True(root.transform.Find("SoundApplaud").audio.isPlaying);
		// The black line-up row has been laid over the painting, and the paint stays.
		Assert.Equal(new Color32(0, 0, 0, 255), Pixel(30, 60));
		Assert.Equal(Red, Pixel(30, 20));

		Texture2D painted = Painted;
		// The texture is saved between 4.8 s and 5.1 s after the press, before the driving game
		// loads.
		Scene.Run(4.8f);
		Assert.Null(SaveGame.GetBusTexture());
		Scene.Run(0.3f);
		Assert.Same(painted, SaveGame.GetBusTexture());
		Assert.True(Scene.FinishLoading());
		Assert.Equal("newdriving", Application.loadedLevelName);
		Assert.Same(painted, body.bodyMaterial.mainTexture);
		Assert.DoesNotContain(EngineHost.log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void TheEraserPutsTheOriginalBackAndAPotTakesNoTouchBeforeItsJump()
	{
		Scene.New();
		EngineHost.isEditor = true;
		BuildPainting();
		// A pot touched this soon takes no touch, so no brush is picked and the stroke leaves the
		// canvas unchanged.
		Scene.Run(2);
		Scene.Tap(camera, root.transform.Find("pots/red").position);
		Drag(AtTexel(10, 20), AtTexel(50, 20));
		Assert.Equal(Original(30, 20), Pixel(30, 20));

		// After another second the pot takes the touch.
		Scene.Run(1f);
		Scene.Tap(camera, root.transform.Find("pots/red").position);
		Drag(AtTexel(10, 20), AtTexel(50, 20));
		Assert.Equal(Red, Pixel(30, 20));
		Scene.Tap(camera, root.transform.Find("pots/eraser").position);
		// Picking the eraser changes nothing until it is stroked.
		Assert.Equal(Original(44, 29), Pixel(44, 29));
		Drag(AtTexel(10, 20), AtTexel(50, 20));
		Assert.Equal(Original(30, 20), Pixel(30, 20));
		// (12, 22) lies near the start of the stroke and two rows off it, so the eraser also
		// covers that texel.
		Assert.Equal(Original(12, 22), Pixel(12, 22));
		Assert.DoesNotContain(EngineHost.log, line => line.StartsWith("Exception"));
	}

	[Fact]
	public void OnAndroidAFingerStrokePaintsAlongTheFingersPathOnly()
	{
		Scene.New();
		EngineHost.platform = RuntimePlatform.Android;
		BuildPainting();
		Scene.Run(1f);
		Vector3 red = root.transform.Find("pots/red").position;
		// A finger drag from the pot to the same point acts as a tap.
		Finger.Drag(camera, red, red, 1);
		Finger.Drag(camera, AtTexel(10, 20), AtTexel(50, 20));
		Assert.Equal(Red, Pixel(30, 20));
		// Counts the texels that changed more than 4 rows away from row 20. A finger stroke must
		// leave every one of them unchanged.
		int off = 0;
		for (int y = 0; y < Size; y++)
		{
			for (int x = 0; x < Size; x++)
			{
				off += Mathf.Abs(y - 20) > 4 && !Pixel(x, y).Equals(Original(x, y)) ? 1 : 0;
			}
		}
		Assert.Equal(0, off);
	}

	[Fact]
	public void TearingThePosterWipesTheCanvasOnTheBusTooAndTheBoardComesBackToBeHeldAgain()
	{
		Scene.New();
		EngineHost.isEditor = true;
		BuildPainting();
		Scene.Run(1f);
		Scene.Tap(camera, root.transform.Find("pots/red").position);
		Drag(AtTexel(10, 20), AtTexel(50, 20));
		Scene.Run(0.6f);
		// The poster's position before the tear, which it must return to.
		Vector3 home = poster.position;

		// A long drag from the corner to (3, 3) tears the poster, and the end button is disabled
		// while it does.
		Drag(corner.position, new Vector3(3f, 3f, 0f));
		Assert.False(endButton.collider.enabled);
		Assert.True(poster.animation.IsPlaying("tear"));
		// After the 1-s tear the canvas is the original again, what is shown matches its pixels,
		// the bus still shares the texture and the poster has risen.
		Scene.Run(1.1f);
		Assert.Equal(original.GetPixels32(), Painted.GetPixels32());
		Assert.Equal(Painted.GetPixels(), EngineHost.Shown(Painted));
		Assert.Same(Painted, BusTexture);
		Assert.True(poster.position.y > home.y + 1f);
		// Another 1.1 s brings the poster home and re-enables the end button.
		Scene.Run(1.1f);
		Assert.Equal(home, poster.position);
		Assert.True(endButton.collider.enabled);

		// A 0.3-unit slide is too short to tear, so the poster stays in tear_idle.
		Drag(corner.position, corner.position + new Vector3(0.3f, 0f, 0f));
		Assert.True(poster.animation.IsPlaying("tear_idle"));
	}

	[Fact]
	public void AShortSlideOffTheTearingCornerLetsGoAndKeepsTheDrawing()
	{
		Scene.New();
		EngineHost.isEditor = true;
		BuildPainting();
		Scene.Run(1f);
		Scene.Tap(camera, root.transform.Find("pots/red").position);
		Drag(AtTexel(10, 20), AtTexel(50, 20));

		Drag(corner.position, corner.position + new Vector3(0.3f, 0f, 0f));
		Assert.True(poster.animation.IsPlaying("tear_idle"));
		Scene.Run(1.5f);
		// The red stroke survives the short slide.
		Assert.Equal(Red, Pixel(30, 20));
	}

	[Fact]
	public void TheLineDrawerDrawsThroughItsObjectsPositionsWhileDrawingIsOn()
	{
		Scene.New();
		GameObject pen = Scene.Make("pen");
		// The test never adds a VectrosityLineDrawer, yet it reads one from the pen below.
		VectrosityGameObjectLineDrawer drawer = pen.AddComponent<VectrosityGameObjectLineDrawer>();
		Vector3[] path = { Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(1f, 1f, 0f) };
		drawer.StartDrawing();
		foreach (Vector3 point in path)
		{
			pen.transform.position = point;
			// Each position is held 0.15 s so that the drawer samples it.
			Scene.Run(0.15f);
		}
		Scene.Run(0.3f);
		drawer.StopDrawing();
		// After StopDrawing this move must not add a point.
		pen.transform.position = new Vector3(5f, 5f, 0f);
		Scene.Run(0.3f);

		VectrosityLineDrawer line = pen.GetComponent<VectrosityLineDrawer>();
		Assert.Equal(path, line.GetPoints());
		// lineGraphic is private, so it is read through reflection.
		VectorLine graphic = (VectorLine)typeof(VectrosityLineDrawer).GetField("lineGraphic", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(line);
		Assert.Equal(path, graphic.points);
		Assert.Equal(15f, graphic.lineWidth);
	}
}
