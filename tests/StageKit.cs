// Helpers of the tutorial, cut scene and camera tests: UI nodes, a stopped-safe hero, the game UI and cameras.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public abstract class StageTest : GameTest
{
	public override void Dispose() { Screen.width = 1280; Screen.height = 720; base.Dispose(); }

	/// <summary>An inactive UI node (RectTransform) with the given components.</summary>
	protected static GameObject Ui(string name, Transform parent, params Type[] types)
	{
		return Make(name, parent, new[] { typeof(RectTransform) }.Concat(types).ToArray());
	}

	protected static RectTransform Rt(GameObject g) { return (RectTransform)g.transform; }

	/// <summary>Gives every unset public scene-object field of b its own child named after the field: GameObjects
	/// inactive, components active (a RectTransform with an Image, as the game's panels are).</summary>
	protected static void WireRest(MonoBehaviour b)
	{
		foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			if (f.GetValue(b) != null || !(t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))) continue;
			GameObject g = Ui(f.Name, b.transform, t == typeof(GameObject) ? new Type[0] : new[] { t == typeof(RectTransform) ? typeof(Image) : t });
			if (t == typeof(GameObject)) { f.SetValue(b, g); continue; }
			g.SetActive(true);
			f.SetValue(b, t == typeof(RectTransform) ? g.transform : g.GetComponent(t));
		}
	}

	/// <summary>The hero on "player": Awake, ToggleStop, Spawn, ShowTutorial and its animation events work; its
	/// component stays disabled so its own updates (which need a whole level) do not run.</summary>
	protected static PlayerController Player(Vector3 at, GameObject tutorialUI = null)
	{
		GameObject g = Make("player", null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer),
			typeof(Animator), typeof(AudioSource), typeof(PlayerController));
		g.transform.position = at;
		g.GetComponent<Rigidbody2D>().gravityScale = 0f;
		PlayerController pc = g.GetComponent<PlayerController>();
		pc.enabled = false;
		g.GetComponent<SpriteRenderer>().enabled = false; // hidden until Spawn, as its Start leaves it
		pc.maxSpeed = 5f;
		pc.runAudio = g.GetComponent<AudioSource>();
		pc.tutorialUI = tutorialUI;
		g.SetActive(true);
		return pc;
	}

	/// <summary>The level's game UI with its pause menu, overlay, preview and HUD panels (inactive).</summary>
	protected static GameUIController GameUI()
	{
		GameObject g = Ui("GameUI", null, typeof(AudioSource), typeof(GameUIController));
		GameUIController ui = g.GetComponent<GameUIController>();
		ui.bgOverlay = Rt(Ui("Overlay", g.transform));
		ui.pauseMenu = Rt(Ui("PauseMenu", g.transform));
		ui.Preview = Ui("Preview", g.transform);
		ui.HUD = Ui("HUD", g.transform);
		ui.FrameHUD = Ui("FrameHUD", g.transform);
		g.SetActive(true);
		return ui;
	}

	/// <summary>A camera at z -10 with a CameraController (Awake needs the "player" in the scene).</summary>
	protected static CameraController Cam(string name, float offsetX = 0f, float offsetY = 0f)
	{
		GameObject g = Make(name, null, typeof(Camera), typeof(CameraController));
		if (name == "MainCamera") g.tag = "MainCamera";
		g.transform.position = new Vector3(0, 0, -10);
		CameraController c = g.GetComponent<CameraController>();
		c.offsetX = offsetX;
		c.offsetY = offsetY;
		g.SetActive(true);
		return c;
	}

	protected static void Tap(TouchPhase phase = TouchPhase.Began) { Input.SetTouches(new Touch { phase = phase }); Engine.Step(); }
}
