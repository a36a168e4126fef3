// Test helper (no tests here): the hero's level scene as a loaded level holds it, for the hero, level objects,
// enemies and bosses. Build() makes "player" (PlayerController and its parts wired), "MainCamera" and
// "BackgroundCamera" (CameraController), a ChainPool, a "GameUI" (GameUIController with its HUD and screens) and
// a long ground on the Ground layer; prefabs sit under an inactive "Prefabs" object, as assets do.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;

public static class HeroScene
{
	public const float Dt = 0.02f;   // one frame = one physics step

	/// <summary>What Build made. Nothing runs before the first Engine.Step; add level objects before it.</summary>
	public class Level
	{
		public PlayerController hero;
		public Rigidbody2D body;
		public Animator anim;
		public GameUIController ui;
		public ChainPool pool;
		public Transform prefabs;
		public Vector3 pos { get { return hero.transform.position; } }
		public bool facingRight { get { return hero.PlayerIsFacingRight(); } }
	}

	/// <summary>The level with the hero at start (his feet on the ground at y 0 by default). tune sets the
	/// hero's fields before Awake (Awake keeps maxSpeed and gravity as the defaults).</summary>
	public static Level Build(Vector3? start = null, Action<PlayerController> tune = null)
	{
		if (GameManager.Instance.CurrentLevel == null) GameManager.Instance.SetCurrentLevel(0, 1);
		Level l = new Level();
		l.prefabs = Inactive("Prefabs").transform;

		GameObject poolObj = Inactive("ChainPool");
		l.pool = poolObj.AddComponent<ChainPool>();
		l.pool.parentFolder = poolObj.transform;
		poolObj.SetActive(true);

		GameObject ui = Inactive("GameUI");
		ui.AddComponent<AudioSource>().clip = new AudioClip { name = "click" };
		l.ui = ui.AddComponent<GameUIController>();
		Wire(l.ui);
		foreach (Component c in new Component[] { l.ui.victoryScreen, l.ui.deathScreen, l.ui.gameOverPanel, l.ui.bgOverlay, l.ui.pauseMenu })
			c.gameObject.SetActive(false);
		ui.SetActive(true);

		Box("Ground", "Ground", new Vector3(0, -1), new Vector2(200, 2));

		GameObject p = Inactive("player");
		p.layer = LayerMask.NameToLayer("Player");
		p.transform.position = start ?? new Vector3(0, 0.5f);
		l.body = p.AddComponent<Rigidbody2D>();
		l.body.gravityScale = 3f;
		l.body.freezeRotation = true;
		p.AddComponent<CircleCollider2D>().radius = 0.5f;
		BoxCollider2D box = p.AddComponent<BoxCollider2D>();
		box.size = new Vector2(0.6f, 0.6f);
		box.offset = new Vector2(0, 0.3f);
		p.AddComponent<SpriteRenderer>();
		l.anim = p.AddComponent<Animator>();
		p.AddComponent<AudioSource>();
		PlayerController h = l.hero = p.AddComponent<PlayerController>();
		h.whatIsGround = LayerMask.GetMask("Ground");
		h.whatIsSlippery = LayerMask.GetMask("Slippery");
		h.whatIsSpike = LayerMask.GetMask("Spikes");
		h.whatIsPole = LayerMask.GetMask("Poles");
		h.maxSpeed = 5; h.maxHorizontalSpeed = 15; h.maxFallSpeed = -15; h.dashDistance = 4; h.glideSpeed = -2;
		h.jumpForce = 600; h.whipReach = 8; h.slowMotionDuration = 0.01f;
		h.audioMixer = new AudioMixer();
		h.audioMixer.SetFloat("Pitch", 1f);
		h.chainEffect = Prefab(l, "ChainLink", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(FireEffectBehaviour));
		h.chainEffect.layer = LayerMask.NameToLayer("Chain");
		h.chainEffect.GetComponent<CircleCollider2D>().isTrigger = true;
		h.chainEffect.GetComponent<CircleCollider2D>().radius = 0.05f;
		h.afterImage = Prefab(l, "AfterImage", typeof(SpriteRenderer), typeof(DashAfterImage)).transform;
		h.bullet = Bullet(l.prefabs);
		h.target = Prefab(l, "Target", typeof(Target));
		h.blueTarget = Prefab(l, "BlueTarget", typeof(Target));
		h.poleTarget = Prefab(l, "PoleTarget", typeof(Target));
		Wire(h);
		h.groundCheck.localPosition = new Vector3(0, -0.55f);
		// The sprite faces left at scale 1 (the first step flips him to run right): the left check is the front one.
		h.leftWallCheck.localPosition = new Vector3(-0.55f, 0);
		h.rightWallCheck.localPosition = new Vector3(0.55f, 0);
		if (tune != null) tune(h);
		p.SetActive(true);

		foreach (string name in new[] { "MainCamera", "BackgroundCamera" })
		{
			GameObject cam = MakeCamera(name, name == "MainCamera" ? "MainCamera" : "Untagged", false);
			cam.AddComponent<CameraController>().offsetX = 2f;
			cam.SetActive(true);
		}
		return l;
	}

	/// <summary>A camera (orthographic, size 5) at z -10; active unless asked otherwise.</summary>
	public static GameObject MakeCamera(string name = "MainCamera", string tag = "MainCamera", bool active = true)
	{
		GameObject cam = Inactive(name);
		cam.tag = tag;
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>();
		cam.SetActive(active);
		return cam;
	}

	/// <summary>A still box collider on a layer (a trigger if asked), active.</summary>
	public static GameObject Box(string name, string layer, Vector3 center, Vector2 size, bool trigger = false)
	{
		GameObject g = new GameObject(name);
		g.layer = LayerMask.NameToLayer(layer);
		g.transform.position = center;
		BoxCollider2D c = g.AddComponent<BoxCollider2D>();
		c.size = size;
		c.isTrigger = trigger;
		return g;
	}

	/// <summary>An inactive GameObject under the level's "Prefabs" (an asset: copies of it are active).</summary>
	public static GameObject Prefab(Level l, string name, params Type[] components)
	{
		GameObject g = new GameObject(name, components);
		g.transform.SetParent(l.prefabs, false);
		return g;
	}

	/// <summary>The player's fire/frost ball, named "PlayerBullet", as a prefab under parent.</summary>
	public static GameObject Bullet(Transform parent)
	{
		GameObject g = new GameObject("PlayerBullet", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer),
			typeof(Animator), typeof(AudioSource));
		g.transform.SetParent(parent, false);
		g.GetComponent<Rigidbody2D>().isKinematic = true;
		CircleCollider2D c = g.GetComponent<CircleCollider2D>();
		c.isTrigger = true;
		c.radius = 0.2f;
		PlayerBulletBehavior b = g.AddComponent<PlayerBulletBehavior>();
		b.speed = 10f;
		Wire(b);
		return g;
	}

	/// <summary>Fills each unset public field of m that holds a GameObject, a Component or an array of three of
	/// them (a new child named after the field), or a clip, sprite, material or mixer (a new record).
	/// Game scripts made this way are wired too.</summary>
	public static void Wire(MonoBehaviour m)
	{
		foreach (FieldInfo f in m.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object v = f.GetValue(m);
			if (f.DeclaringType.Assembly == typeof(MonoBehaviour).Assembly || (v != null && !(v is UnityEngine.Object o && !o))) continue;
			Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || t.IsAbstract || t == typeof(UnityEngine.Object)) continue;
			object[] made = Enumerable.Range(0, f.FieldType.IsArray ? 3 : 1).Select(i => New(t, f.Name + (f.FieldType.IsArray ? i.ToString() : ""), m.transform)).ToArray();
			if (f.FieldType.IsArray) { Array a = Array.CreateInstance(t, 3); made.CopyTo(a, 0); f.SetValue(m, a); }
			else f.SetValue(m, made[0]);
		}
	}

	static object New(Type t, string name, Transform parent)
	{
		if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
		{
			UnityEngine.Object o = (UnityEngine.Object)Activator.CreateInstance(t);
			o.name = name;
			return o;
		}
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent, false);
		if (t == typeof(GameObject)) return g;
		Component c = g.AddComponent(t);
		if (c is MonoBehaviour && t.Assembly != typeof(MonoBehaviour).Assembly) Wire((MonoBehaviour)c);
		return c;
	}

	static GameObject Inactive(string name)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		return g;
	}

	/// <summary>A "Fire1" click (press and release) in the next frame at a world point, through Camera.main.</summary>
	public static void ClickAt(Vector3 world) { Input.Click("Fire1", Camera.main.WorldToScreenPoint(world)); }

	/// <summary>A one-finger swipe in screen pixels: it begins in one frame, moves to `to` in the next, as far again
	/// in a third, and lifts in a fourth (with the "Fire1" release a device gives for it).</summary>
	public static void Swipe(Vector2 from, Vector2 to)
	{
		Input.SetTouches(new Touch { phase = TouchPhase.Began, position = from });
		Engine.Step(Dt);
		Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = to, deltaPosition = to - from });
		Engine.Step(Dt);
		Input.SetTouches(new Touch { phase = TouchPhase.Moved, position = to * 2 - from, deltaPosition = to - from });
		Engine.Step(Dt);
		Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = to * 2 - from });
		Input.Click("Fire1", to * 2 - from);
		Engine.Step(Dt);
	}

	/// <summary>Steps frames of dt until done holds (true) or max frames have passed (false).</summary>
	public static bool Until(Func<bool> done, int max = 300, float dt = Dt)
	{
		for (int i = 0; i < max; i++)
		{
			if (done()) return true;
			Engine.Step(dt);
		}
		return done();
	}

	/// <summary>Steps n frames of Dt (GameTest.Frames steps 1/60 s).</summary>
	public static void Steps(int n) { for (int i = 0; i < n; i++) Engine.Step(Dt); }
}
