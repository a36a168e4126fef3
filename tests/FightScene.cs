// Stand-in scenes for the enemy and boss tests: prefabs kept out of the scene, walls, the hero with what
// PlayerController finds (cameras, game UI, music, pool, tutorial), the hero's fire balls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class FightTest : GameTest
{
	protected static readonly int Enemy = LayerMask.NameToLayer("Enemy"), Boss = LayerMask.NameToLayer("Boss");
	protected static readonly int GroundMask = LayerMask.GetMask("Ground");
	readonly Dictionary<Animator, int> seen = new Dictionary<Animator, int>();
	readonly Transform prefabs;
	protected PlayerController pc;
	protected MusicController music;

	protected FightTest()
	{
		UnityEngine.Random.InitState(7);
		prefabs = new GameObject("Prefabs").transform;
		prefabs.gameObject.SetActive(false);
		GameObject pool = Make("Pool", null, typeof(ChainPool));
		pool.GetComponent<ChainPool>().parentFolder = pool.transform;
		pool.SetActive(true);
	}

	/// <summary>An inactive object at (x, y) under parent.</summary>
	protected static GameObject At(string name, float x, float y, Transform parent, params Type[] types)
	{
		GameObject g = Make(name, parent, types);
		g.transform.position = new Vector3(x, y, 0);
		return g;
	}

	protected static GameObject On(GameObject g) { g.SetActive(true); return g; }
	protected static T Get<T>(GameObject g) { return g.GetComponent<T>(); }
	protected static AudioClip Clip(string name) { return new AudioClip { name = name }; }
	protected static void Send(GameObject g, string method, object arg = null) { g.SendMessage(method, arg); }

	/// <summary>A prefab: an active object under an inactive holder, out of the scene as a prefab asset is.</summary>
	protected GameObject Prefab(string name, params Type[] types) { return On(Make(name, prefabs, types)); }

	/// <summary>A solid box w × h centred at (x, y) on a layer.</summary>
	protected static GameObject Box(string name, float x, float y, float w, float h, string layer = "Ground")
	{
		GameObject g = At(name, x, y, null, typeof(BoxCollider2D), typeof(SpriteRenderer));
		g.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
		g.layer = LayerMask.NameToLayer(layer);
		return On(g);
	}

	/// <summary>The hero standing still at (x, y) (no speed, no gravity), both cameras, the game UI and the music.</summary>
	protected PlayerController Hero(float x, float y)
	{
		GameObject p = At("player", x, y, null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BoxCollider2D),
			typeof(SpriteRenderer), typeof(AudioSource), typeof(Animator), typeof(PlayerController), typeof(ParticleSystem));
		p.layer = LayerMask.NameToLayer("Player");
		Get<Rigidbody2D>(p).gravityScale = 0;
		Get<BoxCollider2D>(p).enabled = false;
		pc = Get<PlayerController>(p);
		pc.whatIsGround = GroundMask;
		pc.groundCheck = pc.leftWallCheck = pc.rightWallCheck = p.transform;
		pc.haloImg = new Image[3];
		pc.runDust = pc.glideParticles = Get<ParticleSystem>(p);
		pc.runAudio = pc.glideAudio = pc.chainAudio = Get<AudioSource>(p);
		pc.bossAbsorbClip = Clip("absorb");
		pc.chainEffect = Prefab("Chain", typeof(Rigidbody2D));
		pc.afterImage = Prefab("AfterImage").transform;
		pc.poleTarget = Prefab("PoleTarget");
		GameObject tutorial = Prefab("TutorialUI", typeof(TutorialController));
		TutorialController tc = Get<TutorialController>(tutorial);
		tc.attackPanel = Make("AttackPanel", tutorial.transform, typeof(TutorialObject));
		TutorialObject panel = Get<TutorialObject>(tc.attackPanel);
		panel.titlePanel = panel.characterImagePanel = tc.vLine = tc.hLine = tc.fade = Rect("Lines", tutorial.transform);
		tc.buttons = new[] { Make("Replay", tutorial.transform, typeof(Button)) };
		pc.tutorialUI = tutorial;
		On(p);
		foreach (string name in new[] { "MainCamera", "BackgroundCamera" })
			On(At(name, x, y, null, typeof(Camera), typeof(CameraController))).tag = name;
		GameObject ui = At("UI", 0, 0, null, typeof(AudioSource), typeof(GameUIController));
		GameUIController gui = Get<GameUIController>(ui);
		gui.bgOverlay = gui.pauseMenu = gui.fade = Rect("Fade", ui.transform);
		On(ui);
		music = Get<MusicController>(On(At("Music", 0, 0, null, typeof(AudioSource), typeof(MusicController))));
		music.levelMusics = new[] { Clip("level") };
		music.bossMusic = Clip("boss");
		music.ambientChant = Clip("chant");
		music.ambientIcy = Clip("icy");
		return pc;
	}

	static RectTransform Rect(string name, Transform parent) { return Get<RectTransform>(Make(name, parent, typeof(RectTransform), typeof(Image))); }

	/// <summary>A hero's fire ball at (x, y) flying towards (tx, ty), as PlayerController throws it.</summary>
	protected static GameObject Fireball(float x, float y, float tx, float ty)
	{
		GameObject b = At("PlayerBullet(Clone)", x, y, null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer),
			typeof(AudioSource), typeof(Animator), typeof(ParticleSystem), typeof(PlayerBulletBehavior));
		Get<Rigidbody2D>(b).isKinematic = true;
		Get<CircleCollider2D>(b).isTrigger = true;
		Get<CircleCollider2D>(b).radius = 0.25f;
		PlayerBulletBehavior pb = Get<PlayerBulletBehavior>(b);
		pb.destination = new Vector3(tx, ty, 0);
		pb.speed = 15;
		pb.explosionClips = new[] { Clip("boom") };
		pb.explosion = pb.frostplosion = Get<ParticleSystem>(b);
		return On(b);
	}

	/// <summary>A boss's soul: sound and a child particle system.</summary>
	protected GameObject Soul()
	{
		GameObject soul = Prefab("Soul", typeof(AudioSource));
		On(Make("Sparks", soul.transform, typeof(ParticleSystem)));
		return soul;
	}

	/// <summary>Seconds of 1/30 s frames while clips send their animation events as Unity would: each state played, or
	/// bool parameter set, named in clipEvents (pairs: clip, method) sends the method to the object's scripts that have
	/// it; the bool is then cleared, as the animator of a pooled object is reset on reuse.</summary>
	protected void Animate(float seconds, params string[] clipEvents) { Animate(seconds, () => false, clipEvents); }

	/// <summary>As Animate, stopping early once until holds; tells whether it did.</summary>
	protected bool Animate(float seconds, Func<bool> until, params string[] clipEvents)
	{
		for (float t = 0; t < seconds - 1e-4f; t += 1 / 30f)
		{
			if (until()) return true;
			Engine.Step(1 / 30f);
			foreach (Animator a in UnityEngine.Object.FindObjectsOfType<Animator>())
			{
				int n;
				seen.TryGetValue(a, out n);
				seen[a] = a.played.Count;
				foreach (int i in Enumerable.Range(0, clipEvents.Length / 2).Where(i => a.played.Skip(n).Contains(clipEvents[2 * i]) || a.GetBool(clipEvents[2 * i])).ToList())
				{
					a.parameters.Remove(clipEvents[2 * i]);
					a.gameObject.SendMessage(clipEvents[2 * i + 1], null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		return until();
	}
}
