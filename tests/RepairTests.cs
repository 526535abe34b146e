/*
 * Builds the tire and engine repair scenes by hand and plays them with finger drags, taps and
 * mouse moves, then checks the drag, rotate and collider-forwarding components on their own. Clips
 * and ChildCamera are local helpers: Clips reads "name:seconds" strings so each clip gets its own
 * length, and ChildCamera parents a tagged main camera under a scene root. TireScene and
 * EngineScene (which calls PartAndSlot) produce ready scenes. The tests then step frames with
 * Scene.Run and RunUntil and assert on positions, parents, playing clips and the logged level
 * loads.
 */
using UnityEngine;
using Xunit;

/// <summary>The tire repair and engine repair minigames and the drag helpers they rest on.</summary>
public class RepairTests
{
	/// <summary>
	/// Each name is split at ':' into a clip name and a float length, so "pumpup:0.5" adds a 0.5 s
	/// clip called pumpup; a name without ':' makes clip[1] throw, and float.Parse follows the
	/// current culture. The first clip becomes the default, and playAutomatically is off so no clip
	/// runs until something plays it.
	/// </summary>
	static Animation Clips(GameObject go, params string[] names)
	{
		Animation animation = go.AddComponent<Animation>();
		animation.playAutomatically = false;
		foreach (string name in names)
		{
			string[] clip = name.Split(':');
			animation.AddClip(EngineHost.AnimationClip(clip[0], float.Parse(clip[1])), clip[0]);
		}
		animation.clip = animation.GetClip(names[0].Split(':')[0]);
		return animation;
	}

	/// <summary>
	/// Unlike Scene.Camera, this camera can be perspective and can sit under a parent; its world
	/// position is set after parenting, so it always ends at z = -10, and the MainCamera tag lets
	/// Camera.mainCamera find it.
	/// </summary>
	static Camera ChildCamera(Transform parent, bool orthographic)
	{
		GameObject go = Scene.Make("Camera", parent);
		go.transform.position = new Vector3(0f, 0f, -10f);
		go.tag = "MainCamera";
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = orthographic;
		return camera;
	}

	/// <summary>The tire scene: the bandage lies on the hole, the hand waits left, the pump above.</summary>
	static Minigame2Game TireScene(float airByPush, float rise, out Camera camera)
	{
		GameObject root = Scene.Build("minigame2");
		// bus_rise takes its length from the argument, so rise 2 builds "bus_rise:2", while pumpup
		// and pump_inflate last 0.5 s.
		Clips(root, "paste_bandage:1", "come_to_tire:1", "pump_leave:1", "pumpup:0.5", "pump_inflate:0.5", "bus_rise:" + rise);
		camera = ChildCamera(root.transform, true);
		Scene.Make("tire", root.transform).AddComponent<FlatTire>();
		GameObject hole = Scene.Make("hole", root.transform);
		hole.transform.position = new Vector3(2f, -1f, 0f);
		hole.AddComponent<BoxCollider>().isTrigger = true;
		GameObject hand = Scene.Make("hand", root.transform);
		// The test expects the bandage to start parented to this hand/Sprite/anchor object.
		Scene.Make("anchor", Scene.Make("Sprite", hand.transform).transform);
		hand.transform.position = new Vector3(-3f, 0f, 0f);
		Clips(hand, "come_in:1", "go_away:1");
		hand.AddComponent<PandaHand>();
		GameObject bandage = Scene.Button("bandage", root.transform, hole.transform.position);
		bandage.AddComponent<Rigidbody>().isKinematic = true;
		bandage.AddComponent<ParticleSystem>().playOnAwake = false;
		bandage.AddComponent<Drag>();
		bandage.AddComponent<Bandage>();
		GameObject pump = Scene.Button("pump", root.transform, new Vector3(3f, 3f, 0f));
		// The handle starts untouchable, and the test waits for it to turn on before each push.
		pump.GetComponent<Collider>().enabled = false;
		pump.AddComponent<Pump>().airByPush = airByPush;
		return root.AddComponent<Minigame2Game>();
	}

	/// <summary>Pushes that pass the clip's end, and pushes whose sum meets it only within float rounding.</summary>
	[Theory]
	[InlineData(0.3f, 2f, 4)]
	[InlineData(0.1f, 1.5f, 10)]
	public void TireRepairPastesTheBandageThenPumpsTheTireFullAndLoadsTheDrivingGame(float airByPush, float rise, int expectedPushes)
	{
		Scene.New();
		Scene.LoaderScene();
		Camera camera;
		Minigame2Game game = TireScene(airByPush, rise, out camera);
		game.gameObject.SetActive(true);
		Scene.Run(1);
		Transform root = game.transform;
		Transform bandage = root.GetComponentInChildren<Bandage>().transform;
		Animation hand = root.Find("hand").animation;
		Assert.Same(root.Find("hand/Sprite/anchor"), bandage.parent);
		Assert.True(hand.IsPlaying("come_in"));

		// The drag ends at (2, -1.2), 0.2 below the hole; afterwards the bandage must be back
		// under the root, the hand leaving, and paste_bandage must place it exactly on the hole at
		// (2, -1, 0).
		Finger.Drag(camera, bandage.position, new Vector3(2f, -1.2f, 0f));
		Assert.Same(root, bandage.parent);
		Assert.True(hand.IsPlaying("go_away"));
		Assert.True(Scene.RunUntil(() => root.animation.IsPlaying("paste_bandage"), 1f));
		Assert.Equal(new Vector3(2f, -1f, 0f), bandage.position);
		Assert.True(Scene.RunUntil(() => root.animation.IsPlaying("come_to_tire"), 1.1f));
		Assert.Equal(15, bandage.GetComponent<ParticleSystem>().particleCount);

		Collider handle = root.Find("pump").collider;
		int pushes = 0;
		// Each time the handle turns on within 1.5 s, it is tapped (two frames); the loop ends
		// once it stays off for 1.5 s.
		while (Scene.RunUntil(() => handle.enabled, 1.5f))
		{
			Scene.Tap(camera, handle.transform.position);
			pushes++;
		}
		// The expected counts match a total of 1: at 0.3 a push, three pushes give 0.9 and the
		// fourth gives 1.2, and ten 0.1f steps reach 1 only within float rounding.
		Assert.Equal(expectedPushes, pushes);
		Assert.True(Scene.RunUntil(() => root.animation.IsPlaying("pump_leave"), 1f));
		Assert.True(Scene.RunUntil(() => Loader.GetCurrentScene() == "newdriving", 6f));
	}

	/// <summary>
	/// Adds a draggable part at position and its slot at slot. The slot's trigger box is 1 by 1 but
	/// 12 deep in local z, so with the slot at z = 5 the box spans z = -1 to 11 and reaches a part
	/// dragged on the z = 0 plane. The part goes on the EnginePart layer and is linked to its
	/// slot's placeholder through EnginePart.placeholder.
	/// </summary>
	static void PartAndSlot(Transform root, string name, Vector3 position, Vector3 slot)
	{
		GameObject part = Scene.Button(name, root, position);
		part.layer = LayerMask.NameToLayer("EnginePart");
		part.AddComponent<Rigidbody>().isKinematic = true;
		part.AddComponent<PhysDrag>().distanceFromCamera = 10f;
		// The test finds the placeholder through the path "position_" + name + "/placeholder".
		GameObject position_ = Scene.Make("position_" + name, root);
		GameObject placeholder = Scene.Make("placeholder", position_.transform);
		position_.transform.position = slot;
		position_.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 12f);
		position_.GetComponent<Collider>().isTrigger = true;
		placeholder.AddComponent<MeshRenderer>();
		part.AddComponent<EnginePart>().placeholder = placeholder.AddComponent<EnginePlaceholder>();
	}

	/// <summary>The engine scene: two loose parts on the drag plane z = 0, their slots on the engine at z = 5.</summary>
	static void EngineScene()
	{
		GameObject root = Scene.Build("minigame3");
		ChildCamera(root.transform, false);
		GameObject trunk = Scene.Make("trunk", root.transform);
		Clips(trunk, "open_close:1");
		trunk.AddComponent<BusTrunk>();
		// The emitter starts with emit off, and the test expects it on once both parts are in.
		Scene.Make("particleEmitter", root.transform).AddComponent<ParticleEmitter>().emit = false;
		PartAndSlot(root.transform, "filter", new Vector3(-2f, -1f, 0f), new Vector3(2f, 1f, 5f));
		PartAndSlot(root.transform, "battery", new Vector3(-2f, 1f, 0f), new Vector3(0f, 2f, 5f));
		root.AddComponent<Minigame3Game>();
		root.SetActive(true);
	}

	[Fact]
	public void EngineRepairReloadsOnceThenEachPartDraggedToItsSlotGoesHomeAndTheTrunkClosesToTheDrivingGame()
	{
		Scene.New();
		Scene.LoaderScene();
		// reload is a private static, so it persists between tests; each engine test sets it
		// explicitly. Here it is true, so the game first reloads minigame3brokenengine, which
		// EngineHost builds by calling EngineScene again.
		typeof(Minigame3Game).GetField("reload", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
		EngineHost.SetSceneBuilder("minigame3brokenengine", EngineScene);
		EngineScene();
		Scene.Run(2);
		// After two frames exactly one load has been logged, that of the engine scene itself.
		Assert.Equal(new[] { "Loaded level minigame3brokenengine" }, EngineHost.log.FindAll(l => l.StartsWith("Loaded")).ToArray());
		Transform root = GameObject.Find("minigame3").transform;
		// The camera is looked up afresh because the reload builds a new scene with its own
		// camera.
		Camera camera = Camera.mainCamera;

		Transform filter = root.Find("filter");
		// The filter is dropped at (2, 1, 0), straight in front of its slot at z = 5; it must then
		// move onto the slot at scale 1 while the placeholder fades to alpha 0, and the trunk must
		// stay still because the battery is still loose.
		Finger.Drag(camera, filter.position, new Vector3(2f, 1f, 0f));
		Assert.True(Scene.RunUntil(() => filter.position == new Vector3(2f, 1f, 5f), 1f));
		Assert.Equal(Vector3.one, filter.localScale);
		Assert.True(Scene.RunUntil(() => root.Find("position_filter/placeholder").renderer.material.color.a == 0f, 1f));
		Assert.False(root.Find("trunk").animation.isPlaying);

		Finger.Drag(camera, root.Find("battery").position, new Vector3(0f, 2f, 0f));
		// With both parts in, the trunk plays open_close, the emitter turns on, and the driving
		// game loads.
		Assert.True(Scene.RunUntil(() => root.Find("trunk").animation.IsPlaying("open_close"), 1f));
		Assert.True(GameObject.Find("particleEmitter").particleEmitter.emit);
		Assert.True(Scene.RunUntil(() => Loader.GetCurrentScene() == "newdriving", 5f));
		// Still only one minigame3 load is logged, so the reload happens just once.
		Assert.Single(EngineHost.log.FindAll(l => l.StartsWith("Loaded level minigame3")));
	}

	[Fact]
	public void APartDroppedOnAnotherPartsSlotStaysLooseAndHopsOffOnRelease()
	{
		Scene.New();
		typeof(Minigame3Game).GetField("reload", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		EngineScene();
		Scene.Run(2);
		Transform battery = GameObject.Find("minigame3").transform.Find("battery");

		// The battery is dropped on the filter's slot, not its own.
		Finger.Drag(Camera.mainCamera, battery.position, new Vector3(2f, 1f, 0f));

		Assert.True(battery.collider.enabled);
		Assert.False(battery.rigidbody.isKinematic);
		// A loose part must keep its collider on, lose kinematic, and move upward.
		Assert.True(battery.rigidbody.velocity.y > 0f);
		Scene.Run(1f);
		Assert.False(GameObject.Find("trunk").animation.isPlaying);
	}

	[Fact]
	public void ASecondFingerLeftAloneStillDragsAPartAndTurnsTheBus()
	{
		Scene.New();
		// A parentless perspective camera at z = -10 looking at both objects.
		Camera camera = ChildCamera(null, false);
		GameObject part = Scene.Button("part", null, new Vector3(-2f, 0f, 0f));
		part.AddComponent<Rigidbody>().isKinematic = true;
		part.AddComponent<PhysDrag>().distanceFromCamera = 10f;
		GameObject bus = Scene.Make("bus");
		bus.transform.position = new Vector3(2f, 0f, 0f);
		bus.AddComponent<SphereCollider>();
		bus.AddComponent<UnityInputDetectorBehaviour>();
		bus.AddComponent<DragRotateBus>();
		Scene.Run(1);

		// slide uses finger 1 rather than 0: a Began touch, then 30 one-frame moves that carry it
		// one unit right.
		System.Action<Vector3> slide = from =>
		{
			EngineHost.AddTouch(1, camera.WorldToScreenPoint(from), TouchPhase.Began);
			Scene.Run(1);
			for (int i = 1; i <= 30; i++)
			{
				EngineHost.AddTouch(1, camera.WorldToScreenPoint(from + Vector3.right * i / 30f), TouchPhase.Moved);
				Scene.Run(1);
			}
		};
		slide(part.transform.position);
		// The part starts at x = -2, so one unit of slide should leave it near -1.
		Assert.InRange(part.transform.position.x, -1.1f, -0.9f);
		// Finger 1 is lifted before the second slide so that slide starts with a fresh Began.
		EngineHost.AddTouch(1, Vector2.zero, TouchPhase.Ended);
		Scene.Run(1);
		slide(bus.transform.position);
		// eulerAngles.y wraps into 0 to 360, so 348 to 354 means the bus turned 6 to 12 degrees
		// the negative way.
		Assert.InRange(bus.transform.eulerAngles.y, 348f, 354f);
	}

	[Fact]
	public void PhysicDragMovesItsBodyAndDragRotateTurnsUnderTheMouse()
	{
		Scene.New();
		Camera camera = Scene.Camera();
		GameObject body = Scene.Button("body", null, new Vector3(-2f, 0f, 0f));
		body.AddComponent<Rigidbody>().isKinematic = true;
		body.AddComponent<PhysicDrag>();
		GameObject dial = Scene.Button("dial", null, new Vector3(2f, 0f, 0f));
		dial.AddComponent<DragRotate>().minAngle = -90f;
		Scene.Run(1);

		// One unit right over half a second; the body follows at up to maxPower, 3 units a second.
		for (int i = 0; i <= 30; i++)
		{
			// i runs from 0 to 30 inclusive, 31 frames that move the mouse from x = -2 to -1.
			EngineHost.SetMouse(camera.WorldToScreenPoint(new Vector3(-2f + i / 30f, 0f, 0f)), true);
			Scene.Run(1);
		}
		// The extra half second lets the body catch up, so exact equality with (-1, 0, 0) is
		// expected.
		Scene.Run(0.5f);
		Assert.True(body.transform.position == new Vector3(-1f, 0f, 0f));
		EngineHost.SetMouse(Vector3.zero, false);
		Scene.Run(1);

		// A quarter turn counter-clockwise round the dial, past its 90 degree limit.
		for (int i = 0; i <= 40; i++)
		{
			// With i up to 40, a ends at 40π/60 = 2π/3, so the mouse sweeps 120 degrees, 30 past
			// the limit, on a circle of radius 0.4 around the dial.
			float a = i * Mathf.PI / 60f;
			EngineHost.SetMouse(camera.WorldToScreenPoint(dial.transform.position + new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f) * 0.4f), true);
			Scene.Run(1);
		}
		Assert.Equal(90f, dial.transform.eulerAngles.z, 3);
		EngineHost.SetMouse(Vector3.zero, false);
		Scene.Run(1f);
		// A second after release, the angle must settle between 86.5 and 87.5.
		Assert.InRange(dial.transform.eulerAngles.z, 86.5f, 87.5f);

		// Touched again and held still, it keeps its angle within the limits of -90 to 90.
		EngineHost.SetMouse(camera.WorldToScreenPoint(dial.transform.position + new Vector3(0f, 0.4f, 0f)), true);
		Scene.Run(5);
		Assert.InRange(dial.transform.eulerAngles.z, 86.5f, 87.5f);
	}

	/// <summary>
	/// The parameters are object so that one handler accepts either a plain Collider or Collision
	/// or a ColliderEvent. It records "trigger name" or "collision name", prefixing "source/" for a
	/// ColliderEvent; any other argument type throws on the cast.
	/// </summary>
	class Heard : MonoBehaviour
	{
		public System.Collections.Generic.List<string> heard = new System.Collections.Generic.List<string>();
		void OnTriggerEnter(object c) { heard.Add("trigger " + (c is ColliderEvent ? ((ColliderEvent)c).source.name + "/" + ((ColliderEvent)c).collider.name : ((Collider)c).name)); }
		void OnCollisionEnter(object c) { heard.Add("collision " + (c is ColliderEvent ? ((ColliderEvent)c).source.name + "/" + ((ColliderEvent)c).collision.collider.name : ((Collision)c).collider.name)); }
	}

	[Fact]
	public void ColliderListenersForwardTriggersAndCollisionsToTheirListeners()
	{
		Scene.New();
		GameObject watched = Scene.Make("watched");
		watched.AddComponent<BoxCollider>();
		// The watched box sits at the origin with a kinematic body, so the objects made there
		// later overlap it.
		watched.AddComponent<Rigidbody>().isKinematic = true;
		Heard one = Scene.Make("one").AddComponent<Heard>();
		Heard two = Scene.Make("two").AddComponent<Heard>();
		watched.AddComponent<ColliderEventListener>().AddEventListener(one.gameObject);
		watched.AddComponent<ColliderEventListener2>().AddEventListener(two.gameObject);
		Scene.Run(1);

		// The zone is created first, with frames run after it, so the trigger is recorded before
		// the ball's collision.
		Scene.Make("zone").AddComponent<BoxCollider>().isTrigger = true;
		Scene.Run(2);
		GameObject ball = Scene.Make("ball");
		ball.AddComponent<SphereCollider>();
		ball.AddComponent<Rigidbody>().useGravity = false;
		Scene.Run(2);

		// ColliderEventListener must pass on the plain collider or collision, while
		// ColliderEventListener2 must wrap it with the watched object as source.
		Assert.Equal(new[] { "trigger zone", "collision ball" }, one.heard);
		Assert.Equal(new[] { "trigger watched/zone", "collision watched/ball" }, two.heard);
	}
}
