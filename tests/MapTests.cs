// Map nodes and the level panel, the start button and loading screen, drag, pinch and zoom.
using Lean;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MapTests : UITest
{
	static Node MapNode(int level, LevelType type)
	{
		// The Image carries the lock status sprite.
		GameObject g = UI("Node", null, typeof(Image));
		Node n = Wire<Node>(g);
		n.World = 0;
		n.Level = level;
		n.type = type;
		// Index 0 is the locked sprite and index 1 is the unlocked one.
		n.statusSprites = new[] { new Sprite(), new Sprite() };
		g.SetActive(true);
		// One frame lets the node show its status before the test reads it.
		Frames(1);
		return n;
	}

	/// <summary>The shared level panel the nodes fill: LevelName, Souls (left small, as a boss level leaves it) and Start.</summary>
	static ButtonClick Panel()
	{
		GameObject panel = UI("LevelInfo", null, typeof(AudioSource));
		panel.GetComponent<AudioSource>().clip = new AudioClip();
		UI("LevelName", panel.transform, typeof(Text)).SetActive(true);
		GameObject souls = UI("Souls", panel.transform, typeof(Text));
		// Set to 21 beforehand, so the cases expecting 36 show setLevelInfo resetting the size.
		souls.GetComponent<Text>().fontSize = 21;
		souls.SetActive(true);
		GameObject start = UI("Start", panel.transform, typeof(Image), typeof(Button), typeof(ButtonClick));
		// The start button's fade is an Image under the panel.
		start.GetComponent<ButtonClick>().fade = UI("Fade", panel.transform, typeof(Image)).GetComponent<RectTransform>();
		start.SetActive(true);
		panel.SetActive(true);
		return start.GetComponent<ButtonClick>();
	}

	static void Unlock(int level)
	{
		// Level 41 first needs levels 1 to 39 cleared with all 20 souls each. The loop bound of 40
		// stops at 39.
		if (level == 41) for (int i = 1; i < 40; i++) Game.LevelCleared(0, i, 20);
		Game.UnlockLevel(0, level);
	}

	/// <summary>
	/// Finds by object name, so each name must be unique in the scene.
	/// </summary>
	static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

	static Touch Finger(int id, float x, float y, float dx, float dy, TouchPhase phase = TouchPhase.Moved)
	{
		// Builds a touch at (x, y) that moved by (dx, dy) since the last frame. The phase defaults
		// to Moved.
		return new Touch { fingerId = id, position = new Vector2(x, y), deltaPosition = new Vector2(dx, dy), phase = phase };
	}

	[Fact]
	public void NodeFillsThePanelAndItsStartButtonOpensTheLevelThroughTheLoadingScreen()
	{
		bool levelBuilt = false;
		// The loading scene builds a LevelLoader with its fade. The level scenes only raise the
		// flag.
		RegisterScenes(loading: () =>
		{
			GameObject loader = UI("Loader");
			loader.AddComponent<LevelLoader>().fade = UI("Fade", loader.transform, typeof(Image)).GetComponent<RectTransform>();
			loader.SetActive(true);
		}, level: () => levelBuilt = true);
		Game.UnlockLevel(0, 1);
		ButtonClick start = Panel();
		// Filling the panel also makes this node's level the current one.
		MapNode(1, LevelType.Normal).setLevelInfo();
		Assert.Equal("Level 1", Text("LevelName"));
		Assert.Equal("Collected souls: 0/20", Text("Souls"));
		Assert.Equal(36, GameObject.Find("Souls").GetComponent<Text>().fontSize);
		Assert.True(start.GetComponent<Button>().interactable);
		Assert.Equal("1_01_Level_1", Game.CurrentLevel.ID);

		start.Play();
		// After 31 frames the loading screen is up. After 60 more the level is still not built and
		// the fade shows. After 40 more the level has loaded.
		Frames(31);
		Assert.Equal("LoadingScreen", Application.loadedLevelName);
		Frames(60);
		Assert.False(levelBuilt);
		Assert.True(GameObject.Find("Fade").activeSelf);
		Frames(40);
		Assert.Equal("1_01_Level_1", Application.loadedLevelName);
		Assert.True(levelBuilt);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(false, LevelType.Normal, 20, false)]
	[InlineData(true, LevelType.Normal, 20, true)]
	[InlineData(true, LevelType.Normal, 19, false)]
	[InlineData(true, LevelType.Cinematic, 20, false)]
	public void NodeShowsLockedOrOpenWithItsBossImageAndASoulMarkerForAFullNormalLevel(bool unlocked, LevelType type, int souls, bool marker)
	{
		if (unlocked) Game.UnlockLevel(0, 1);
		// Recorded even for a locked level, so the lock alone must hide the marker.
		Game.LevelCleared(0, 1, souls);
		Node n = MapNode(1, type);
		Assert.Same(n.statusSprites[unlocked ? 1 : 0], n.GetComponent<Image>().sprite);
		// bossImage follows the lock for every type. The soul marker needs an unlocked normal
		// level with all 20 souls, so 19 souls or a cinematic level shows none.
		Assert.Equal(unlocked, n.bossImage.activeSelf);
		Assert.Equal(marker, n.soulMarker.activeSelf);
	}

	[Theory]
	[InlineData(1, true, LevelType.Normal, "Collected souls: 0/20", 36)]
	[InlineData(1, false, LevelType.Normal, "These pages remain \nillegible for now...", 36)]
	[InlineData(0, true, LevelType.Cinematic, "Watch the story unfold...", 36)]
	[InlineData(41, true, LevelType.SpecialBoss, "Livid, as far down as where shame appears, \nWere the disconsolate shades within the ice, \nSetting their teeth unto the note of storks.", 21)]
	[InlineData(41, false, LevelType.SpecialBoss, "Collect all souls \nto unlock... \nif you dare.", 36)]
	public void PanelTextFollowsTheLevelTypeAndLock(int level, bool unlocked, LevelType type, string text, int fontSize)
	{
		if (unlocked) Unlock(level);
		Panel();
		MapNode(level, type).setLevelInfo();
		Assert.Equal(text, Text("Souls"));
		// Only the unlocked special boss drops to size 21. Every other case shows 36.
		Assert.Equal(fontSize, GameObject.Find("Souls").GetComponent<Text>().fontSize);
	}

	[Theory]
	[InlineData(1, true, false, false)]
	[InlineData(1, false, true, false)]
	[InlineData(0, true, false, true)]
	[InlineData(40, false, true, false)]
	public void StartButtonNeedsTheUnlockAndALifeButIntroAndEndingNeedNoLife(int level, bool unlocked, bool lives, bool interactable)
	{
		// Unlock(0) and Unlock(40) unlock level 0 or 40 directly. Level 40 stays locked in its
		// case.
		if (unlocked) Unlock(level);
		if (!lives) NoLives();
		ButtonClick start = Panel();
		Node n = MapNode(level, LevelType.Normal);
		n.setLevelInfo();
		// Level 0 starts with no lives, but a locked level or level 1 without lives cannot start.
		// outOfLives shows whenever no lives are left.
		Assert.Equal(interactable, start.GetComponent<Button>().interactable);
		Assert.Equal(!lives, n.outOfLives.activeSelf);
	}

	[Theory, InlineData(1, false), InlineData(0, true), InlineData(40, true)]
	public void LevelButtonWithNoLivesLoadsOnlyTheIntroOrEnding(int level, bool loads)
	{
		RegisterScenes();
		NoLives();
		// Play is called without setLevelInfo, so only the level set here decides the outcome.
		Game.SetCurrentLevel(0, level);
		Panel().Play();
		Frames(32);
		// Level 1 without lives ends on MainMenu, while levels 0 and 40 reach LoadingScreen.
		Assert.Equal(loads ? "LoadingScreen" : "MainMenu", Application.loadedLevelName);
	}

	static MapPanel Map(float scale)
	{
		GameObject g = UI("Map");
		MapPanel map = Add<MapPanel>(g);
		map.pinchScale = Add<PinchScale>(g);
		// The drag bounds scale with currentScale: at 2.2 they are (550, 250), at 3 the x bound is
		// 750 and at 6 it is 1500.
		map.pinchScale.currentScale = scale;
		map.pinchScale.minScale = 1;
		map.pinchScale.maxScale = 4;
		map.drag = Add<ConditionalDrag>(g);
		map.drag.rt = g.GetComponent<RectTransform>();
		map.drag.rt.sizeDelta = new Vector2(1000, 500);
		map.drag.widthFactor = map.drag.heightFactor = 0.5f;
		map.drag.xConstraintModifier = 50;
		// Moves under 5 in one frame do not count as a drag.
		map.drag.dragThreshold = 5;
		// One button, so the drag test can watch buttons being turned off and on.
		UI("LevelButton", g.transform, typeof(Button)).SetActive(true);
		g.SetActive(true);
		return map;
	}

	[Fact]
	public void OneFingerDragsTheMapWithinItsConstraintsWithButtonsOffPastTheThresholdUntilFingerUp()
	{
		MapPanel map = Map(2.2f);
		RectTransform rt = map.drag.rt;
		Button button = map.GetComponentInChildren<Button>();
		Assert.Equal(new Vector2(550, 250), map.drag.max);
		// A delta of 3 is under the threshold of 5, so buttons stay on.
		Input.SetTouches(Finger(0, 600, 300, 3, 0));
		Frames(1);
		Assert.True(button.interactable);
		Input.SetTouches(Finger(0, 610, 300, 10, 0));
		Frames(1);
		Assert.False(button.interactable);
		// The second delta of 10 passes the threshold. The position then holds both deltas, 3 + 10
		// = 13.
		Assert.Equal(new Vector2(13, 0), rt.anchoredPosition);
		// A huge move is clamped to the upper bound (550, 250).
		Input.SetTouches(Finger(0, 1610, 1300, 1000, 1000));
		Frames(1);
		Assert.Equal(new Vector2(550, 250), rt.anchoredPosition);
		// Lifting the finger turns the buttons back on.
		Input.SetTouches(Finger(0, 1610, 1300, 0, 0, TouchPhase.Ended));
		Frames(1);
		Assert.True(button.interactable);
	}

	[Fact]
	public void PinchScalesTheMapAboutTheFingersWithinItsScaleLimitsAndWidensTheDragConstraints()
	{
		MapPanel map = Map(3f);
		RectTransform rt = map.drag.rt;
		// The fingers were 100 apart (690 and 790) and are now 200 apart, a ratio of 2. So a scale
		// of 3 becomes 6 and localScale goes from 1 to 2.
		Touch[] apart = { Finger(0, 640, 360, -50, 0), Finger(1, 840, 360, 50, 0) };
		Input.SetTouches(apart);
		Frames(1);
		Assert.Equal(6f, map.pinchScale.currentScale, 3);
		Assert.Equal(2f, rt.localScale.x, 3);
		Assert.Equal(new Vector2(-100, 0), rt.anchoredPosition);
		Assert.Equal(550 * 6f / 2.2f, map.drag.max.x, 2);
		// Repeating the same spread is expected to leave the scale at 6.
		Input.SetTouches(apart);
		Frames(1);
		Assert.Equal(6f, map.pinchScale.currentScale, 3);
		// Going from 200 apart back to 100 halves the scale to 3 and localScale to 1.
		Input.SetTouches(Finger(0, 690, 360, 50, 0), Finger(1, 790, 360, -50, 0));
		Frames(1);
		Assert.Equal(3f, map.pinchScale.currentScale, 3);
		Assert.Equal(1f, rt.localScale.x, 3);
		Assert.Equal(550 * 3f / 2.2f, map.drag.max.x, 2);
	}

	[Fact]
	public void TwoFingersZoomTheOrthographicMapCameraWithinItsLimits()
	{
		GameObject g = Make("MapCamera", null, typeof(Camera));
		MapScreen_Zoom zoom = Add<MapScreen_Zoom>(g);
		zoom.minSize = 2;
		zoom.maxSize = 8;
		Camera cam = g.GetComponent<Camera>();
		g.SetActive(true);
		// Spreading the fingers lowers the orthographic size, zooming in, to 3.
		Input.SetTouches(Finger(0, 100, 100, -2, 0), Finger(1, 200, 100, 2, 0));
		Frames(1);
		Assert.Equal(3f, cam.orthographicSize, 3);
		// A single touch leaves the size unchanged.
		Input.SetTouches(Finger(0, 100, 100, 0, 0));
		Frames(1);
		Assert.Equal(3f, cam.orthographicSize, 3);
		// A large spread is clamped at minSize 2, and a large pinch at maxSize 8.
		Input.SetTouches(Finger(0, 100, 100, -20, 0), Finger(1, 200, 100, 20, 0));
		Frames(1);
		Assert.Equal(2f, cam.orthographicSize, 3);
		Input.SetTouches(Finger(0, 100, 100, 40, 0), Finger(1, 200, 100, -40, 0));
		Frames(1);
		Assert.Equal(8f, cam.orthographicSize, 3);
	}

	[Fact]
	public void MouseDragMovesTheMapAboutTheCameraHidesTheLevelPanelAndCanReturn()
	{
		GameObject cam = Make("Camera", null, typeof(Camera));
		cam.transform.position = new Vector3(20, 10, -10);
		cam.SetActive(true);
		GameObject g = UI("Map", null, typeof(Image));
		((RectTransform)g.transform).sizeDelta = new Vector2(60, 40); // bounds: camera ± (half size - half view)
		MapScreen_DragMap drag = Wire<MapScreen_DragMap>(g);
		drag.cam = cam;
		drag.shouldReturn = true;
		drag.LevelInfo.SetActive(true);
		g.transform.position = new Vector3(20, 10, 0);
		g.SetActive(true);
		PointerEventData e = new PointerEventData();
		Input.mousePosition = new Vector3(100, 100, 0);
		drag.OnBeginDrag(e);
		// Starting a drag hides the level panel.
		Assert.False(drag.LevelInfo.activeSelf);
		Input.mousePosition = new Vector3(104, 102, 0);
		drag.OnDrag(e);
		// The map moves one unit per pixel: a mouse move of (4, 2) takes it from (20, 10) to (24,
		// 12).
		Assert.Equal(new Vector3(24, 12, 0), g.transform.position);
		Input.mousePosition = new Vector3(200, 200, 0);
		drag.OnDrag(e);
		// The raw target (120, 110) is clamped. Using the bounds rule above, 20 + 30 - 8.75 =
		// 41.25 and 10 + 20 - 5 = 25, so half the view is 8.75 by 5.
		Assert.Equal(new Vector3(41.25f, 25, 0), g.transform.position);
		drag.OnEndDrag(e);
		// With shouldReturn set, ending the drag puts the map back at its start.
		Assert.Equal(new Vector3(20, 10, 0), g.transform.position);
		drag.LevelInfo.SetActive(true);
		// A plain click also hides the level panel.
		drag.OnPointerClick(e);
		Assert.False(drag.LevelInfo.activeSelf);
	}
}
