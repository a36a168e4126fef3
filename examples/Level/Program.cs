// The start: does Unity's part for one small level and no more. It registers the scenes, builds the level with the
// game's own classes as its scene would hold them, picks the level through GameManager and runs it on the stand-in
// engine, one frame per line of standard input: key or button names (Space, D, A, F, S, Escape, Fire1), an empty line
// for a frame with none, a number for that many frames with none. It prints what changed each frame. At the end of
// input it quits the application, which saves PlayerPrefs, so a second run keeps the progress.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class LevelExample
{
	const int World = 0, Level = 1;

	public static void Main() { Run(Console.In, Console.Out); }

	/// <summary>
	/// Scenes are registered before any load. The level is picked before Application.LoadLevel,
	/// which loads it by its ID. One Engine.Step runs the first frame before State() is first read,
	/// and State() looks up the "player" object that Build creates.
	/// </summary>
	public static void Run(TextReader input, TextWriter output)
	{
		Application.RegisterScene("MainMenu");
		Application.RegisterScene("LoadingScreen");
		// Indices 0 to 41 of world 0 each register the ID from LoadLevelInfo. Only index Level
		// gets Build as its builder; every other ID is registered with none.
		for (int i = 0; i < 42; i++)
		{
			string id = GameManager.Instance.LoadLevelInfo(World, i).ID;
			// The cast is needed because a conditional between a method group and null has no type
			// of its own.
			Application.RegisterScene(id, i == Level ? (Action)Build : null);
		}
		GameManager.Instance.SetCurrentLevel(World, Level);
		output.WriteLine("level " + GameManager.Instance.CurrentLevel.ID + ", lives " + GameManager.Instance.GetLives() +
			", gems " + GameManager.Instance.GetCurrency());
		Application.LoadLevel(GameManager.Instance.CurrentLevel.ID);
		Engine.Step();

		string last = State();
		// frame starts at 1 because the Step above already ran one frame. spawnedAt of -1 means no
		// spawn has been seen yet. spawnPlays is how many "Spawn" entries in the animator's played
		// list are already handled.
		int frame = 1, spawnedAt = -1, spawnPlays = 0;
		string line;
		while ((line = input.ReadLine()) != null)
		{
			int idle;
			// A failed TryParse leaves idle at 0, so any non-number gives count 1 and idle 0. An
			// empty line or "D A" presses its names, if any, and runs one frame. "1" gives count 1
			// and idle 1, so it runs one frame with no press. "0" or a negative number runs no
			// frame at all.
			int count = int.TryParse(line.Trim(), out idle) ? idle : 1;
			if (count == 1 && idle == 0) Press(line);
			for (int i = 0; i < count; i++)
			{
				Engine.Step();
				frame++;
				// The spawn clip's event: SpawningDone half a second after "Spawn" starts, as the clip would send it.
				Animator anim = GameObject.Find("player").GetComponent<Animator>();
				// When the played list holds more "Spawn" entries than handled, the current frame
				// is taken as the spawn start. A later Spawn moves spawnedAt forward and restarts
				// the wait.
				if (anim.played.Count(s => s == "Spawn") > spawnPlays) { spawnPlays++; spawnedAt = frame; }
				// spawnedAt > 0 skips the initial -1. The message goes out once, on exactly the
				// 30th frame after the recorded start.
				if (spawnedAt > 0 && frame - spawnedAt == 30) anim.SendMessage("SpawningDone");
				string now = State();
				// Only fields that differ from the previous frame are printed, so a quiet frame
				// prints nothing.
				if (now != last) output.WriteLine("frame " + frame + ": " + Changes(last, now));
				last = now;
			}
		}
		Application.Quit();
		output.WriteLine("saved: lives " + GameManager.Instance.GetLives() + ", gems " + GameManager.Instance.GetCurrency());
	}

	static void Press(string line)
	{
		// Spaces and commas both separate names, so "Space, D" presses both keys in the same
		// frame.
		foreach (string name in line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			KeyCode key;
			// Fire1 is a button, not a KeyCode, so it is sent as a click at the origin. Every
			// other name must match a KeyCode member exactly; Enum.TryParse here is
			// case-sensitive, so "space" is reported as unknown.
			if (name == "Fire1") Input.Click("Fire1", Vector3.zero);
			else if (Enum.TryParse(name, out key)) Input.Press(key);
			else Console.Error.WriteLine("unknown input " + name);
		}
	}

	/// <summary>
	/// The fields are joined with '|' in a fixed order, and Changes relies on that order and count.
	/// Position is rounded to one decimal, so a move that leaves the rounded text the same is not
	/// reported. The victory and death fields are empty while their screens are off.
	/// </summary>
	static string State()
	{
		GameObject player = GameObject.Find("player");
		PlayerController pc = player.GetComponent<PlayerController>();
		GameUIController ui = GameUIController.instance;
		Vector3 p = player.transform.position;
		return string.Join("|",
			"hero " + (player.GetComponent<SpriteRenderer>().enabled ? (pc.readyToGo ? "ready" : "spawning") : "hidden"),
			string.Format("at ({0:F1}, {1:F1})", p.x, p.y),
			"health " + pc.health,
			"souls " + ui.soulCounterText.text + ui.maxSoulsText.text,
			ui.paused ? "paused" : "running",
			ui.victoryScreen.gameObject.activeSelf ? "victory screen" : "",
			ui.deathScreen.gameObject.activeSelf ? "death screen" : "",
			"lives " + GameManager.Instance.GetLives(),
			"gems " + GameManager.Instance.GetCurrency());
	}

	static string Changes(string before, string now)
	{
		// Fields are compared by position. A field that became empty is dropped, so a screen
		// closing prints nothing. For example, "health 3" becoming "health 2" prints "health 2".
		string[] a = before.Split('|'), b = now.Split('|');
		return string.Join(", ", b.Where((s, i) => s != a[i] && s != ""));
	}

	// ---- the level's scene: what the scene file would hold ----

	static GameObject Make(string name, Transform parent, params Type[] types)
	{
		// Only RectTransform goes to the constructor. The object is then deactivated before the
		// other components are added, so their Awake waits until activation. By then the caller
		// has filled in their fields.
		GameObject g = new GameObject(name, types.Where(t => t == typeof(RectTransform)).ToArray());
		g.SetActive(false);
		// With false, the child keeps its local position, rotation and scale instead of its world
		// ones.
		if (parent != null) g.transform.SetParent(parent, false);
		foreach (Type t in types.Where(t => t != typeof(RectTransform))) g.AddComponent(t);
		return g;
	}

	static T Part<T>(string name, Transform parent, bool active = true) where T : Component
	{
		// The child gets a RectTransform plus T. Passing active as false keeps it off even after
		// its root is turned on.
		GameObject g = Make(name, parent, typeof(RectTransform), typeof(T));
		g.SetActive(active);
		return g.GetComponent<T>();
	}

	static AudioSource Sound(GameObject g) { AudioSource a = g.AddComponent<AudioSource>(); a.clip = new AudioClip { name = g.name + "Click" }; return a; }

	/// <summary>
	/// A layer index becomes its mask bit; for example, layer 8 gives 256.
	/// </summary>
	static int Layer(string name) { return 1 << LayerMask.NameToLayer(name); }

	static void Build()
	{
		// Root objects collect here and are only activated at the end, after every reference is
		// wired.
		var top = new List<GameObject>();

		GameObject ground = Make("Ground", null, typeof(BoxCollider2D));
		ground.layer = LayerMask.NameToLayer("Ground");
		// The 40-wide box centred at x 10 spans x -10 to 30, and its top lies at y 0. The player
		// starts at y 0.5 on top of it.
		ground.transform.position = new Vector3(10, -0.5f, 0);
		ground.GetComponent<BoxCollider2D>().size = new Vector2(40, 1);
		top.Add(ground);

		// The name "player" is what Run and State look it up by.
		GameObject player = Make("player", null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BoxCollider2D),
			typeof(SpriteRenderer), typeof(Animator), typeof(AudioSource));
		player.layer = LayerMask.NameToLayer("Player");
		player.transform.position = new Vector3(0, 0.5f, 0);
		player.GetComponent<Rigidbody2D>().gravityScale = 3f;
		player.GetComponent<Rigidbody2D>().fixedAngle = true;
		player.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.9f);
		PlayerController pc = player.AddComponent<PlayerController>();
		pc.maxSpeed = 5; pc.maxHorizontalSpeed = 15; pc.maxFallSpeed = -15; pc.jumpForce = 600; pc.glideSpeed = -2;
		pc.dashDistance = 4; pc.whipReach = 6; pc.slowMotionDuration = 0.02f;
		pc.whatIsGround = Layer("Ground"); pc.whatIsSlippery = Layer("Slippery"); pc.whatIsSpike = Layer("Spikes"); pc.whatIsPole = Layer("Poles");
		pc.groundCheck = Make("GroundCheck", player.transform).transform;
		// This sits just below the bottom of the 0.9-high box, whose bottom edge is at -0.45.
		pc.groundCheck.localPosition = new Vector3(0, -0.5f, 0);
		pc.rightWallCheck = Make("RightWallCheck", player.transform).transform;
		pc.rightWallCheck.localPosition = new Vector3(0.6f, 0, 0);
		pc.leftWallCheck = Make("LeftWallCheck", player.transform).transform;
		pc.leftWallCheck.localPosition = new Vector3(-0.6f, 0, 0);
		pc.glideParticles = Part<ParticleSystem>("GlideParticles", player.transform);
		pc.jumpDustRight = Part<ParticleSystem>("JumpDustRight", player.transform);
		pc.jumpDustLeft = Part<ParticleSystem>("JumpDustLeft", player.transform);
		pc.runDust = Part<ParticleSystem>("RunDust", player.transform);
		pc.glideAudio = Part<AudioSource>("GlideAudio", player.transform);
		pc.chainAudio = Part<AudioSource>("ChainAudio", player.transform);
		pc.runAudio = Part<AudioSource>("RunAudio", player.transform);
		pc.audioMixer = new UnityEngine.Audio.AudioMixer();
		pc.haloCanvas = Make("HaloCanvas", player.transform);
		pc.haloImg = new[] { Part<Image>("Halo0", pc.haloCanvas.transform, false), Part<Image>("Halo1", pc.haloCanvas.transform, false), Part<Image>("Halo2", pc.haloCanvas.transform, false) };
		pc.fireBallThrowClips = new[] { new AudioClip() };
		pc.chainClips = new[] { new AudioClip() };
		// These root objects are never added to top, so they stay inactive. PlayerController only
		// holds them as references.
		pc.afterImage = Make("AfterImage", null, typeof(SpriteRenderer), typeof(DashAfterImage)).transform;
		pc.chainEffect = Make("Chain", null, typeof(SpriteRenderer), typeof(Rigidbody2D));
		pc.chainEffect.GetComponent<Rigidbody2D>().isKinematic = true;
		pc.bullet = Make("Fireball", null, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Animator), typeof(AudioSource), typeof(PlayerBulletBehavior));
		pc.target = Make("Target", null, typeof(SpriteRenderer));
		pc.blueTarget = Make("BlueTarget", null, typeof(SpriteRenderer));
		pc.poleTarget = Make("PoleTarget", null, typeof(SpriteRenderer));
		top.Add(player);

		foreach (string name in new[] { "MainCamera", "BackgroundCamera" })
		{
			GameObject cam = Make(name, null, typeof(Camera));
			// Only MainCamera gets the MainCamera tag, so Camera.main resolves to it. Only
			// MainCamera is orthographic.
			cam.tag = name == "MainCamera" ? "MainCamera" : "Untagged";
			cam.transform.position = new Vector3(0, 0, -10);
			cam.GetComponent<Camera>().orthographic = name == "MainCamera";
			cam.AddComponent<CameraController>().offsetX = 2;
			top.Add(cam);
		}

		GameObject pool = Make("ChainPool", null, typeof(ChainPool));
		// The pool's parentFolder is the pool's own transform.
		pool.GetComponent<ChainPool>().parentFolder = pool.transform;
		top.Add(pool);

		GameObject soul = Make("Collectible_Soul", null, typeof(CircleCollider2D), typeof(SpriteRenderer));
		soul.tag = "Soul";
		soul.transform.position = new Vector3(6, 0.5f, 0);
		soul.GetComponent<CircleCollider2D>().isTrigger = true;
		Sound(soul);
		soul.AddComponent<Collectible_Soul>().deathEffect = Part<ParticleSystem>("SoulDeathEffect", soul.transform);
		top.Add(soul);

		GameObject end = Make("EndCheckPoint", null, typeof(BoxCollider2D), typeof(Animator), typeof(CheckPoint));
		// The 1-by-3 trigger centred at (14, 1) covers x 13.5 to 14.5 and y -0.5 to 2.5. The soul
		// at x 6 lies on the way there.
		end.transform.position = new Vector3(14, 1, 0);
		end.GetComponent<BoxCollider2D>().isTrigger = true;
		end.GetComponent<BoxCollider2D>().size = new Vector2(1, 3);
		Sound(end);
		top.Add(end);

		top.Add(BuildUI());

		GameObject music = Make("Music", null, typeof(AudioSource));
		music.AddComponent<MusicController>().levelMusics = new[] { new AudioClip { name = "LevelMusic" } };
		top.Add(music);
		top.Add(Make("LifeTimer", null, typeof(LifeTimer)));

		GameObject preview = Make("ZonePreview", null);
		ZonePreview zp = preview.AddComponent<ZonePreview>();
		zp.maxSpeed = 0.5f; zp.zoomDistanceMain = 6;
		Make("FlightPoint1", preview.transform).transform.localPosition = new Vector3(8, 2, 0);
		top.Add(preview);

		// Activating each root runs Awake on the components that Make added while it was inactive.
		// Children that Part left inactive stay off.
		foreach (GameObject g in top) g.SetActive(true);
	}

	static GameObject BuildUI()
	{
		GameObject ui = Make("GameUI", null, typeof(RectTransform));
		Sound(ui);
		GameUIController gc = ui.AddComponent<GameUIController>();
		Transform t = ui.transform;
		gc.fade = Part<Image>("Fade", t).rectTransform;
		// The three shields start hidden; the three health bars start shown.
		gc.shields = Enumerable.Range(0, 3).Select(i => Part<ParticleSystem>("Shield" + i, t, false)).ToArray();
		gc.healthBars = Enumerable.Range(0, 3).Select(i => Part<Image>("HealthBar" + i, t).rectTransform).ToArray();
		gc.dashGauge = Part<Image>("DashGauge", t);
		gc.dashParticles = Part<ParticleSystem>("DashParticles", t);
		gc.soulSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
		gc.soulCounterImage = Part<Image>("SoulCounter", t);
		gc.soulCounterParticles = Part<ParticleSystem>("SoulCounterParticles", t);
		gc.soulCounterText = Part<Text>("SoulCounterText", t);
		gc.maxSoulsText = Part<Text>("MaxSoulsText", t);
		gc.pauseMenu = Part<Image>("PauseMenu", t, false).rectTransform;
		gc.victoryScreen = Part<Image>("VictoryScreen", t, false).rectTransform;
		gc.deathScreen = Part<Image>("DeathScreen", t, false).rectTransform;
		gc.bgOverlay = Part<Image>("BgOverlay", t, false).rectTransform;
		gc.gameOverPanel = Part<Image>("GameOverPanel", t, false).rectTransform;
		gc.lifeTimer = Part<Image>("LifeTimer", t, false).gameObject;
		gc.Preview = Part<Image>("Preview", t, false).gameObject;
		gc.HUD = Part<Image>("HUD", t, false).gameObject;
		gc.FrameHUD = Part<Image>("FrameHUD", t, false).gameObject;
		gc.getMoreLivesText = Part<Image>("GetMoreLivesText", t, false).gameObject;
		gc.getMoreLivesEffect = Part<Image>("GetMoreLivesEffect", t, false).gameObject;

		// LevelEnd sits under the victory screen, so it stays inactive in the hierarchy until that
		// screen is shown. It reuses the UI's fade.
		LevelEnd levelEnd = Part<LevelEnd>("LevelEnd", gc.victoryScreen);
		levelEnd.fade = gc.fade;
		levelEnd.souls = Part<Text>("Souls", levelEnd.transform);
		levelEnd.currency = Part<Text>("Currency", levelEnd.transform);
		levelEnd.name = Part<Text>("Name", levelEnd.transform);
		levelEnd.thumbsUpShot = Part<Image>("ThumbsUp", levelEnd.transform, false).gameObject;
		gc.levelEnd = levelEnd;

		// ShopUIController goes on the GameUI root, which stays active, while its shop panel
		// starts hidden.
		ShopUIController shop = ui.AddComponent<ShopUIController>();
		shop.shopPanel = Part<Image>("Shop", t, false).gameObject;
		shop.fade = Part<Image>("ShopFade", t, false).gameObject;
		shop.currencyPanel = Part<Image>("CurrencyPanel", shop.shopPanel.transform).rectTransform;
		return ui;
	}
}
