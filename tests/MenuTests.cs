// The main menu, and UITest: the wiring shared by the menu, map and level UI tests.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public abstract class UITest : GameTest
{
	/// <summary>An inactive UI object (RectTransform) with the given components.</summary>
	protected static GameObject UI(string name, Transform parent = null, params Type[] types)
	{
		// Make is called with the RectTransform type, giving every UI object a RectTransform.
		GameObject g = Make(name, parent, typeof(RectTransform));
		foreach (Type t in types) g.AddComponent(t);
		return g;
	}

	/// <summary>
	/// Adds T (and an AudioSource with a clip) to the inactive g and wires each unset public field for a scene object
	/// to a new inactive child named after the field: a GameObject (with Image and Animator), a RectTransform (with
	/// an Image, as fades need) or another engine component; sprites and clips are new.
	/// </summary>
	protected static T Wire<T>(GameObject g) where T : MonoBehaviour
	{
		// The AudioSource is added before T and only if missing, so a source already on g is kept.
		if (g.GetComponent<AudioSource>() == null) Add<AudioSource>(g).clip = new AudioClip();
		T b = Add<T>(g);
		// GetFields lists public fields, static ones included. The engine-assembly check below
		// keeps fields of the game's own types, such as MusicController.instance, untouched.
		foreach (FieldInfo f in typeof(T).GetFields())
		{
			Type t = f.FieldType;
			object v = null;
			// Fields that are already set, for example by an initializer, are left as they are.
			if (f.GetValue(b) != null) continue;
			// The Animator lets tests read trigger parameters, as the menu mask test does.
			if (t == typeof(GameObject)) v = UI(f.Name, g.transform, typeof(Image), typeof(Animator));
			else if (t == typeof(RectTransform)) v = UI(f.Name, g.transform, typeof(Image)).transform;
			else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(GameObject).Assembly)
				v = UI(f.Name, g.transform, t).GetComponent(t);
			else if (t == typeof(Sprite) || t == typeof(AudioClip)) v = Activator.CreateInstance(t);
			// Arrays and other types get no value, so callers must set them by hand.
			if (v != null) f.SetValue(b, v);
		}
		return b;
	}

	protected static void Press(KeyCode key) { Input.Press(key); Frames(1); }

	/// <summary>Scenes as built: MainMenu (0), LoadingScreen (1), then each level id of the default data (2 to 43).</summary>
	protected static void RegisterScenes(Action menu = null, Action loading = null, Action level = null)
	{
		// Registration order fixes the build indices: MainMenu 0, LoadingScreen 1, and level i at
		// i + 2. A null action registers a scene with no builder.
		Application.RegisterScene("MainMenu", menu);
		Application.RegisterScene("LoadingScreen", loading);
		// Levels 0 to 41, which is 42 scenes.
		for (int i = 0; i < 42; i++) Application.RegisterScene(Game.LoadLevelInfo(0, i).ID, level);
	}

	/// <summary>
	/// Five reductions take a full set of lives to zero.
	/// </summary>
	protected static void NoLives() { for (int i = 0; i < 5; i++) Game.ReduceLives(); }
}

public class MenuTests : UITest
{
	static MainMenuController Menu()
	{
		GameObject g = UI("MainMenu");
		MainMenuController m = Wire<MainMenuController>(g);
		m.buttonPanelTweener = Add<BatchTweener>(UI("ButtonPanel", g.transform));
		m.buttonPanelTweener.tweens = new[] { Add<TweenOnPlay>(UI("PlayTween", g.transform, typeof(Image))) };
		// Made fully transparent, so a later alpha of 1 shows the tween was played again.
		m.buttonPanelTweener.tweens[0].GetComponent<Image>().color = Color.clear;
		// Wired children start inactive. The play button is turned on as the menu's visible start.
		m.playButton.SetActive(true);
		g.SetActive(true);
		Frames(1);
		return m;
	}

	/// <summary>
	/// Counts only the burn clip among the one-shots played on the menu's source.
	/// </summary>
	static int Burns(MainMenuController m) { return m.GetComponent<AudioSource>().oneShots.FindAll(c => c == m.burnClip).Count; }

	[Fact]
	public void MenuUnpausesRevealsTheMapOnceAndEscapeLeavesTheMapOrAsksToQuitUnlessTheShopIsOpen()
	{
		// Time is stopped and the intro flags cleared first, so the menu can be seen restoring
		// both.
		Time.timeScale = 0;
		Game.PlayFrogIntro = Game.PlayGolemIntro = Game.PlayHandIntro = false;
		MainMenuController m = Menu();
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Game.PlayFrogIntro && Game.PlayGolemIntro && Game.PlayHandIntro);

		m.ShowMap();
		Frames(30);
		// The second ShowMap, 30 frames in, must not trigger anything new: the mask holds a single
		// "Play" parameter, and the burn plays once.
		m.ShowMap();
		Assert.Equal("Play", Assert.Single(m.maskObject.GetComponent<Animator>().parameters).Key);
		Frames(32);
		Assert.Equal(1, Burns(m));
		Assert.True(m.bottomPanel.activeSelf && m.backButton.activeSelf && m.maskObject.activeSelf);
		Assert.False(m.playButton.activeSelf || m.logo.activeSelf || m.burnObject.activeSelf || m.fireballSelection.activeSelf);

		Press(KeyCode.Escape);
		Assert.True(m.playButton.activeSelf && m.logo.activeSelf && m.miscButton.activeSelf);
		Assert.False(m.bottomPanel.activeSelf || m.maskObject.activeSelf || m.backButton.activeSelf);
		Assert.Same(m.defaultMask, m.maskObject.GetComponent<Image>().sprite);
		Assert.Equal(1f, m.buttonPanelTweener.tweens[0].GetComponent<Image>().color.a);

		// With the shop open, Escape must not ask to quit. With it closed, Escape asks.
		Game.Shop = true;
		Press(KeyCode.Escape);
		Assert.False(m.quitConfirmation.activeSelf);
		Game.Shop = false;
		Press(KeyCode.Escape);
		Assert.True(m.quitConfirmation.activeSelf);
		m.HideQuitConfirmation();
		Assert.False(m.quitConfirmation.activeSelf);

		m.ToggleCredits(true);
		Assert.True(m.creditsPanel.activeSelf);
		Assert.Empty(Debug.errors);

		Game.AddCurrency(77);
		m.Quit(); // the confirmation's Yes: the progress outlives the process
		// Reloading prefs and starting anew stands in for a fresh process, so the 77 must come
		// back from storage.
		PlayerPrefs.Reload();
		NewStart();
		Assert.Equal(77, Game.GetCurrency());
	}

	[Fact]
	public void MapShowsTheFireballChoiceWithTheSpecialWeapon()
	{
		Game.SpecialWeaponUnlocked = true;
		MainMenuController m = Menu();
		m.ShowMap();
		// 62 frames let the map reveal finish before the fireball choice is checked.
		Frames(62);
		Assert.True(m.fireballSelection.activeSelf);
	}

	[Theory, InlineData(true), InlineData(false)]
	public void DrawerButtonTurnsAndSlidesItsDrawer382UpThenDownIgnoringPressesMidTween(bool info)
	{
		MainMenuController m = Menu();
		RectTransform button = UI("Button").GetComponent<RectTransform>(), drawer = info ? m.infoMask : m.settingsMask;
		Action press = () => { if (info) m.RotateInfoButton(button); else m.RotateSettingsButton(button); };
		press();
		// The second press lands 10 frames into the tween and is ignored. By frame 32 the drawer
		// is at 382 and the button has turned 180 degrees.
		Frames(10);
		press();
		Frames(22);
		Assert.Equal(382f, drawer.anchoredPosition.y, 2);
		Assert.Equal(180f, Quaternion.Angle(Quaternion.identity, button.rotation), 1);
		// A third press returns both the drawer and the button to 0 over 32 frames.
		press();
		Frames(32);
		Assert.Equal(0f, drawer.anchoredPosition.y, 2);
		Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, button.rotation), 1);
	}

	[Theory, InlineData(false, 0.5f), InlineData(true, 1f)]
	public void TutorialsPanelShowsTheAttackTutorialFadedWithoutFireBalls(bool fireBalls, float alpha)
	{
		Game.PlayerHasFireBalls = fireBalls;
		MainMenuController m = Menu();
		m.ShowTutorials();
		Assert.True(m.tutorialPanel.activeSelf);
		// Without fireballs, all three parts of the attack tutorial are drawn at half alpha.
		Assert.Equal(alpha, m.attackBackground.color.a);
		Assert.Equal(alpha, m.attackHero.color.a);
		Assert.Equal(alpha, m.attackText.color.a);
		m.HideTutorials();
		// After 20 frames both the panel and its fade are hidden.
		Frames(20);
		Assert.False(m.tutorialPanel.activeSelf || m.fade.gameObject.activeSelf);
	}

	[Theory]
	[InlineData(1, false, null)]
	[InlineData(1, true, "attackPanel")]
	[InlineData(2, false, "dashPanel")]
	[InlineData(4, false, "jumpPanel")]
	[InlineData(9, false, "slowPanel")]
	public void ShowTutorialOpensATutorialWindowOnItsPanel(int number, bool fireBalls, string panel)
	{
		Game.PlayerHasFireBalls = fireBalls;
		MainMenuController m = Menu();
		m.tutorialUI = UI("TutorialUI");
		// tutorialUI acts as the template that ShowTutorial copies. Its panels are wired here as
		// TutorialObjects.
		TutorialController prefab = Wire<TutorialController>(m.tutorialUI);
		foreach (GameObject p in new[] { prefab.attackPanel, prefab.dashPanel, prefab.floatPanel, prefab.jumpPanel, prefab.slowPanel })
			Wire<TutorialObject>(p);
		prefab.buttons = new[] { UI("Replay", m.tutorialUI.transform, typeof(Button)) };
		m.tutorialUI.SetActive(true);
		m.ShowTutorial(number);
		Frames(1);
		TutorialController[] open = UnityEngine.Object.FindObjectsOfType<TutorialController>();
		// An opened tutorial adds a copy beside the template. Tutorial 1 without fireballs opens
		// none.
		Assert.Equal(panel == null ? 1 : 2, open.Length);
		if (panel != null)
		{
			// open[1] is taken as the opened copy, with the template found first.
			TutorialController ui = open[1];
			foreach (FieldInfo f in typeof(TutorialController).GetFields())
				if (f.Name.EndsWith("Panel")) Assert.Equal(f.Name == panel, ((GameObject)f.GetValue(ui)).activeSelf);
		}
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void OutOfLivesEffectFollowsTheLivesEachSecond()
	{
		NoLives();
		MainMenuController m = Menu();
		Assert.True(m.outOfLivesEffect.activeSelf);
		Game.AddLives(1);
		// At 30 frames the effect still shows. By 62 frames it has followed the new life, so the
		// lives are checked about once a second.
		Frames(30);
		Assert.True(m.outOfLivesEffect.activeSelf);
		Frames(32);
		Assert.False(m.outOfLivesEffect.activeSelf);
	}

	[Fact]
	public void ResetDataBringsBackTheDefaultProgress()
	{
		Game.AddCurrency(500);
		Game.UnlockLevel(0, 1);
		// Reset clears the 500 currency and locks level 1 again.
		Menu().ResetData();
		Assert.Equal(0, Game.GetCurrency());
		Assert.False(Game.LoadLevelInfo(0, 1).Unlocked);
	}
}
