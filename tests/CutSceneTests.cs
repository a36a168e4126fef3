/*
 * Runs the intro and ending cut scenes and the UI tweening components on fixed time steps and
 * checks their state at set moments. Each scene steps through six frames, animates its pictures,
 * and then loads the next scene. The intro loads the loading screen and advances and unlocks the
 * first level. The ending restores the time scale and returns to the menu. A second tap within two
 * seconds skips a scene. Boss banners and batched buttons can run while time is stopped, and
 * enable-driven tweens move, fade once or ping-pong colours.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CutSceneTests : StageTest
{
	static GameObject[] Frames6(Transform parent)
	{
		GameObject[] frames = Enumerable.Range(0, 6).Select(i => Ui("Frame" + i, parent)).ToArray();
		// Only the first frame starts active; the sequences switch between frames themselves.
		frames[0].SetActive(true);
		return frames;
	}

	static Sprite[] Sprites(int n) { return Enumerable.Range(0, n).Select(i => new Sprite { name = "s" + i }).ToArray(); }

	/// <summary>The intro scene: its canvas with the six frames, pictures, particles and the fade.</summary>
	static IntroSequence Intro()
	{
		GameObject g = Ui("Canvas", null, typeof(IntroSequence));
		IntroSequence intro = g.GetComponent<IntroSequence>();
		intro.frames = Frames6(g.transform);
		intro.bgSprites = Sprites(4);
		intro.jd_head_sprites = Sprites(3);
		intro.jd_targetColor = new Color(1, 0.5f, 0.5f, 1);
		WireRest(intro);
		// The shadow starts away from zero so that its move to (0, -200) can be seen.
		intro.frame_7_shadow.anchoredPosition = new Vector2(0, 100);
		g.SetActive(true);
		return intro;
	}

	static EndingSequence Ending()
	{
		GameObject g = Ui("Canvas", null, typeof(EndingSequence));
		EndingSequence ending = g.GetComponent<EndingSequence>();
		ending.frames = Frames6(g.transform);
		GameObject tbc = Ui("TBC", g.transform, typeof(Text));
		tbc.GetComponent<Text>().color = Color.clear;
		tbc.SetActive(true);
		ending.tbcText = Rt(tbc);
		WireRest(ending);
		g.SetActive(true);
		return ending;
	}

	static void Scenes() { foreach (string s in new[] { "CutScene", "MainMenu", "LoadingScreen" }) Application.RegisterScene(s); }

	[Fact]
	public void IntroPlaysItsFramesThenClearsAndOpensTheNextLevel()
	{
		Scenes();
		// Level index 0 selects the intro, and index 40 the ending in the tests below.
		Game.SetCurrentLevel(0, 0);
		IntroSequence intro = Intro();
		Engine.Run(5f, 0.05f);
		// Five seconds in, the second frame has replaced the first and the light beam particles
		// are playing.
		Assert.True(intro.frames[1].activeSelf && !intro.frames[0].activeSelf && intro.lightbeamParticles.isPlaying);
		Assert.Equal(new Vector2(-350, 0), intro.frame_1_left_pillar.anchoredPosition);
		Assert.Equal(new Vector3(-1.5f, 1.5f, 1.5f), intro.frame_1_right_pillar.localScale);
		Assert.Equal(intro.jd_targetColor, intro.frame_1_jd.GetComponent<Image>().color);
		Engine.Run(22f, 0.05f);
		Assert.True(intro.frames[5].activeSelf && !intro.frames[4].activeSelf);
		Assert.Same(intro.bgSprites[3], intro.bg.sprite);
		Assert.Same(intro.jd_head_sprites[2], intro.frame_9_head.sprite);
		Assert.Equal(340f, intro.frame_6_bone_wing.eulerAngles.z, 2);
		Assert.Equal(new Vector2(0, -200), intro.frame_7_shadow.anchoredPosition);
		Assert.NotEqual(Vector2.zero, intro.frame_6_jd.anchoredPosition); // shaken
		Assert.Equal(1f, intro.frame_3_portrait.GetComponent<Image>().color.a);
		// At 27 seconds the scene is still showing. The next scene opens within the following 1.5
		// seconds.
		Assert.Equal("CutScene", Application.loadedLevelName);
		Engine.Run(1.5f, 0.05f);
		Assert.Equal("LoadingScreen", Application.loadedLevelName);
		// Finishing the intro moves the current level on to the first playable level and unlocks
		// it.
		Assert.Equal("1_01_Level_1", Game.CurrentLevel.ID);
		Assert.True(Game.LoadLevelInfo(0, 1).Unlocked);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void EndingUnpausesPlaysToTheEndAndReturnsToTheMenu()
	{
		Scenes();
		Game.SetCurrentLevel(0, 40);
		// The ending must set timeScale back to 1 itself, or its timed steps would not advance.
		Time.timeScale = 0f; // the level before ended paused
		EndingSequence ending = Ending();
		Engine.Run(25.5f, 0.05f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(ending.frames[5].activeSelf && !ending.frames[4].activeSelf && ending.doorParticles.isPlaying);
		Assert.Equal(12.5f, ending.sky2.eulerAngles.z, 2);
		// A rotation of -6 degrees reads back as 354 in eulerAngles.
		Assert.Equal(360f - 6f, ending.sky5.eulerAngles.z, 2);
		Assert.Equal(new Vector2(0, 150), ending.jdHand.anchoredPosition);
		Assert.Equal(1f, ending.tbcText.GetComponent<Text>().color.a);
		Assert.Equal("CutScene", Application.loadedLevelName);
		Engine.Run(1.5f, 0.05f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(false, 1f, 5, "LoadingScreen")]
	[InlineData(false, 1f, 0, "MainMenu")]
	[InlineData(false, 2.5f, 5, null)]
	[InlineData(true, 1f, 5, "MainMenu")]
	[InlineData(true, 2.5f, 5, null)]
	public void SecondTapSkipsOnlyWithinTwoSeconds(bool ending, float gap, int lives, string opened)
	{
		Scenes();
		Game.SetCurrentLevel(0, ending ? 40 : 0);
		// Lowers lives from 5 down to the given count. With 0 lives, the skipped intro opens
		// MainMenu instead of LoadingScreen.
		for (int i = lives; i < 5; i++) Game.ReduceLives();
		GameObject skipText = ending ? Ending().skipText : Intro().skipText;
		Engine.Run(1f);
		Tap();
		// The first tap only shows the skip prompt; it skips nothing.
		Assert.True(skipText.activeSelf);
		Engine.Run(gap);
		Tap();
		Engine.Run(0.6f);
		Assert.Equal(opened ?? "CutScene", Application.loadedLevelName);
		// A late second tap counts as a new first tap, so the prompt is showing again and the
		// scene stays.
		Assert.Equal(opened == null, skipText.activeSelf);
	}

	static BossIntroTweener Banner(Transform parent, float startDelay, float[] speeds, params Vector3[] path)
	{
		GameObject g = Ui("Banner", parent, typeof(BossIntroTweener));
		BossIntroTweener b = g.GetComponent<BossIntroTweener>();
		b.speed = 0.5f;
		b.startDelay = startDelay;
		b.stepDelay = 0.2f;
		b.targetPath = path;
		b.variableStepSpeeds = speeds;
		// The ease type array is cut to the length of the speed array, so both have one entry per
		// variable step. An empty speed list gives no ease types.
		b.variableEaseTypes = new[] { LeanTweenType.easeOutBack, LeanTweenType.easeInQuad }.Take(speeds.Length).ToArray();
		g.SetActive(true);
		return b;
	}

	static TweenOnPlay Button(Transform parent, bool ignoreTimeScale)
	{
		GameObject g = Ui("Button", parent, typeof(Image), typeof(TweenOnPlay));
		TweenOnPlay t = g.GetComponent<TweenOnPlay>();
		t.startColor = Color.clear;
		t.targetColor = Color.white;
		t.time = 1f;
		t.ignoreTimeScale = ignoreTimeScale;
		g.SetActive(true);
		return t;
	}

	[Fact]
	public void BossBannersAndButtonBatchRunInRealTimeUnlessScaled()
	{
		GameObject intro = Ui("BossIntro", null, typeof(BossTweenController));
		BossIntroTweener a = Banner(intro.transform, 0.5f, new float[0], new Vector3(0, 100, 0), Vector3.zero);
		BossIntroTweener b = Banner(intro.transform, 0f, new[] { 1f, 0.2f }, new Vector3(50, 0, 0), new Vector3(50, 50, 0));
		intro.GetComponent<BossTweenController>().tweens = new[] { a, b };
		GameObject panel = Ui("Buttons", null, typeof(BatchTweener));
		TweenOnPlay real = Button(panel.transform, true), scaled = Button(panel.transform, false);
		panel.GetComponent<BatchTweener>().tweens = new[] { real, scaled };
		panel.SetActive(true);
		// Time is stopped before the banners and buttons start. Only the parts set to ignore the
		// time scale can move.
		Time.timeScale = 0f;
		intro.SetActive(true);
		Frames(1);
		panel.GetComponent<BatchTweener>().TweenBatch();
		Engine.Run(1.05f);
		// Banner a waits 0.5 s and then takes 0.5 s to its first point, reaching it by 1.0 s.
		// Banner b has no delay and its first step speed is 1, so it also arrives at 1.0 s.
		Assert.Equal(new Vector2(0, 100), Rt(a.gameObject).anchoredPosition);
		Assert.Equal(new Vector2(50, 0), Rt(b.gameObject).anchoredPosition);
		Assert.Equal(Color.white, real.GetComponent<Image>().color);
		// The button that follows the time scale has not changed while the scale is 0.
		Assert.Equal(Color.clear, scaled.GetComponent<Image>().color);
		Engine.Run(0.8f);
		// 0.8 s later, both banners have finished their second step, which includes the 0.2 s step
		// delay.
		Assert.Equal(Vector2.zero, Rt(a.gameObject).anchoredPosition);
		Assert.Equal(new Vector2(50, 50), Rt(b.gameObject).anchoredPosition);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void OnEnableTweensMoveFadeOnceAndPingPongTextColour()
	{
		GameObject fade = Ui("Fade", null, typeof(Image), typeof(FadeOnEnable));
		FadeOnEnable f = fade.GetComponent<FadeOnEnable>();
		f.trigger = true;
		GameObject label = Ui("Label", null, typeof(Text), typeof(TweenOnEnable));
		label.GetComponent<TweenOnEnable>().target = new Vector2(0, -100);
		GameObject blink = Ui("Blink", null, typeof(Text), typeof(TweenOnEnable));
		TweenOnEnable t = blink.GetComponent<TweenOnEnable>();
		t.type = TweenOnEnableType.TextColor;
		t.startColor = Color.white;
		t.targetColor = Color.red;
		t.time = 0.5f;
		foreach (GameObject g in new[] { fade, label, blink }) g.SetActive(true);
		Frames(30);
		Assert.Equal(Color.red, blink.GetComponent<Text>().color);
		// The fade that was triggered has reached transparent and deactivates itself by the next
		// check.
		Assert.Equal(0f, fade.GetComponent<Image>().color.a);
		Frames(30);
		// The colour ping-pongs: red after the first half-period, white again after the second.
		Assert.Equal(Color.white, blink.GetComponent<Text>().color);
		Assert.Equal(new Vector2(0, -100), Rt(label).anchoredPosition);
		Assert.False(fade.activeSelf);
		fade.SetActive(true); // the trigger was used up
		Frames(40);
		Assert.True(fade.activeSelf);
		// The trigger was consumed by the first run, so enabling the fade again leaves it
		// transparent and active.
		Assert.Equal(0f, fade.GetComponent<Image>().color.a);
		f.FadeOut();
		Frames(40);
		Assert.True(fade.activeSelf);
		// FadeOut runs on request, with no trigger needed: it goes to opaque and the object stays
		// active.
		Assert.Equal(1f, fade.GetComponent<Image>().color.a);
	}
}
