/*
 * Builds a tutorial window prefab with one panel and four tweeners, plus a trigger collider, and
 * checks the window's lifecycle. A player touching the trigger pauses the game, makes the player
 * invincible and stops it until the window is closed. Frames are counted against real-time tweens
 * because the time scale is 0 while paused. A menu run with no player or game UI must leave the
 * time scale at 1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : StageTest
{
	/// <summary>The tutorial window prefab (under an inactive holder, so not in play) with the type's panel and its
	/// four tweeners: alpha, move, path and scale, each playing once.</summary>
	static GameObject TutorialPrefab(TutorialType type)
	{
		// The holder is never activated, so the prefab stays out of play, and the controller found
		// later must be a copy of it.
		GameObject ui = Ui("TutorialUI", Make("Prefabs").transform, typeof(TutorialController));
		TutorialController tc = ui.GetComponent<TutorialController>();
		tc.vLineTarget = new Vector3(0, 300, 0);
		tc.hLineTarget = new Vector3(400, 0, 0);
		tc.vLineSpeed = tc.hLineSpeed = tc.titlePanelSpeed = tc.characterImageSpeed = 0.3f;
		GameObject panel = Ui(type + "Panel", ui.transform, typeof(TutorialObject));
		TutorialObject to = panel.GetComponent<TutorialObject>();
		to.duration = 1f;
		to.titleTarget = new Vector3(0, 200, 0);
		to.characterImageTarget = new Vector3(-200, 0, 0);
		to.titlePanel = Rt(Ui("Title", panel.transform));
		to.characterImagePanel = Rt(Ui("Character", panel.transform));
		foreach (TweenType kind in new[] { TweenType.Alpha, TweenType.Move, TweenType.PathMove, TweenType.Scale })
		{
			GameObject g = Ui(kind.ToString(), panel.transform, typeof(Image), typeof(TutorialTweener));
			TutorialTweener tw = g.GetComponent<TutorialTweener>();
			tw.tweenType = kind;
			tw.easeType = LeanTweenType.easeOutQuad;
			tw.speed = 0.3f;
			tw.oneShot = true;
			tw.targetAlpha = 0.2f;
			tw.targetPosition = new Vector3(50, 0, 0);
			tw.targetPath = new[] { new Vector3(0, 50, 0), new Vector3(50, 50, 0) };
			tw.targetScale = new Vector3(2, 2, 1);
			tw.variableStepDelays = new float[0];
			// Only PathMove gets step speeds, one for each of its two path points.
			tw.variableStepSpeeds = kind == TweenType.PathMove ? new[] { 0.6f, 0.1f } : new float[0];
			g.SetActive(true);
		}
		// The field name is built from the type, so Jump sets jumpPanel.
		typeof(TutorialController).GetField(type.ToString().ToLower() + "Panel").SetValue(tc, panel);
		WireRest(tc);
		// Button 0 is replay and button 1 is close, as the asserts read them.
		tc.buttons = new[] { Ui("Replay", ui.transform, typeof(Button)), Ui("Close", ui.transform, typeof(Button)) };
		ui.SetActive(true);
		return ui;
	}

	static GameObject Trigger(TutorialType type)
	{
		GameObject t = Make("TutorialTrigger", null, typeof(BoxCollider2D), typeof(TutorialTrigger));
		t.GetComponent<BoxCollider2D>().isTrigger = true;
		t.GetComponent<TutorialTrigger>().tutorial = type;
		t.SetActive(true);
		return t;
	}

	[Fact]
	public void TriggerShowsTheTutorialOnceThenCloseResumesAndFreesThePlayer()
	{
		GameUIController gameUI = GameUI();
		PlayerController pc = Player(Vector3.zero, TutorialPrefab(TutorialType.Jump));
		GameObject trigger = Trigger(TutorialType.Jump);
		Frames(2); // the first physics step
		TutorialController tc = UnityEngine.Object.FindObjectOfType<TutorialController>();
		// The touch pauses the game, sets the time scale to 0, makes the player invincible and
		// sets its speed to 0, and the trigger turns itself off and marks the tutorial shown.
		Assert.True(gameUI.paused && Time.timeScale == 0f && pc.invincible && pc.maxSpeed == 0f);
		Assert.False(trigger.activeSelf || Game.ShouldShowTutorials(TutorialType.Jump));
		TutorialObject panel = tc.GetComponentInChildren<TutorialObject>();
		Assert.Equal("JumpPanel", panel.name);
		Button replay = tc.buttons[0].GetComponent<Button>();
		Assert.False(tc.buttons[0].activeSelf);

		// At 0.3 speed the lines and panels are in place well within 75 frames, after which the
		// tweeners start and the close button shows.
		Frames(75); // lines and panels tweened in real time, then the tutorial starts
		Assert.Equal(new Vector2(0, 300), tc.vLine.anchoredPosition);
		Assert.Equal(new Vector2(-200, 0), panel.characterImagePanel.anchoredPosition);
		Assert.True(panel.tweening && tc.buttons[1].activeSelf);
		Assert.False(replay.interactable);
		Frames(30);
		Assert.Equal(0.2f, panel.transform.Find("Alpha").GetComponent<Image>().color.a, 3);
		Assert.Equal(new Vector2(50, 0), Rt(panel.transform.Find("Move").gameObject).anchoredPosition);
		Assert.Equal(new Vector3(2, 2, 1), panel.transform.Find("Scale").localScale);
		// The path takes the longer step speeds, so it ends later than the other tweens, and only
		// then is replay enabled.
		Frames(40);
		Assert.Equal(new Vector2(50, 50), Rt(panel.transform.Find("PathMove").gameObject).anchoredPosition);
		Assert.True(replay.interactable);

		tc.ReplayTutorial();
		Frames(1);
		Assert.False(replay.interactable);
		// Replay puts the tweeners back at their start, shown by Move back at zero, and disables
		// replay again.
		Assert.Equal(Vector2.zero, Rt(panel.transform.Find("Move").gameObject).anchoredPosition);

		tc.CloseTutorial();
		Frames(1);
		// A destroyed Unity object compares as false, so the window is gone, and the player's
		// speed of 5 is restored.
		Assert.False(tc);
		Assert.True(!gameUI.paused && Time.timeScale == 1f && !pc.invincible && pc.maxSpeed == 5f);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData("enemy", false)]
	[InlineData("player", true)]
	public void TriggerIgnoresOthersAndShownTutorials(string who, bool shownBefore)
	{
		// An object not named "player" must not trigger, and neither may the player once the
		// tutorial has been shown.
		if (shownBefore) Game.DidShowTutorial(TutorialType.Dash);
		GameObject g = Make(who, null, typeof(Rigidbody2D), typeof(CircleCollider2D));
		g.GetComponent<Rigidbody2D>().gravityScale = 0f;
		g.SetActive(true);
		GameObject trigger = Trigger(TutorialType.Dash);
		Frames(2);
		Assert.True(trigger.activeSelf);
		Assert.Null(UnityEngine.Object.FindObjectOfType<TutorialController>());
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void MenuTutorialRunsWithoutPlayerOrGameUI()
	{
		// Instantiating the prefab directly and passing null skips the player, so nothing pauses
		// and the time scale stays 1.
		TutorialController tc = UnityEngine.Object.Instantiate(TutorialPrefab(TutorialType.Slow)).GetComponent<TutorialController>();
		tc.ShowTutorial(TutorialType.Slow, null);
		Frames(80);
		Assert.True(tc.slowPanel.activeSelf && tc.buttons[0].activeSelf);
		Assert.Equal(1f, Time.timeScale);
		tc.CloseTutorial();
		Frames(1);
		Assert.False(tc);
		Assert.Empty(Debug.errors);
	}
}
