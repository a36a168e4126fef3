/*
 * Drives the camera components through frames and checks where they end up. The main camera
 * follows the hero with a lead on the side it faces and shakes only vertically. The background
 * camera stays inside the border sprites. FixedRatio boxes the viewport and sets the size from the
 * screen height. The zone preview flies the camera through its points before the hero spawns, and
 * a tap or Space skips the flight.
 */
using System;
using UnityEngine;
using Xunit;

public class CameraTests : StageTest
{
	static Transform Target(Vector3 at)
	{
		GameObject p = Make("player");
		p.transform.position = at;
		p.SetActive(true);
		return p.transform;
	}

	static void Border(float x, float width)
	{
		// Border sprites are found by the Background_Back_Child tag, so the tag must be set before
		// the object is activated.
		GameObject b = Make("Border", null, typeof(SpriteRenderer));
		b.tag = "Background_Back_Child";
		b.transform.position = new Vector3(x, 0, 0);
		b.transform.localScale = new Vector3(width, 20, 1);
		b.SetActive(true);
	}

	[Fact]
	public void CameraFollowsWithTheFacingLeadAndShakes()
	{
		Transform player = Target(Vector3.zero);
		CameraController cam = Cam("MainCamera", 2f, 1f);
		// The start position adds the offset to the hero at 0: (0 + 2, 0 + 1, -10).
		Assert.Equal(new Vector3(2, 1, -10), cam.transform.position);
		player.position = new Vector3(10, 0, 0);
		Frames(120);
		// Facing left, the lead is subtracted: 10 - 2 = 8. Facing right, it is added: 10 + 2 = 12.
		Assert.Equal(new Vector3(8, 1, -10), cam.transform.position);
		cam.SetFacingRight(true);
		Frames(120);
		Assert.Equal(new Vector3(12, 1, -10), cam.transform.position);
		// A fixed seed makes the shake path the same on every run, so the bounds below are checked
		// against known samples.
		UnityEngine.Random.InitState(7);
		cam.shakeMagnitude = 0.5f;
		float low = 1f, high = 1f;
		for (int i = 0; i < 30; i++) { Frames(1); low = Math.Min(low, cam.transform.position.y); high = Math.Max(high, cam.transform.position.y); }
		// With magnitude 0.5 around y = 1, every sample must fall inside (0.5, 1.5), and the
		// spread must show some movement.
		Assert.True(high - low > 0.01f && low > 0.5f && high < 1.5f); // vertical only, within the magnitude
		Assert.Equal(12f, cam.transform.position.x, 3);
		cam.shakeMagnitude = 0f;
		Frames(120);
		// With the magnitude back at zero, the camera settles on its resting position again.
		Assert.Equal(new Vector3(12, 1, -10), cam.transform.position);
	}

	[Theory]
	[InlineData(true, 100f, 50f, 55f, 5f)]    // right over both borders, top of the first
	[InlineData(true, -100f, -50f, -10f, -5f)]
	[InlineData(false, 100f, 50f, 100f, 50f)] // no borders: not limited
	public void CameraKeepsInsideTheBackgroundBorders(bool borders, float x, float y, float camX, float camY)
	{
		// Two sprites, centred at 0 (40 wide) and 60 (10 wide), give one combined area. The
		// expected camera positions sit inside it, no matter how far out the target is.
		if (borders) { Border(0, 40); Border(60, 10); }
		Target(new Vector3(x, y, 0));
		CameraController cam = Cam("BackgroundCamera");
		cam.limitCamera = true;
		Frames(200);
		Assert.Equal(new Vector3(camX, camY, -10), cam.transform.position);
		// With no border in the scene, limitCamera ends up false, and the camera reaches the
		// target unlimited.
		Assert.Equal(borders, cam.limitCamera);
	}

	[Theory]
	[InlineData(1024, 768, 0f, 0.125f, 1f, 0.75f)] // 16:9 on 4:3: letterbox
	[InlineData(2400, 1080, 0.1f, 0f, 0.8f, 1f)]   // 16:9 on 20:9: pillarbox
	[InlineData(1920, 1080, 0f, 0f, 1f, 1f)]
	public void FixedRatioBoxesTheViewAndSizeFollowsTheScreen(int w, int h, float x, float y, float rw, float rh)
	{
		Screen.width = w;
		Screen.height = h;
		GameObject g = Make("UICamera", null, typeof(Camera), typeof(FixedRatio), typeof(CameraSizeController));
		g.tag = "MainCamera";
		g.GetComponent<FixedRatio>().referenceWidth = 1920;
		g.GetComponent<FixedRatio>().referenceHeight = 1080;
		g.SetActive(true);
		Frames(1);
		Rect r = g.GetComponent<Camera>().rect;
		// 1024/768 is about 1.333 against 16:9 at about 1.778, so the height share is 1.333/1.778
		// = 0.75 and y is (1 - 0.75)/2 = 0.125. Likewise, 2400/1080 is about 2.222, giving a width
		// share of 0.8 and an x of 0.1.
		Assert.Equal(new[] { x, y, rw, rh }, new[] { r.x, r.y, r.width, r.height }, new Near());
		// The size follows the screen height, not the reference height. For example, 768 gives
		// 384.
		Assert.Equal(h / 2f, g.GetComponent<Camera>().orthographicSize);
	}

	/// <summary>
	/// GetHashCode returns 0 for every value, so all floats land in one bucket and the comparison
	/// always falls through to the tolerance check in Equals.
	/// </summary>
	class Near : System.Collections.Generic.IEqualityComparer<float>
	{
		public bool Equals(float a, float b) { return Math.Abs(a - b) < 1e-4f; }
		public int GetHashCode(float f) { return 0; }
	}

	/// <summary>The level's start: hero, both cameras, game UI and the preview with two flight points.</summary>
	ZonePreview Preview(out PlayerController pc, out CameraController main)
	{
		pc = Player(new Vector3(2, 0, 0));
		main = Cam("MainCamera", 2f, 1f);
		Cam("BackgroundCamera");
		GameUI();
		GameObject g = Make("ZonePreview");
		ZonePreview zp = Add<ZonePreview>(g);
		zp.maxSpeed = 0.5f;
		Make("FlightPoint1", g.transform).transform.localPosition = new Vector3(10, 0, 0);
		Make("FlightPoint2", g.transform).transform.localPosition = new Vector3(10, 10, 0);
		g.SetActive(true);
		Frames(1);
		return zp;
	}

	[Fact]
	public void PreviewFliesThroughItsPointsThenSpawnsTheHeroAndStartsOnATap()
	{
		PlayerController pc;
		CameraController main;
		ZonePreview zp = Preview(out pc, out main);
		// While the preview runs, the hero cannot be hurt, the preview panel is shown, and the
		// camera lead is zeroed.
		Assert.True(pc.invincible && GameUIController.instance.Preview.activeSelf);
		Assert.Equal(0f, main.offsetX);
		Frames(40);
		// After 40 frames at maxSpeed 0.5, the preview must be within one step of its last point.
		Assert.True(Vector3.Distance(new Vector3(12, 10, 0), zp.transform.position) <= 0.5f);
		Assert.True(main.transform.position.x > 11f && main.transform.position.y > 5f);
		Assert.False(pc.GetComponent<SpriteRenderer>().enabled);
		Frames(70); // a second at the last point, then back to the hero
		Assert.Equal("Spawn", pc.GetComponent<Animator>().lastPlayed);
		Assert.True(pc.GetComponent<SpriteRenderer>().enabled);
		// Back on the hero, the lead returns to 2. The hero stands at x 2 facing left, so the
		// camera settles at 2 - 2 = 0.
		Assert.Equal(2f, main.offsetX);
		Frames(120);
		Assert.Equal(new Vector3(0, 1, -10), main.transform.position);
		Assert.Equal(5f, main.GetComponent<Camera>().orthographicSize);

		Input.Press(KeyCode.Space);
		Frames(1);
		// Space is ignored until the hero's SpawningDone message has arrived.
		Assert.True(zp.gameObject.activeSelf); // the hero has not finished spawning
		pc.SendMessage("SpawningDone");
		Input.Press(KeyCode.Space);
		Frames(1);
		// The second Space closes the preview and its panel, shows both HUDs and lets the hero
		// take damage again.
		Assert.False(zp.gameObject.activeSelf || GameUIController.instance.Preview.activeSelf);
		Assert.True(GameUIController.instance.HUD.activeSelf && GameUIController.instance.FrameHUD.activeSelf);
		Assert.False(pc.invincible);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(false, false, true)]
	[InlineData(false, true, false)] // a touch while an ad shows does nothing
	[InlineData(true, true, true)]   // Space works anyway
	public void TapDuringTheFlightSkipsToTheHero(bool space, bool adShowing, bool skips)
	{
		PlayerController pc;
		CameraController main;
		Preview(out pc, out main);
		// Game.ShowAds blocks touch input only: a tap while it is true leaves the flight running,
		// but Space still skips.
		Game.ShowAds = adShowing;
		Frames(10);
		if (space) Input.Press(KeyCode.Space); else Tap(TouchPhase.Ended);
		Frames(1);
		Assert.Equal(skips, pc.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal(skips ? 2f : 0f, main.offsetX);
		Frames(110); // the rest of the flight and its second at the last point
		// Whether skipped or flown to the end, Spawn is played exactly once.
		Assert.Single(pc.GetComponent<Animator>().played, "Spawn");
	}
}
