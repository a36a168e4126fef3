// Level objects (the chain links' FireEffectBehaviour, DashAfterImage and Collectible_Soul are in HeroTests).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static HeroScene;

/// <summary>
/// Each test builds only the objects under test, using Make, HeroScene.Box and hand-set fields. It
/// activates them, steps frames, and checks positions, animator flags, colliders and renderer
/// state.
/// </summary>
public class LevelObjectTests : GameTest
{
	/// <summary>
	/// Any error a script logged fails the test, checked after the base teardown.
	/// </summary>
	public override void Dispose() { base.Dispose(); Assert.Empty(Debug.errors); }

	[Fact]
	public void MovingPlatformShuttlesOutAndBackAlongItsPointsAndSpinsWithTheTimeScale()
	{
		GameObject p = Make("Platform");
		MovingPlatform mp = Add<MovingPlatform>(p);
		mp.movementSpeed = 0.5f;
		mp.rotationSpeed = 2f;
		Vector3[] points = { Vector3.zero, new Vector3(2, 0), new Vector3(2, 2) };
		// Points 1 and 2 are children placed at local (2, 0) and (2, 2); point 0 is the platform's
		// own start at the origin.
		for (int i = 1; i < 3; i++) Make("FlightPoint" + i, p.transform).transform.localPosition = points[i];
		p.SetActive(true);
		List<int> visits = new List<int> { 0 };
		// This records each point the platform comes within 0.51 of and skips repeats, so the list
		// shows the order of visits.
		for (int f = 0; f < 30; f++)
		{
			Engine.Step(Dt);
			int at = System.Array.FindIndex(points, q => Vector2.Distance(q, p.transform.position) <= 0.51f);
			if (at >= 0 && at != visits.Last()) visits.Add(at);
		}
		// The order 0, 1, 2, 1, 0, 1 shows that at the last point the platform turns back along
		// the list instead of jumping to the first.
		Assert.Equal(new[] { 0, 1, 2, 1, 0, 1 }, visits.Take(6));
		// 60 degrees over 30 frames is rotationSpeed 2 per frame; at timeScale 0.5, ten frames add
		// 2 times 0.5 each, giving 70.
		Assert.Equal(60f, p.transform.eulerAngles.z, 2);
		Time.timeScale = 0.5f;
		Steps(10);
		Assert.Equal(70f, p.transform.eulerAngles.z, 2);
	}

	/// <summary>
	/// This makes an active tile on the Ground layer with a collider, an animator and the given
	/// script, under an optional group.
	/// </summary>
	static GameObject Tile(string name, Transform parent, Vector3 at, System.Type script)
	{
		GameObject t = Make(name, parent, typeof(BoxCollider2D), typeof(Animator), script);
		t.layer = LayerMask.NameToLayer("Ground");
		t.transform.position = at;
		t.SetActive(true);
		return t;
	}

	static PlayerBulletBehavior Shoot(GameObject prefab, Vector3 to)
	{
		// The bullet prefab is cloned at the origin, and its destination is set before any step,
		// so the ball flies to it from its first update.
		PlayerBulletBehavior b = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity).GetComponent<PlayerBulletBehavior>();
		b.destination = to;
		return b;
	}

	[Fact]
	public void PlayerBulletBreaksItsWholeTileGroupAndTheTilesRemoveThemselves()
	{
		GameObject prefab = Bullet(Make("Prefabs").transform);
		GameObject group = new GameObject("Tiles", typeof(BrekableTileParent));
		// Two tiles go under the group, and one lone tile sits at (0, 3), away from the first
		// shot's path.
		GameObject[] tiles = { Tile("Tile", group.transform, new Vector3(3, 0), typeof(BreakableTile)),
			Tile("Tile", group.transform, new Vector3(4, 0), typeof(BreakableTile)), Tile("Lone", null, new Vector3(0, 3), typeof(BreakableTile)) };
		PlayerBulletBehavior ball = Shoot(prefab, new Vector3(3, 0));
		Assert.True(Until(() => !tiles[0].GetComponent<BoxCollider2D>().enabled, 30));
		// Hitting one grouped tile breaks both of them and leaves the lone tile whole.
		Assert.All(tiles.Take(2), t => Assert.True(t.GetComponent<Animator>().GetBool("Break") && !t.GetComponent<Collider2D>().enabled));
		Assert.True(tiles[2].GetComponent<Collider2D>().enabled);
		Assert.True(ball.explosion.isPlaying);
		// The ball stops colliding once it explodes.
		Assert.False(ball.GetComponent<Collider2D>().enabled);
		Shoot(prefab, new Vector3(0, 3));
		Assert.True(Until(() => tiles[2].GetComponent<Animator>().GetBool("Break"), 30));
		// "Break" removes each tile within a frame, while the emptied group and the spent ball go
		// only later, within 150 frames.
		foreach (GameObject t in tiles) t.SendMessage("Break");
		Steps(1);
		Assert.All(tiles, t => Assert.False(t));
		Assert.True(group);
		Steps(150);
		Assert.False(group);
		Assert.False(ball);

		GameObject red = Tile("RedWall", null, new Vector3(0, -3), typeof(RedWallTiles));
		// A red wall tile breaks by direct call with no ball, and it removes itself the same way.
		red.GetComponent<RedWallTiles>().BreakTile();
		Assert.True(red.GetComponent<Animator>().GetBool("Break"));
		red.SendMessage("Break");
		Steps(1);
		Assert.False(red);
	}

	[Theory, InlineData("Player", -10f, -0.025f), InlineData("SpikeBall", -30f, -0.5f), InlineData("Chain", -10f, 0f)]
	public void DynamicWaterBuildsItsSurfaceSplashesBySpeedAndMassAndMakesWavesThatSpread(string layer, float fall, float splash)
	{
		GameObject prefabs = Make("Prefabs");
		GameObject poolObj = Make("Pool");
		Add<ChainPool>(poolObj).parentFolder = poolObj.transform;
		poolObj.SetActive(true);
		GameObject water = Make("Water");
		DynamicWater dw = Add<DynamicWater>(water);
		// Width 10 at resolution 5 gives 50 edges: 51 surface points, 50 triggers, 102 mesh
		// vertices (two per point) and 300 triangle indices (six per edge).
		dw.bottom = -3; dw.baseHeight = 3; dw.width = 10; dw.waterResolution = 5;
		dw.spring = 0.02f; dw.damping = 0.04f; dw.spread = 0.05f; dw.repeatRate = 0.02f;
		dw.mat = new Material();
		// Waves are generated only in the "Chain" case, whose splash is 0.
		dw.generateWaves = splash == 0;
		dw.waveDirection = Direction.Right; dw.waveIntensity = 0.05f; dw.waveDamping = 0.9f; dw.waveFrequency = 1f;
		dw.splashAudioObject = new GameObject("SplashAudio", typeof(AudioSource));
		dw.splashAudioObject.transform.SetParent(prefabs.transform);
		dw.splashParticles = new GameObject("Splash", typeof(ParticleSystem));
		dw.splashParticles.transform.SetParent(prefabs.transform);
		// The clone is made while the original is still inactive, so it keeps these settings
		// before being narrowed.
		DynamicWater narrow = Object.Instantiate(water).GetComponent<DynamicWater>();
		narrow.width = 1; narrow.waterResolution = 4; // 4 edges: 10 vertices, less than one UV cycle
		narrow.gameObject.SetActive(true);
		water.SetActive(true);
		Steps(1);
		Assert.Equal(10, narrow.GetComponentInChildren<MeshFilter>().mesh.vertices.Length);
		LineRenderer surface = water.GetComponent<LineRenderer>();
		Assert.Equal(51, surface.positionCount);
		Assert.All(surface.positions, v => Assert.Equal(0f, v.y, 4));
		Transform[] triggers = water.transform.Cast<Transform>().Where(t => t.name == "WaterTrigger").ToArray();
		Assert.Equal(50, triggers.Length);
		Assert.All(triggers, t => Assert.True(t.GetComponent<BoxCollider2D>().isTrigger && t.GetComponent<WaterDetector>() && t.gameObject.layer == LayerMask.NameToLayer("Water")));
		Mesh mesh = water.GetComponentInChildren<MeshFilter>().mesh;
		Assert.Equal(102, mesh.vertices.Length);
		Assert.Equal(300, mesh.triangles.Length);

		Rigidbody2D body = null;
		// Two rocks fall into the water, at x 5.1 and 2.1; body ends up holding the second one.
		foreach (float x in new[] { 5.1f, 2.1f })
		{
			GameObject rock = new GameObject("Rock", typeof(Rigidbody2D), typeof(CircleCollider2D));
			rock.layer = LayerMask.NameToLayer(layer);
			rock.transform.position = new Vector3(x, 1);
			rock.GetComponent<CircleCollider2D>().radius = 0.05f;
			body = rock.GetComponent<Rigidbody2D>();
			body.gravityScale = 0;
			body.velocity = new Vector2(0, fall);
		}
		Steps(10);
		AudioSource sound = triggers[25].GetComponentInChildren<AudioSource>();
		if (splash == 0)
		{
			// Chain links make no sound when they enter, but the generated waves still lift the
			// surface.
			Assert.Empty(triggers.SelectMany(t => t.GetComponentInChildren<AudioSource>().oneShots));
			Assert.Contains(surface.positions, v => v.y > 0.01f);
			return;
		}
		Assert.Single(sound.oneShots);
		// A spike ball sounds at half pitch and gets mass 10; the player keeps 1 for both.
		Assert.Equal(layer == "SpikeBall" ? 0.5f : 1f, sound.pitch);
		Assert.Equal(layer == "SpikeBall" ? 10f : 1f, body.mass);
		ParticleSystem particles = poolObj.GetComponentsInChildren<ParticleSystem>().Single(s => Mathf.Abs(s.transform.position.x - 5.2f) < 0.01f);
		// For the player, start speed is 9 + 2·√0.025 ≈ 9.316 and lifetime 0.93 + 0.025·0.07 ≈
		// 0.932. For the spike ball they are 9 + 2·√0.5 ≈ 10.414 and 0.965.
		Assert.Equal(9f + 2f * Mathf.Sqrt(-splash), particles.startSpeed, 4);
		Assert.Equal(0.93f - splash * 0.07f, particles.startLifetime, 4);
		// The pooled copy is changed, not the prefab's particle system.
		Assert.NotEqual(particles.startSpeed, dw.splashParticles.GetComponent<ParticleSystem>().startSpeed);
		// The dip spreads along the surface to point 35 within these ten frames, and point 16 is
		// moving ten frames later.
		Assert.True(surface.GetPosition(26).y < -0.01f);
		Assert.True(surface.GetPosition(35).y < -1e-5f); // eight spreading passes an update carry the wave on
		Steps(10);
		Assert.True(Mathf.Abs(surface.GetPosition(16).y) > 1e-4f);
		Steps(60);
		// No particle system remains under the pool 60 frames on.
		Assert.Empty(poolObj.GetComponentsInChildren<ParticleSystem>());
	}

	[Theory, InlineData(0f), InlineData(0.5f)]
	public void UVScrollingSwingsTheTextureOffsetTowardsMaxThenTowardsMin(float start)
	{
		GameObject g = Make("Surface", null, typeof(MeshRenderer));
		// The material starts at offset start, either 0 or 0.5.
		g.GetComponent<MeshRenderer>().sharedMaterial = new Material { mainTextureOffset = new Vector2(start, 0) };
		UVScrollingTest uv = Add<UVScrollingTest>(g);
		uv.max = 0.2f;
		uv.min = -0.2f;
		uv.speed = 12f;
		g.SetActive(true);
		Material m = g.GetComponent<Renderer>().material;
		// Frames steps 1/60 s. By 40 frames the offset has reached start + 0.2, so max and min are
		// taken relative to the starting offset.
		Frames(40);
		Assert.Equal(start + 0.2f, m.mainTextureOffset.x, 3);
		// The offset then swings down past start - 0.19.
		Assert.True(Until(() => m.mainTextureOffset.x < start - 0.19f, 300));
	}

	[Fact]
	public void ClickControlsHangOnThePoleLetGoOnNineAndPushThePlayerSpriteOncePerHang()
	{
		// ClickAt goes through Camera.main, so a camera is made first.
		MakeCamera();
		GameObject hanger = Make("Hanger", null, typeof(Rigidbody2D), typeof(click));
		Rigidbody2D body = hanger.GetComponent<Rigidbody2D>();
		body.gravityScale = 0;
		hanger.SetActive(true);
		// There are three clickable boxes: the pole to hang on, "9" to let go, and the player
		// sprite to push.
		Box("pole", "Default", new Vector3(3, 3), Vector2.one);
		Box("9", "Default", new Vector3(-3, 3), Vector2.one);
		Rigidbody2D sprite = Box("playerSprite", "Default", new Vector3(0, -3), Vector2.one).AddComponent<Rigidbody2D>();
		sprite.gravityScale = 0;
		// This puts the sprite back at rest, clicks a point, runs one frame and returns the upward
		// speed the click gave the sprite.
		System.Func<Vector3, float> push = at =>
		{
			sprite.velocity = Vector2.zero;
			sprite.transform.position = new Vector3(0, -3);
			ClickAt(at);
			Frames(1);
			return sprite.velocity.y;
		};
		Assert.Equal(200f, push(new Vector3(0, -3)), 3);
		// A second push, with no hang in between, gives nothing.
		Assert.Equal(0f, push(new Vector3(0, -3)));
		push(new Vector3(-3, 3));
		Assert.False(body.isKinematic);
		body.velocity = new Vector2(0, -5); // falling as it takes the pole
		push(new Vector3(3, 3));
		Assert.True(body.isKinematic);
		// Taking the pole snaps the hanger to it and stops it.
		Assert.Equal(new Vector2(3, 3), body.position);
		Assert.Equal(Vector2.zero, body.velocity);
		// Hanging gives no new push; after letting go on "9", the next push gives 200 again.
		Assert.Equal(0f, push(new Vector3(0, -3)));
		push(new Vector3(-3, 3));
		Assert.False(body.isKinematic);
		Assert.Equal(200f, push(new Vector3(0, -3)), 3);
	}
}
