// The level's HUD, pause, victory and death screens, level end buttons, title and music.
using System;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelUITests : UITest
{
	/// <summary>
	/// Set by the MainMenu builder that InLevel registers, so a test can tell whether the menu
	/// scene was loaded.
	/// </summary>
	bool menuLoaded;

	/// <summary>The level scene loaded (as from the loading screen) with its game UI; the victory screen holds the LevelEnd.</summary>
	GameUIController InLevel(int level)
	{
		// Only MainMenu gets a builder here; LoadingScreen and every level id are registered with
		// none, so loading them builds nothing.
		RegisterScenes(menu: () => menuLoaded = true);
		// World 0. For level 1, CurrentLevel.ID is "1_01_Level_1", which is the scene loaded next
		// and the name later assertions compare against.
		Game.SetCurrentLevel(0, level);
		Application.LoadLevel(Game.CurrentLevel.ID);
		// One frame lets the scene change take effect before the UI is built on top of it.
		Frames(1);
		GameObject g = UI("GameUI");
		// Wire fills only single scene-object fields, so the shield, bar and sprite arrays below
		// are made by hand.
		GameUIController ui = Wire<GameUIController>(g);
		// Three of each. The health tests count how many of these three are active.
		ui.shields = new ParticleSystem[3];
		ui.healthBars = new RectTransform[3];
		for (int i = 0; i < 3; i++)
		{
			ui.shields[i] = Add<ParticleSystem>(UI("Shield", g.transform));
			ui.healthBars[i] = UI("Bar", g.transform).GetComponent<RectTransform>();
		}
		// Three distinct sprites, so the soul counter test can tell which third is shown with
		// Assert.Same.
		ui.soulSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
		// The LevelEnd goes under the victoryScreen child that Wire created, so it shows only when
		// that screen does.
		GameObject end = UI("LevelEnd", ui.victoryScreen);
		ui.levelEnd = Wire<LevelEnd>(end);
		end.SetActive(true);
		// The root is activated last, so every field is already assigned when the hierarchy
		// becomes active.
		g.SetActive(true);
		Frames(1);
		return ui;
	}

	/// <summary>
	/// Counts parts whose own object is active, ignoring parents. For example, two of the three
	/// shields shown gives 2.
	/// </summary>
	static int On(Component[] parts) { return Array.FindAll(parts, p => p.gameObject.activeSelf).Length; }

	[Fact]
	public void EscapePausesAndResumesAndAfterVictoryTheClearIsRecordedTheNextLevelUnlockedAndEscapeGoesToTheMap()
	{
		GameUIController ui = InLevel(1);
		// 5 HP is two points above 3, so two of the three shields are expected to show.
		ui.SetHP(5);
		Assert.Equal(2, On(ui.shields));
		// The fill amount follows the gauge value directly. The particles start only once the
		// gauge reaches 1.
		ui.UpdateDashGauge(0.5f);
		Assert.Equal(0.5f, ui.dashGauge.fillAmount);
		Assert.False(ui.dashParticles.isPlaying);
		ui.UpdateDashGauge(1f);
		Assert.True(ui.dashParticles.isPlaying);

		// Press feeds the key and then runs a frame, so the controller's update sees it.
		Press(KeyCode.Escape);
		Assert.True(ui.paused && ui.pauseMenu.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Press(KeyCode.Escape);
		Assert.False(ui.paused || ui.pauseMenu.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		// 9 souls and 450 currency. The "9/20" below checks the count against the level's 20
		// souls.
		ui.ShowVictoryScreen(9, 450);
		// Pausing while the victory screen is up must not bring up the pause menu over it.
		ui.Pause();
		Assert.True(ui.victoryScreen.gameObject.activeSelf);
		Assert.False(ui.pauseMenu.gameObject.activeSelf);
		Assert.Equal("Level 1", ui.levelEnd.name.text);
		Assert.Equal("9/20", ui.levelEnd.souls.text);
		Assert.Equal("450", ui.levelEnd.currency.text);
		// The victory records the souls for level 1, adds the 450 to the currency and unlocks
		// level 2.
		Assert.Equal(9, Game.LoadLevelInfo(0, 1).CollectedSouls);
		Assert.Equal(450, Game.GetCurrency());
		Assert.True(Game.LoadLevelInfo(0, 2).Unlocked);
		Press(KeyCode.Escape);
		// 31 frames give the menu load started by Escape time to finish.
		Frames(31);
		Assert.True(menuLoaded);
		// No errors may have been logged at any point in the flow.
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void HealthShowsShieldsAboveThreeThenBars()
	{
		GameUIController ui = InLevel(1);
		// Shields stand for points above 3: 6 shows 3 shields, 4 shows 1, and 3 shows none.
		ui.SetHP(6);
		Assert.Equal(3, On(ui.shields));
		ui.SetHP(4);
		Assert.Equal(1, On(ui.shields));
		ui.SetHP(3);
		Assert.Equal(0, On(ui.shields));
		// At 3 HP or below, the bars show the HP itself: 1 shows one bar and 3 shows three.
		ui.SetHP(1);
		Assert.Equal(1, On(ui.healthBars));
		ui.SetHP(3);
		Assert.Equal(3, On(ui.healthBars));
		// Dropping to 2 and then rising to 6 must bring back all three bars as well as the three
		// shields.
		ui.SetHP(2);
		ui.SetHP(6); // a shield
		Assert.Equal((3, 3), (On(ui.healthBars), On(ui.shields)));
	}

	[Theory, InlineData(2, 0, false), InlineData(3, 1, false), InlineData(6, 2, false), InlineData(9, 0, true)]
	public void SoulCounterShowsThirdsOfTheLevelsSoulsAndSparklesWhenFull(int souls, int sprite, bool full)
	{
		GameUIController ui = InLevel(1);
		// With 9 souls, each third is 3. So 2 shows sprite 0, 3 shows sprite 1 and 6 shows sprite
		// 2. At the full 9, sprite 0 is shown again and the particles play.
		ui.SetMaxSouls(9);
		ui.SetSouls(souls);
		Assert.Same(ui.soulSprites[sprite], ui.soulCounterImage.sprite);
		Assert.Equal(full, ui.soulCounterParticles.isPlaying);
		// The count is shown bare, and the maximum is shown with a leading slash.
		Assert.Equal(souls + "", ui.soulCounterText.text);
		Assert.Equal("/9", ui.maxSoulsText.text);
	}

	[Theory, InlineData(true), InlineData(false)]
	public void EveryThirdLevelStartsPausedOnAnInterstitialUntilItClosesOrFailsToLoad(bool cached)
	{
		// The three calls come before the level loads, matching the third-level rule named by the
		// test.
		for (int i = 0; i < 3; i++) Game.CacheInterstitial();
		// The ad is run both cached and not cached. Either way the level must end up unpaused.
		Chartboost.SetCached(CBLocation.LevelStart, cached);
		bool pausedOnAd = false;
		// Runs at each frame end. The |= keeps a single frame that showed ads with time stopped.
		Action watch = () => pausedOnAd |= Game.ShowAds && Time.timeScale == 0;
		Engine.FrameEnd += watch;
		InLevel(1);
		// Unsubscribed so the static event stops calling this test's closure afterwards.
		Engine.FrameEnd -= watch;
		Assert.True(pausedOnAd);
		// By the end of InLevel the ad has closed or failed: ShowAds is cleared and time runs
		// again.
		Assert.False(Game.ShowAds);
		Assert.Equal(1f, Time.timeScale);
	}

	[Theory, InlineData(true, false), InlineData(false, true)]
	public void EscapeDoesNotPauseDuringAdsOrShop(bool ads, bool shop)
	{
		GameUIController ui = InLevel(1);
		// Exactly one of the two blocking flags is set in each case.
		Game.ShowAds = ads;
		Game.Shop = shop;
		Press(KeyCode.Escape);
		Assert.False(ui.paused);
	}

	[Theory, InlineData(0, true, true), InlineData(3, false, true), InlineData(5, false, false)]
	public void DeathScreenPromptsForLivesWithTheRefillTimerBelowTheMaximum(int lives, bool prompt, bool timer)
	{
		GameUIController ui = InLevel(1);
		// The loop spends 5 - lives lives. That gives 5, 2 and 0 reductions for the cases 0, 3 and
		// 5.
		for (int i = lives; i < 5; i++) Game.ReduceLives();
		// Forced on so the case at 5 lives can show ShowDeathScreen turning it off.
		ui.lifeTimer.SetActive(true);
		ui.ShowDeathScreen();
		ui.Pause();
		Assert.True(ui.deathScreen.gameObject.activeSelf && ui.gameOverPanel.gameObject.activeSelf);
		// The prompt appears only at 0 lives. The refill timer appears for any count below 5.
		Assert.Equal(prompt, ui.getMoreLivesText.activeSelf && ui.getMoreLivesEffect.activeSelf);
		Assert.Equal(timer, ui.lifeTimer.activeSelf);
		ui.Retry();
		Frames(32);
		// With lives, Retry goes through LoadingScreen. With none, the loaded scene stays the
		// level's own.
		Assert.Equal(lives > 0 ? "LoadingScreen" : "1_01_Level_1", Application.loadedLevelName);
	}

	[Theory]
	[InlineData("LoadNextScene", 1, true, "LoadingScreen", "1_02_Level_2")]
	[InlineData("LoadNextScene", 1, false, "MainMenu", "1_01_Level_1")]
	[InlineData("LoadNextScene", 41, true, "1_40_Final_Delusion", "1_40_Final_Delusion")]
	[InlineData("Retry", 1, true, "LoadingScreen", "1_01_Level_1")]
	[InlineData("LoadMapScene", 1, true, "MainMenu", "1_01_Level_1")]
	public void LevelEndGoesOnRetriesOrGoesToTheMapAndTheFinalLevelEndsOnItsClosingShot(string button, int level, bool lives, string scene, string current)
	{
		GameUIController ui = InLevel(level);
		// NoLives spends all five lives.
		if (!lives) NoLives();
		ui.ShowVictoryScreen(0, 0);
		ui.Pause();
		// The LevelEnd method is looked up by name, so each case's button string must match a
		// public method.
		typeof(LevelEnd).GetMethod(button).Invoke(ui.levelEnd, null);
		Frames(32);
		Assert.Equal(scene, Application.loadedLevelName);
		// LoadNextScene advances CurrentLevel only when a life is left. Retry and LoadMapScene
		// leave it unchanged. Level 41 stays on its own id and shows thumbsUpShot.
		Assert.Equal(current, Game.CurrentLevel.ID);
		Assert.Equal(level == 41, ui.levelEnd.thumbsUpShot.activeSelf);
	}

	static MusicController Music()
	{
		// Make gives a plain object. Wire adds the AudioSource and fills every clip field with its
		// own new clip, so Assert.Same can tell the clips apart.
		MusicController music = Wire<MusicController>(Make("Music"));
		// An array is skipped by Wire, so the two level clips are set here.
		music.levelMusics = new[] { new AudioClip(), new AudioClip() };
		music.gameObject.SetActive(true);
		return music;
	}

	[Theory, InlineData(0, "menuMusic"), InlineData(16, "ambientChant"), InlineData(41, "ambientChant"), InlineData(43, "ambientIcy"), InlineData(5, null)]
	public void MusicIsChosenByTheScenesBuildIndex(int index, string clip)
	{
		MusicController music = null;
		// Builders are registered for MainMenu and for every level, but not for LoadingScreen.
		// Level i sits at build index i + 2, so index 16 is level 14 and index 43 is level 41.
		RegisterScenes(() => music = Music(), null, () => music = Music());
		Application.LoadLevel(index);
		Frames(2);
		AudioSource audio = music.GetComponent<AudioSource>();
		Assert.True(audio.isPlaying);
		// The static instance points at the object built for this scene.
		Assert.Same(MusicController.instance, music);
		// For a plain level, any one of the level clips passes.
		if (clip == null) Assert.Contains(audio.clip, music.levelMusics);
		else Assert.Same(typeof(MusicController).GetField(clip).GetValue(music), audio.clip);
	}

	[Fact]
	public void BossAndAmbientTracksSwitchTheClipAndFadeLowersTheVolumeOverItsTime()
	{
		MusicController music = Music();
		AudioSource audio = music.GetComponent<AudioSource>();
		music.PlayBossMusic();
		Assert.Same(music.bossMusic, audio.clip);
		music.PlayAmbientIcy();
		Assert.Same(music.ambientIcy, audio.clip);
		// A 2-second fade. The volume is expected to be about 0.5 after 60 frames and under 0.02
		// after 122 frames.
		music.FadeMusic(2f);
		Frames(60);
		Assert.Equal(0.5f, audio.volume, 1);
		Frames(62);
		Assert.True(audio.volume < 0.02f);
		// SetVolume sets the volume directly, without fading.
		music.SetVolume(1f);
		Assert.Equal(1f, audio.volume);
	}

	[Fact]
	public void LevelTitleTakesTheLevelNameGrowsIntoPlaceFadesAndHides()
	{
		// Level 3 of world 0, whose name is expected to be "Level 3".
		Game.SetCurrentLevel(0, 3);
		GameObject g = UI("Title", null, typeof(Text));
		// The txt field is pointed at the object's own Text instead of the child that Wire made.
		Wire<GetNameOnEnable>(g).txt = g.GetComponent<Text>();
		IntroLabelSequence label = Add<IntroLabelSequence>(g);
		label.moveTarget = new Vector2(0, 200);
		// Starts at zero scale so the grow-in can be checked.
		g.transform.localScale = Vector3.zero;
		// Activation alone writes the name: no frame runs before the text assertion.
		g.SetActive(true);
		Assert.Equal("Level 3", g.GetComponent<Text>().text);
		// After 241 frames the title is at full scale and at moveTarget, and it is still visible.
		Frames(241);
		Assert.Equal(Vector3.one, g.transform.localScale);
		Assert.Equal(new Vector2(0, 200), ((RectTransform)g.transform).anchoredPosition);
		Assert.True(g.activeSelf);
		// After 125 more frames its alpha is 0 and it has turned itself off.
		Frames(125);
		Assert.Equal(0f, g.GetComponent<Text>().color.a);
		Assert.False(g.activeSelf);
	}

	[Fact]
	public void PauseMenuShowsGemsLivesAndShieldsAndUnlimitedLives()
	{
		Text[] texts = new Text[3];
		GameObject menu = UI("PauseMenu");
		for (int i = 0; i < 3; i++)
		{
			PauseMenuItem item = Add<PauseMenuItem>(UI("Item", menu.transform));
			// Indices 0, 1 and 2 cast to the item types whose texts show gems, lives and shields.
			item.type = (PauseMenuItem.Type)i;
			item.infoText = texts[i] = Add<Text>(item.gameObject);
			item.gameObject.SetActive(true);
		}
		menu.SetActive(true);
		Game.AddCurrency(60000);
		Frames(2);
		Assert.Equal(new[] { "60000", "5", "0" }, Array.ConvertAll(texts, t => t.text));
		// Item 1 costs 50000, taking 60000 down to 10000, and it makes lives unlimited.
		Game.BuyItem(Game.GetGameItems(1));
		Frames(1);
		Assert.Equal(new[] { "10000", "Unlimited", "0" }, Array.ConvertAll(texts, t => t.text));
	}

	[Fact]
	public void WindowButtonsCloseTheirWindowPlayTheClickFlipTheirSpritesAndGoToTheMenu()
	{
		bool menu = false;
		RegisterScenes(() => menu = true);
		GameObject window = UI("Window", null, typeof(AudioSource), typeof(LoadMainMenu));
		FlipButtonSprite[] tabs = new FlipButtonSprite[2];
		for (int i = 0; i < 2; i++)
		{
			// The tabs have no AudioSource of their own, so the click is checked on the window's
			// source.
			GameObject b = UI("Tab", window.transform, typeof(Image), typeof(CloseButton), typeof(ButtonSound));
			tabs[i] = Add<FlipButtonSprite>(b);
			tabs[i].buttonSprites = new[] { new Sprite(), new Sprite() };
			b.SetActive(true);
		}
		// Only tab 0 knows tab 1. Activating tab 0 shows its sprite 0 and flips tab 1 to its
		// sprite 1.
		tabs[0].otherButtons = new[] { tabs[1] };
		window.SetActive(true);
		Frames(1);
		tabs[0].Activate();
		Assert.Same(tabs[0].buttonSprites[0], tabs[0].GetComponent<Image>().sprite);
		Assert.Same(tabs[1].buttonSprites[1], tabs[1].GetComponent<Image>().sprite);
		tabs[0].GetComponent<ButtonSound>().PlaySound();
		Assert.Single(window.GetComponent<AudioSource>().oneShots);
		// Close on a tab hides its parent window.
		tabs[0].GetComponent<CloseButton>().Close();
		Assert.False(window.activeSelf);
		window.GetComponent<LoadMainMenu>().GotoMain();
		Frames(1);
		Assert.True(menu);
	}

	[Fact]
	public void ConnectionTesterShowsTheVerifiedConnectionEachSecond()
	{
		// Wire made txt on a child of the Connection object, so activating that child's parent
		// brings up the tester.
		Text txt = Wire<ConnectionTester>(UI("Connection")).txt;
		txt.transform.parent.gameObject.SetActive(true);
		Frames(1);
		Assert.Equal("False", txt.text);
		InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
		// 62 frames pass the one-second refresh, and the text then shows the verified status.
		Frames(62);
		Assert.Equal("True", txt.text);
	}
}
