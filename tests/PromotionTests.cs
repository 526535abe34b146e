using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The promotion and parents screens: the paged swipe container, the screen edge aligner, the
/// promotion data, the Facebook launcher, the subscribe button and the cross that leaves the
/// parents page.
/// </summary>
public class PromotionTests
{
	const float Page = 4f;

	/// <summary>
	/// A horizontal pager: its own collider is a viewport 4 units wide at the origin, and the child
	/// "contentcontainer" holds three pages, page 0 showing first. The container follows the mouse
	/// as the editor gives it (on a device it reads touch 0).
	/// </summary>
	static PagedSwipeContainer Pager(out Camera camera, out Transform content)
	{
		Scene.New();
		EngineHost.isEditor = true;
		camera = Scene.Camera();
		GameObject pager = Scene.Build("pager");
		pager.AddComponent<BoxCollider>().size = new Vector3(Page, Page, 1f);
		pager.AddComponent<UnityInputDetectorBehaviour>();
		PagedSwipeContainer swipe = pager.AddComponent<PagedSwipeContainer>();
		swipe.isVertical = false;
		BoxCollider pages = Scene.Make("contentcontainer", pager.transform).AddComponent<BoxCollider>();
		pages.center = new Vector3(Page, 0f, 0f);
		pages.size = new Vector3(3f * Page, Page, 1f);
		content = pages.transform;
		pager.SetActive(true);
		Scene.Run(1f);
		return swipe;
	}

	/// <summary>A press at (x, 0), a move by the given amount over the given frames, a release, and time to settle.</summary>
	static void Drag(Camera camera, float x, Vector3 by, int frames)
	{
		Vector3 from = new Vector3(x, 0f, 0f);
		EngineHost.SetMouse(camera.WorldToScreenPoint(from), true);
		Scene.Run(1);
		for (int i = 1; i <= frames; i++)
		{
			EngineHost.SetMouse(camera.WorldToScreenPoint(from + by * ((float)i / frames)), true);
			Scene.Run(1);
		}
		EngineHost.SetMouse(camera.WorldToScreenPoint(from + by), false);
		Scene.Run(1f);
	}

	static void AssertPage(int page, PagedSwipeContainer swipe, Transform content)
	{
		Assert.Equal(page, swipe.GetCurrentPage());
		Assert.Equal(-page * Page, content.localPosition.x, 3);
	}

	[Fact]
	public void AQuickFlickMovesOnePageAndNoFurtherThanTheLast()
	{
		Camera camera;
		Transform content;
		PagedSwipeContainer swipe = Pager(out camera, out content);
		AssertPage(0, swipe, content);

		// 1.8 pages in a third of a second: one page, where the nearest would be page 2.
		Drag(camera, 1.9f, new Vector3(-1.8f * Page, 0f, 0f), 20);
		AssertPage(1, swipe, content);

		// 0.3 of a page, quickly: still one page on, where the nearest would be the same page.
		Drag(camera, 1.9f, new Vector3(-0.3f * Page, 0f, 0f), 5);
		AssertPage(2, swipe, content);

		Drag(camera, 1.9f, new Vector3(-0.3f * Page, 0f, 0f), 5);
		AssertPage(2, swipe, content);
	}

	[Fact]
	public void ASlowDragSnapsToTheNearestPageAndAnOffAxisDragSnapsBack()
	{
		Camera camera;
		Transform content;
		PagedSwipeContainer swipe = Pager(out camera, out content);

		// 1.8 pages over a second: past the flick time, so to the nearest page, two on.
		Drag(camera, 1.9f, new Vector3(-1.8f * Page, 0f, 0f), 60);
		AssertPage(2, swipe, content);

		// 1.8 pages back, but 30 degrees off the horizontal: the content stays on page 2.
		Vector3 slanted = new Vector3(Mathf.Cos(30f * Mathf.Deg2Rad), Mathf.Sin(30f * Mathf.Deg2Rad), 0f) * 1.8f * Page;
		Drag(camera, -1.9f, slanted, 60);
		AssertPage(2, swipe, content);
	}

	[Fact]
	public void PastTheFirstPageTheContentFollowsAtTheEndZoneShareAndAnImmediateRollLandsOnItsPage()
	{
		Camera camera;
		Transform content;
		PagedSwipeContainer swipe = Pager(out camera, out content);

		// Two units right, held: past the first page's edge, a quarter of the drag is followed.
		EngineHost.SetMouse(camera.WorldToScreenPoint(Vector3.zero), true);
		Scene.Run(1);
		for (int i = 1; i <= 60; i++)
		{
			EngineHost.SetMouse(camera.WorldToScreenPoint(new Vector3(2f * i / 60, 0f, 0f)), true);
			Scene.Run(1);
		}
		Assert.InRange(content.localPosition.x, 0.3f, 0.5f);
		EngineHost.SetMouse(camera.WorldToScreenPoint(new Vector3(2f, 0f, 0f)), false);
		Scene.Run(1f);
		AssertPage(0, swipe, content);

		// Away from the origin, the move goes to the page in the pager's own space.
		swipe.transform.position = new Vector3(3f, 1f, 0f);
		swipe.RollToPage(1, true);
		AssertPage(1, swipe, content);
	}

	[Fact]
	public void AnAlignerKeepsItsDistanceFromTheScreenEdgeAndAddsNothingToTheScene()
	{
		Scene.New();
		EngineHost.SetScreen(1920, 1080);
		Camera camera = Scene.Camera();
		GameObject aligned = Scene.Build("aligned");
		aligned.transform.position = new Vector3(-6f, 0f, 0f);
		aligned.AddComponent<OrthoScreenAlign>().cameraToAlignTo = camera;
		aligned.SetActive(true);
		Scene.Run(1);

		// 2/3 of a unit in from the left edge at 1024x768, so 2/3 of a unit in from this one.
		Assert.Equal(-5f * 1920f / 1080f + 2f / 3f, aligned.transform.position.x, 3);
		Assert.Empty(Object.FindObjectsOfType(typeof(Collider)));
	}

	[Fact]
	public void TheShippedPromotionDataHasAnEmptyTitle()
	{
		Scene.New();
		TextAsset data = Resources.Load("crosspromotion/promotion") as TextAsset;
		Assert.Equal("", XmlReaderHelper.ReadCrosspromotionTitle(data.text));
	}

	[Fact]
	public void FacebookUrlsStartAnActivityOnlyOnAndroidWhenOneHandlesThem()
	{
		Scene.New();
		const string url = "https://www.facebook.com/ZenleTix";
		EngineHost.androidHandlers.Add("https://www.facebook.com/");
		Assert.False(AndroidFacebookLauncher.OpenUrl(url));
		Assert.Empty(EngineHost.androidStarted);

		EngineHost.platform = RuntimePlatform.Android;
		Assert.True(AndroidFacebookLauncher.OpenUrl(url));
		Assert.Equal(new[] { url }, EngineHost.androidStarted);

		EngineHost.androidHandlers.Clear();
		EngineHost.androidHandlers.Add("fb://");
		Assert.False(AndroidFacebookLauncher.OpenUrl(url));
		Assert.Equal(new[] { url }, EngineHost.androidStarted);
		Assert.Empty(EngineHost.openedUrls);
	}

	/// <summary>The URLs opened by a press and release on a subscribe button with the given links.</summary>
	static List<string> SubscribeOpens(string link, string savedLink)
	{
		Scene.New();
		if (savedLink != null)
		{
			PlayerPrefs.SetString("subscribeLink", savedLink);
		}
		Camera camera = Scene.Camera();
		GameObject button = Scene.Build("subscribe");
		button.AddComponent<BoxCollider>();
		button.AddComponent<UnityInputDetectorBehaviour>();
		button.AddComponent<SubscribeButton>().subscribeLink = link;
		Scene.Make("text", button.transform).AddComponent<tk2dTextMesh>();
		button.SetActive(true);
		Scene.Run(1);

		Vector3 screen = camera.WorldToScreenPoint(Vector3.zero);
		EngineHost.SetMouse(screen, true);
		Scene.Run(1);
		Assert.Empty(EngineHost.openedUrls);
		EngineHost.SetMouse(screen, false);
		Scene.Run(1);
		return new List<string>(EngineHost.openedUrls);
	}

	[Fact]
	public void SubscribeButtonOpensItsLinkOnReleaseTheSavedLinkFirst()
	{
		Assert.Equal(new[] { "http://example.com/news" }, SubscribeOpens("http://example.com/news", null));
		Assert.Equal(new[] { "http://example.com/saved" }, SubscribeOpens("http://example.com/news", "http://example.com/saved"));
		Assert.Empty(SubscribeOpens("", null));
	}

	/// <summary>The parents page, reached through the loader, with its cross; autorotation is off there.</summary>
	static GameObject ParentsPageCross()
	{
		Scene.New();
		Scene.LoaderScene();
		EngineHost.SetSceneBuilder("parentspage", () =>
		{
			Scene.Camera();
			GameObject button = Scene.Build("cross");
			button.AddComponent<BoxCollider>();
			button.AddComponent<UnityInputDetectorBehaviour>();
			button.AddComponent<CrossButton>();
			button.SetActive(true);
		});
		PandaBusLoader.LoadParentsScene();
		Assert.True(Scene.FinishLoading());
		Screen.autorotateToLandscapeLeft = false;
		Screen.autorotateToLandscapeRight = false;
		EngineHost.log.Clear();
		return GameObject.Find("cross");
	}

	/// <summary>A tap on the cross, or the Escape (Android back) key pressed and released.</summary>
	static void Press(GameObject cross, bool escape)
	{
		if (!escape)
		{
			Scene.Tap(Camera.main, cross.transform.position);
			return;
		}
		EngineHost.SetKey(KeyCode.Escape, true);
		Scene.Run(1);
		EngineHost.SetKey(KeyCode.Escape, false);
		Scene.Run(1);
	}

	[Fact]
	public void CrossOnTheParentsPageLoadsTheTitleOnceHoweverOftenItIsPressed()
	{
		GameObject cross = ParentsPageCross();
		// Its right edge is moved to the camera's: 5 * 1024 / 768 units right of the centre.
		Assert.Equal(5f * 1024f / 768f - 0.5f, cross.transform.position.x, 3);

		Press(cross, false);
		Assert.Equal("Intro", Loader.GetCurrentScene());
		Press(cross, true);
		Press(cross, false);
		Assert.True(cross != null);

		Assert.True(Scene.FinishLoading());
		Assert.Single(EngineHost.log.FindAll(line => line == "Loaded level Intro"));
		Assert.Equal("Intro", Application.loadedLevelName);
		Assert.True(Screen.autorotateToLandscapeLeft && Screen.autorotateToLandscapeRight);
	}
}
