// Progress kept, lives, level progress, settings and flags.
using System;
using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Helpers for the progress, shop and store tests.</summary>
public abstract class ProgressTest : GameTest
{
	/// <summary>
	/// The save file sits in the per-process data folder, which every test empties, so the file
	/// exists only when a test writes it.
	/// </summary>
	protected static string SavePath { get { return Path.Combine(DataPath, "GameManager_current.txt"); } }

	/// <summary>An active GameObject with a Text and the given behaviour.</summary>
	protected static Text Label<T>(string name) where T : Component
	{
		// Make returns the object inactive, and it is activated here at once, unlike Ui, so the
		// label behaviour is already live when the test steps frames.
		GameObject g = Make(name, null, typeof(Text), typeof(T));
		g.SetActive(true);
		return g.GetComponent<Text>();
	}

	/// <summary>
	/// The object stays inactive so the caller can wire fields before Awake runs; the RectTransform
	/// replaces the plain Transform, as UI nodes need.
	/// </summary>
	protected static T Ui<T>(string name, Transform parent = null) where T : Component
	{
		return Make(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();
	}

	/// <summary>The shop as a scene holds it: controller, panel, fade, confirmation window, gem panel.</summary>
	protected static ShopUIController Shop()
	{
		// The root stays inactive while every field is wired and is activated last, so
		// ShopUIController wakes with the whole layout in place.
		GameObject g = Make("Shop");
		ShopUIController shop = Add<ShopUIController>(g);
		shop.shopPanel = Make("ShopPanel", g.transform);
		shop.fade = Make("Fade", g.transform);
		shop.currencyPanel = Ui<RectTransform>("Gems", g.transform);
		shop.currencyPanel.gameObject.SetActive(true);
		ConfirmationWindow w = shop.confirmationWindow = Ui<ConfirmationWindow>("Confirm", g.transform);
		w.itemTitle = Ui<Text>("Title", w.transform);
		w.itemPrice = Ui<Text>("Price", w.transform);
		w.itemTitle.gameObject.SetActive(true);
		w.itemPrice.gameObject.SetActive(true);
		g.SetActive(true);
		return shop;
	}

	/// <summary>
	/// Each lost life goes through ReduceLives, the same path as in play, and then the gems are
	/// added; from the default 5 lives, Played(2, 0) leaves 3.
	/// </summary>
	protected static void Played(int lostLives, int gems)
	{
		for (int i = 0; i < lostLives; i++) Game.ReduceLives();
		Game.AddCurrency(gems);
	}
}

public class ProgressTests : ProgressTest
{
	[Fact]
	public void ProgressIsSavedAndOutlivesTheProcess()
	{
		// The timer is made active before the play so that its quit handler is in the scene when
		// SendToAll runs.
		GameObject timer = Make("LifeTimer", null, typeof(LifeTimer));
		timer.SetActive(true);
		Played(1, 1234);
		Game.Music = false;
		Engine.SendToAll("OnApplicationQuit"); // the life timer writes PlayerPrefs to disk

		// Reload drops unsaved PlayerPrefs and reads the disk again, and NewStart rebuilds
		// GameManager from that, so 5 lives minus 1 must come back as 4, with the gems and the
		// music flag kept.
		PlayerPrefs.Reload();
		NewStart();

		Assert.Equal(1234, Game.GetCurrency());
		Assert.Equal(4, Game.GetLives());
		Assert.False(Game.Music);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AStartWithoutASaveReadsTheEncryptedFileOrFallsBackToTheDefault(bool json)
	{
		Played(0, 777);
		// The gems are added first so the "gameManager" JSON carries 777; when json is false the
		// encrypted text is not a save at all.
		string text = json ? PlayerPrefs.GetString("gameManager") : "not a save";
		new CryptString().Encrypt("CHANGE_ME_PASSWORD", text, "cipher");
		// Encrypt leaves its result in the "cipher" pref, which goes into the file with an extra
		// line after it, and then all prefs are wiped, so the start can find the save only in the
		// file.
		File.WriteAllText(SavePath, PlayerPrefs.GetString("cipher") + "\nsecond line");
		PlayerPrefs.DeleteAll();

		NewStart();

		// Text that does not parse as a save falls back to the default of 0 gems.
		Assert.Equal(json ? 777 : 0, Game.GetCurrency());
	}

	[Fact]
	public void ResetUserDataDeletesTheSavesAndLoadsTheDefault()
	{
		// Two lost lives and 5000 gems make the default's 5 lives and 0 gems tell apart, and the
		// file is written so that its deletion can be checked.
		Played(2, 5000);
		new CryptString().Encrypt("CHANGE_ME_PASSWORD", PlayerPrefs.GetString("gameManager"), "cipher");
		File.WriteAllText(SavePath, PlayerPrefs.GetString("cipher"));

		Game.ResetUserData();

		Assert.False(File.Exists(SavePath));
		Assert.Equal(0, Game.GetCurrency());
		Assert.Equal(5, Game.GetLives());
	}

	[Fact]
	public void LivesRefillWithTimeAndTheScreensShowThem()
	{
		// With 3 lives left the timer runs toward the next life.
		Played(2, 0);
		PlayerPrefs.SetFloat("gameTimer", 30 * 60 - 1.5f); // the timer's count kept from the last run
		Make("LifeTimer", null, typeof(LifeTimer)).SetActive(true);
		Text mapLives = Label<MapScreen_BottomPanel_LifeText>("MapLives");
		Text gameOverLives = Label<GameOverLifeCounter>("GameOverLives");
		Text countdown = Label<Gameplay_EndOfLivesPanel_Timer>("Countdown");
		GameObject shownTimer = Make("ShownTimer");
		GameObject toggle = Make("Toggle", null, typeof(ToggleLifeTimer));
		toggle.GetComponent<ToggleLifeTimer>().lifeTimer = shownTimer;
		toggle.SetActive(true);
		GameObject button = Make("GetLives", null, typeof(Button), typeof(DisableButtonOnEnable));
		button.SetActive(true);

		// After two frames the stored 1798.5 seconds plus 2/60 leave under two seconds of the 30
		// minutes, shown as 0:01.
		Frames(2);
		Assert.Equal("X 3", mapLives.text);
		Assert.Equal("3", gameOverLives.text);
		Assert.Equal(": 0:01", countdown.text);
		Assert.True(shownTimer.activeSelf);
		Assert.True(button.GetComponent<Button>().interactable);

		// Sixty more frames, one second, pass the 30-minute mark, so a life is added and the
		// countdown starts again at 29:59.
		Frames(60);
		Assert.Equal(4, Game.GetLives());
		Assert.Equal("X 4", mapLives.text);
		Assert.Equal(": 29:59", countdown.text);

		// The button is turned off and on so that its enable handling runs again, now with
		// unlimited lives.
		Played(0, 50000);
		Game.BuyItem(Game.GetGameItems(1)); // unlimited lives
		button.SetActive(false);
		button.SetActive(true);
		Frames(1);
		Assert.Equal("Unlimited", gameOverLives.text);
		Assert.False(button.GetComponent<Button>().interactable);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void LifeTimerKeepsItsCountOnQuitAndSettlesTimeAwayOnFocus()
	{
		// All 5 lives are lost, so the timer has a full refill ahead.
		Played(5, 0);
		Game.GameDate = Convert.ToString(DateTime.UtcNow.AddMinutes(-35));
		LifeTimer timer = Make("LifeTimer", null, typeof(LifeTimer)).GetComponent<LifeTimer>();
		timer.gameObject.SetActive(true);

		Engine.SendToAll("OnApplicationFocus", true); // back after 35 minutes: one life, 5 minutes counted
		Frames(1);
		// The 35 minutes give one life at 30 and count the other 5, so just under 25 minutes
		// remain and Minutes reads 24.
		Assert.Equal(1, Game.GetLives());
		Assert.Equal(24f, timer.Minutes);

		Engine.SendToAll("OnApplicationQuit");
		PlayerPrefs.Reload();
		Assert.InRange(PlayerPrefs.GetFloat("gameTimer"), 300f, 302f); // the stored date drops its fraction of a second
	}

	[Theory]
	[InlineData(29, 0, false)]
	[InlineData(30, 1, true)]
	[InlineData(95, 3, true)]
	[InlineData(1000, 5, true)]
	public void CheckTimeToAddLivesGivesALifePerLimitAtMostFive(int minutesAway, int lives, bool clockRestarted)
	{
		// Expected lives are minutes away divided by 30 and stop at 5: 29 gives 0, 30 gives 1, 95
		// gives 3, and 1000 would give 33 but stops at 5.
		Played(5, 0);
		string before = Game.GameDate = Convert.ToString(DateTime.UtcNow.AddMinutes(-minutesAway));

		Game.CheckTimeToAddLives();

		Assert.Equal(lives, Game.GetLives());
		// GameDate is rewritten only when a life is added; at 29 minutes it keeps the value set
		// above.
		Assert.Equal(clockRestarted, Game.GameDate != before);
	}

	[Fact]
	public void LivesStayWithinTheirBounds()
	{
		// Six losses from 5 stop at 0, not at -1.
		Played(6, 0);
		Assert.Equal(0, Game.GetLives());
		// AddLives(7) from 0 stops at the cap of 5.
		Game.AddLives(7);
		Assert.Equal(5, Game.GetLives());

		Game.BuyItem(Game.GetGameItems(0)); // elixir, not affordable: nothing changes
		Game.AddCurrency(5000);
		Game.BuyItem(Game.GetGameItems(0)); // elixir goes past the cap; refills then leave it
		Game.AddLives(1);
		Assert.Equal(10, Game.GetLives());

		Played(0, 50000);
		Game.BuyItem(Game.GetGameItems(1)); // unlimited lives
		Game.ReduceLives();
		// With unlimited lives ReduceLives leaves the count at 10.
		Assert.Equal(10, Game.GetLives());
	}

	[Fact]
	public void ClearingALevelPaysItsSoulsAsGemsAndUnlocksTheNext()
	{
		GameUIController ui = Make("GameUI", null, typeof(AudioSource), typeof(GameUIController)).GetComponent<GameUIController>();
		ui.bgOverlay = Ui<RectTransform>("Overlay");
		ui.victoryScreen = Ui<RectTransform>("Victory");
		LevelEnd end = ui.levelEnd = Ui<LevelEnd>("LevelEnd", ui.victoryScreen);
		end.name = Ui<Text>("Name", end.transform);
		end.souls = Ui<Text>("Souls", end.transform);
		end.currency = Ui<Text>("Currency", end.transform);
		// The victory screen and the LevelEnd under it are wired while inactive, and the UI is
		// activated last.
		ui.gameObject.SetActive(true);
		Game.SetCurrentLevel(0, 11); // as the map's node does

		// Showing the screen with the value for 20 souls pays the gems, records the souls and
		// unlocks the next level.
		ui.ShowVictoryScreen(20, Game.GetSoulsCurrencyValue(20));

		Assert.True(ui.victoryScreen.gameObject.activeSelf);
		Assert.Equal(("Level 11", "20/20", "1500"), (end.name.text, end.souls.text, end.currency.text));
		Assert.Equal(1500, Game.GetCurrency()); // 20 souls x 1.5 x 50
		Assert.Equal(20, Game.LoadLevelInfo(0, 11).CollectedSouls);
		// NextLevel follows the current level set by SetCurrentLevel above.
		Assert.Equal(12, Game.NextLevel.Level);
		Assert.True(Game.LoadLevelInfo(0, 12).Unlocked);
	}

	[Theory]
	[InlineData(0, 1, 0, 2)]
	[InlineData(0, 41, 1, 0)]
	[InlineData(1, 41, -1, -1)]
	public void NextLevelCrossesTheEndOfAWorld(int world, int level, int nextWorld, int nextLevel)
	{
		JSONNode two = JSON.Parse(PlayerPrefs.GetString("gameManager"));
		// World 0 is copied into worlds[1] through SimpleJSON and the game is started again, which
		// gives a second world shaped like the first.
		two["worlds"][1] = JSON.Parse(two["worlds"][0].ToString());
		PlayerPrefs.SetString("gameManager", two.ToString());
		NewStart();

		Game.SetCurrentLevel(world, level);

		Assert.Equal(level, Game.CurrentLevel.Level);
		// Level 41 ends a world: from world 0 the next level is level 0 of world 1, and from world
		// 1, with no world after it, NextLevel is null.
		if (nextWorld < 0) Assert.Null(Game.NextLevel);
		else Assert.Equal((nextWorld, nextLevel), (Game.NextLevel.World, Game.NextLevel.Level));
	}

	[Fact]
	public void SoulsBecomeGemsKeepingTheBestRunAndTheGemCap()
	{
		// Level 31 uses a factor of 2.5 where level 11 used 1.5.
		Game.SetCurrentLevel(0, 31);
		Assert.Equal(1250, Game.GetSoulsCurrencyValue(10)); // x 2.5 x 50
		Game.LevelCleared(0, 31, 10);
		Game.LevelCleared(0, 31, 4);
		Game.ConvertSoulsToCurrency(3);
		Assert.Equal(10, Game.LoadLevelInfo(0, 31).CollectedSouls);
		// The expected 1900 reads as 1250 and 500 for the clears with 10 and 4 souls plus 150 for
		// the three converted souls, while CollectedSouls keeps the best run of 10, not the later
		// 4.
		Assert.Equal(1250 + 500 + 150, Game.GetCurrency());

		// Adding 9999999 to the 1900 already held stops at 9999999, the gem cap.
		Game.AddCurrency(9999999);
		Assert.Equal(9999999, Game.GetCurrency());
	}

	[Fact]
	public void TheFinalLevelUnlocksOnlyWithEverySoulOfTheWorld()
	{
		// Level 5 unlocks plainly, but level 41 stays locked while the world's souls are not all
		// collected.
		Game.UnlockLevel(0, 5);
		Game.UnlockLevel(0, 41);
		Assert.True(Game.LoadLevelInfo(0, 5).Unlocked);
		Assert.False(Game.LoadLevelInfo(0, 41).Unlocked);

		// Clearing levels 1 through 39 with 20 souls each, followed by any UnlockLevel call, is
		// enough to unlock level 41.
		for (int level = 1; level < 40; level++) Game.LevelCleared(0, level, 20);
		Game.UnlockLevel(0, 2);
		Assert.True(Game.LoadLevelInfo(0, 41).Unlocked);
	}

	[Fact]
	public void SettingsAndFlagsAreKeptAcrossAStart()
	{
		FireballToggle fire = Make("Fire", null, typeof(Toggle), typeof(FireballToggle)).GetComponent<FireballToggle>();
		FireballToggle frost = Make("Frost", null, typeof(Toggle), typeof(FireballToggle)).GetComponent<FireballToggle>();
		frost.type = FireballType.Frost;
		fire.gameObject.SetActive(true);
		frost.gameObject.SetActive(true);
		// One frame lets each toggle show the saved choice for its own type: fire on and frost off
		// in the default save.
		Frames(1);
		Assert.True(fire.GetComponent<Toggle>().isOn);
		Assert.False(frost.GetComponent<Toggle>().isOn);

		frost.ToggleBalls(true);
		Game.Sounds = Game.Music = false;
		Game.SpecialWeaponUnlocked = true;
		Game.PlayFrogIntro = Game.PlayGolemIntro = Game.PlayHandIntro = false;
		// Every change is made before NewStart, so the asserts below can only read values that
		// GameManager kept.
		NewStart();

		Assert.True(Game.PlayerHasFrostBalls);
		Assert.False(Game.Sounds || Game.Music || Game.PlayFrogIntro || Game.PlayGolemIntro || Game.PlayHandIntro);
		Assert.True(Game.SpecialWeaponUnlocked);
		fire.ToggleBalls(true);
		Assert.False(Game.PlayerHasFrostBalls);
	}

	[Theory]
	[InlineData(TutorialType.Jump)]
	[InlineData(TutorialType.Dash)]
	[InlineData(TutorialType.Slow)]
	[InlineData(TutorialType.Float)]
	[InlineData(TutorialType.Attack)]
	public void EachTutorialIsShownOnce(TutorialType shown)
	{
		// One tutorial is marked, and after a restart every value of the enum is checked, so the
		// mark is kept and touches no other type.
		Game.DidShowTutorial(shown);
		NewStart();

		foreach (TutorialType t in Enum.GetValues(typeof(TutorialType)))
			Assert.Equal(t != shown, Game.ShouldShowTutorials(t));
	}
}
