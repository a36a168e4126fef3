// The hero (PlayerController) in a stand-in level built by HeroScene.
using System.Linq;
using UnityEngine;
using Xunit;
using static HeroScene;

/// <summary>
/// Every test builds a fresh level with HeroScene.Build, with the hero's feet on a ground top at y
/// 0. It drives the level only through Input and stepped frames, then reads back velocities,
/// animator state and UI fields.
/// </summary>
public class HeroTests : GameTest
{
	/// <summary>
	/// This runs after the base teardown, so any error a game script logged during the test fails
	/// it even when every assert held.
	/// </summary>
	public override void Dispose() { base.Dispose(); Assert.Empty(Debug.errors); }

	[Fact]
	public void HeroSpawnsRunsTurnsAtAWallCollectsASoulOpensACheckpointOnceAndEndsTheLevel()
	{
		Level l = Build();
		// The wall spans x 4 to 6, and the front wall check sits 0.55 ahead of the hero, so he
		// meets the wall near x 3.45, where the turn is asserted.
		Box("Wall", "Ground", new Vector3(5, 2), new Vector2(2, 4));
		// The hero starts inside this trigger and crosses it again on his way back left, so the
		// single "CheckPoint_Open" and the single sound below show that it opens only once.
		GameObject check = Box("CheckPoint", "Default", new Vector3(0, 1.5f), new Vector2(0.5f, 3), true);
		check.AddComponent<Animator>(); check.AddComponent<AudioSource>(); check.AddComponent<CheckPoint>();
		GameObject soul = Soul(new Vector3(-2, 0.5f));
		// This trigger at x -5 lies past the soul at x -2, so the hero reaches it only after the
		// turn, and touching it ends the level.
		Box("EndCheckPoint", "Default", new Vector3(-5, 1.5f), new Vector2(0.5f, 3), true);
		Steps(1);
		// Before Spawn the hero is hidden, even after a frame has run.
		Assert.False(l.hero.GetComponent<SpriteRenderer>().enabled);
		l.hero.Spawn();
		Assert.True(l.hero.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal("Spawn", l.anim.lastPlayed);
		Assert.False(l.hero.readyToGo);
		// This stands in for the Spawn clip's animation event; readyToGo turns true only once it
		// arrives.
		l.hero.SendMessage("SpawningDone");
		Assert.True(l.hero.readyToGo);
		// The "/1" counts the single soul placed in the level.
		Assert.Equal("/1", l.ui.maxSoulsText.text);

		Steps(5);
		// 5 is the maxSpeed that Build sets, and the hero reaches it within five frames.
		Assert.Equal(5f, l.body.velocity.x, 3);
		Assert.True(l.facingRight);
		// Until gives up after 300 frames, so this fails if the hero never turns.
		Assert.True(Until(() => l.body.velocity.x < 0));
		Assert.InRange(l.pos.x, 3.3f, 3.5f);
		Assert.False(l.facingRight);
		Assert.Equal(-5f, l.body.velocity.x, 3);

		Assert.True(Until(() => l.ui.soulCounterText.text == "1"));
		Assert.True(soul.GetComponent<Collectible_Soul>().deathEffect.isPlaying);
		Assert.False(soul.GetComponent<SpriteRenderer>().enabled);
		// The level end stops time, so the assertions after this read the frozen end state.
		Assert.True(Until(() => Time.timeScale == 0));
		Assert.Equal(1, check.GetComponent<Animator>().played.Count(s => s == "CheckPoint_Open"));
		Assert.Single(check.GetComponent<AudioSource>().oneShots);
		Assert.True(l.ui.victoryScreen.gameObject.activeSelf);
		Assert.Equal("1/", l.ui.levelEnd.souls.text.Substring(0, 2));
		// The banked currency equals the value of exactly one soul.
		Assert.Equal(Game.GetSoulsCurrencyValue(1), Game.GetCurrency());
		Assert.Equal(Vector2.zero, l.body.velocity);
		Assert.True(l.hero.invincible);
	}

	/// <summary>
	/// Wire fills the soul script's unset fields, such as deathEffect, with new child objects, so
	/// the test can read the effect it plays.
	/// </summary>
	static GameObject Soul(Vector3 position)
	{
		GameObject soul = new GameObject("Collectible_Soul", typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(AudioSource));
		soul.tag = "Soul";
		soul.transform.position = position;
		soul.GetComponent<CircleCollider2D>().isTrigger = true;
		Wire(soul.AddComponent<Collectible_Soul>());
		return soul;
	}

	/// <summary>
	/// This clicks the world origin, where no pole or target lies, so the tap acts as a jump; the
	/// step lets the hero read it.
	/// </summary>
	static void Tap() { ClickAt(Vector3.zero); Steps(1); }

	[Fact]
	public void JumpsOnTheGroundAndOnceMoreInTheAirOnly()
	{
		Level l = Build();
		Steps(2);
		Tap();
		// 12 is jumpForce 600 times one Dt of 0.02 s.
		Assert.Equal(12f, l.body.velocity.y, 3);
		Steps(5);
		Tap();
		// The second tap, five frames into the air, gives a full second jump.
		Assert.Equal(12f, l.body.velocity.y, 3);
		Steps(5);
		Tap();
		// A third tap in the air adds nothing: the hero is still rising, but slower than after a
		// fresh jump.
		Assert.InRange(l.body.velocity.y, 0f, 11f);
		Assert.True(Until(() => l.hero.grounded));
		// Landing restores the jumps.
		Tap();
		Assert.Equal(12f, l.body.velocity.y, 3);
	}

	[Fact]
	public void WallJumpLeapsAwayFromTheWallTheHeroClingsTo()
	{
		Level l = Build();
		// This wall spans x 3 to 5 and rises to y 10, so the hero meets it in the middle of the
		// jump.
		Box("Wall", "Ground", new Vector3(4, 5), new Vector2(2, 10));
		Steps(2);
		Tap();
		Assert.True(Until(() => !l.facingRight));
		Assert.True(l.pos.y > 1.5f);
		Steps(3);
		// While clinging, the hero has no sideways speed and slides down slower than 0.6.
		Assert.Equal(0f, l.body.velocity.x);
		Assert.InRange(l.body.velocity.y, -0.6f, 0f);
		Tap();
		// The wall jump leaps away from the wall at running speed and at full jump speed.
		Assert.Equal(-5f, l.body.velocity.x, 3);
		Assert.Equal(12f, l.body.velocity.y, 3);
		Assert.Contains("JumpAndFall", l.anim.played);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void GlideCapsTheFallUntilLanding(bool swipe)
	{
		Level l = Build();
		Steps(2);
		// F is pressed on the ground first, where it must not start a glide.
		Input.Press(KeyCode.F);
		Steps(1);
		Assert.False(l.hero.glideAudio.isPlaying);
		Tap();
		Assert.True(Until(() => l.body.velocity.y < 0));
		// A downward swipe in screen pixels, from y 400 to 300, starts the glide as F does.
		if (swipe) Swipe(new Vector2(640, 400), new Vector2(640, 300));
		else { Input.Press(KeyCode.F); Steps(1); }
		Assert.True(l.hero.glideAudio.isPlaying && l.hero.glideParticles.isPlaying && l.anim.GetBool("Glide"));
		Steps(12);
		// The fall speed stays near the glideSpeed of -2 that Build sets.
		Assert.InRange(l.body.velocity.y, -3f, -1f);
		Assert.True(Until(() => l.hero.grounded));
		Steps(1);
		Assert.False(l.hero.glideAudio.isPlaying || l.anim.GetBool("Glide"));
	}

	[Theory, InlineData("D", 1), InlineData("A", -1), InlineData("swipe", 1)]
	public void DashStopsShortOfAnObstacleInItsPath(string input, int side)
	{
		Level l = Build();
		// The walls' inner faces are at x 3 and -3, nearer than dashDistance 4, so a full dash
		// would run into them.
		Box("WallRight", "Ground", new Vector3(4, 2), new Vector2(2, 4));
		Box("WallLeft", "Ground", new Vector3(-4, 2), new Vector2(2, 4));
		Steps(2);
		// A rightward swipe dashes right, which matches side 1.
		if (input == "swipe") Swipe(new Vector2(400, 360), new Vector2(600, 360));
		else { Input.Press(input == "D" ? KeyCode.D : KeyCode.A); Steps(1); }
		Assert.True(l.hero.pulling);
		Assert.True(Until(() => !l.hero.pulling, 12));
		// The hero stops between 2.25 and 2.5 from the start, short of the face at 3.
		Assert.InRange(l.pos.x * side, 2.25f, 2.5f);
	}

	[Fact]
	public void PastACameraLimitTheHeroDashesBackOnceStopsAMomentAndRunsOn()
	{
		// He starts at x 11, beyond the right limit at 10.
		Level l = Build(new Vector3(11, 0.5f));
		GameObject border = new GameObject("Border", typeof(SpriteRenderer));
		border.tag = "Background_Back_Child";
		border.transform.localScale = new Vector3(20, 20, 1); // the limits at x -10 and 10
		GameObject.Find("BackgroundCamera").GetComponent<CameraController>().limitCamera = true;
		Steps(40);
		// Exactly one dash sound is played in these 40 frames.
		Assert.Single(l.hero.mainAudio.oneShots, l.hero.dashClip);
		Assert.InRange(l.pos.x, 0.5f, 1.5f);
		Assert.True(l.anim.GetBool("Stop"));
		Steps(15); // a second after the limit
		Assert.Equal(-5f, l.body.velocity.x, 3);
	}

	[Fact]
	public void DashLeavesFadingAfterImagesHasACooldownOnTheGaugeAndWaitsOutSlowMotion()
	{
		Level l = Build();
		Steps(2);
		Input.Press(KeyCode.D);
		Steps(3);
		// After-images live under the pool, so the test counts the pool's children.
		DashAfterImage[] images = l.pool.GetComponentsInChildren<DashAfterImage>();
		Assert.NotEmpty(images);
		Assert.InRange(images[0].GetComponent<SpriteRenderer>().material.color.a, 0.01f, 0.99f);
		// Just after the dash the gauge is nearly empty; 40 frames later it is partly refilled,
		// and a second press does not dash.
		Assert.InRange(l.ui.dashGauge.fillAmount, 0f, 0.05f);
		Steps(40);
		Assert.Empty(l.pool.GetComponentsInChildren<DashAfterImage>());
		Assert.InRange(l.ui.dashGauge.fillAmount, 0.4f, 0.45f);
		Input.Press(KeyCode.D);
		Steps(1);
		Assert.False(l.hero.pulling);
		// The gauge refills fully within 60 frames, and its particles then play.
		Assert.True(Until(() => l.ui.dashGauge.fillAmount == 1f, 60));
		Assert.True(l.ui.dashParticles.isPlaying);
		// Space starts slow motion; a dash pressed during it waits until slow motion ends and only
		// then starts.
		Input.Press(KeyCode.Space);
		Steps(1);
		Input.Press(KeyCode.D);
		Steps(30);
		Assert.True(l.hero.slowMotionOn);
		Assert.False(l.hero.pulling);
		Assert.True(Until(() => !l.hero.slowMotionOn));
		Assert.True(l.hero.pulling);
	}

	[Theory, InlineData(3f, false), InlineData(3f, true), InlineData(12f, false)]
	public void ClickOnAPoleInReachPullsTheHeroAlongAChainUnlessTheLineIsBlocked(float poleX, bool blocked)
	{
		Level l = Build();
		// The pole is a trigger circle on the Poles layer. Build sets whipReach to 8, so the pole
		// at x 12 is out of reach and the click just jumps.
		GameObject pole = new GameObject("Pole", typeof(CircleCollider2D));
		pole.layer = LayerMask.NameToLayer("Poles");
		pole.transform.position = new Vector3(poleX, 3);
		pole.GetComponent<CircleCollider2D>().isTrigger = true;
		// The block covers x 1.2 to 1.8 and y 1.5 to 2.1. It sits on the line from the hero at (0,
		// 0.5) to the pole at (3, 3), which passes y 1.75 at x 1.5.
		if (blocked) Box("Block", "Ground", new Vector3(1.5f, 1.8f), new Vector2(0.6f, 0.6f));
		Steps(2);
		ClickAt(pole.transform.position);
		Steps(1);
		FireEffectBehaviour[] links = l.pool.GetComponentsInChildren<FireEffectBehaviour>();
		GameObject poleTarget = GameObject.Find("PoleTarget(Clone)");
		if (poleX > l.hero.whipReach)
		{
			Assert.Empty(links);
			Assert.Equal(12f, l.body.velocity.y, 3);
			return;
		}
		if (blocked)
		{
			Assert.False(l.hero.pulling);
			Assert.Null(poleTarget);
			Assert.All(links, k => Assert.False(k.GetComponent<Rigidbody2D>().isKinematic));
			// The links stop near the block's left face at x 1.2 and fall, while the hero stays on
			// the ground.
			Assert.InRange(links.Max(k => k.transform.position.x), 1.0f, 1.35f);
			Steps(10);
			Assert.Equal(0.5f, l.pos.y, 2);
		}
		else
		{
			// Without the block, the chain reaches the pole, the target appears on it, and the
			// hero is pulled to within 0.25 of the pole in 20 frames.
			Assert.InRange(links.Length, 34, 40);
			Assert.Equal(pole.transform.position, poleTarget.transform.position);
			Assert.True(Until(() => !l.hero.pulling, 20));
			Assert.InRange(Vector2.Distance(l.pos, pole.transform.position), 0f, 0.25f);
			Assert.All(links, k => Assert.False(k.GetComponent<Rigidbody2D>().isKinematic));
		}
		// Whether blocked or not, every link leaves the pool within 60 frames.
		Steps(60);
		Assert.Empty(l.pool.GetComponentsInChildren<FireEffectBehaviour>());
	}

	[Theory, InlineData(false), InlineData(true)]
	public void SlowMotionMarksUpToThreeTargetsAndBallsFlyToThemWhenItEnds(bool frost)
	{
		// The flags are set before Build, so the hero starts with the balls.
		Game.PlayerHasFireBalls = true;
		Game.PlayerHasFrostBalls = frost;
		Level l = Build();
		Steps(2);
		// In the frost case an upward swipe in screen pixels starts slow motion; in the fire case
		// Space does.
		if (frost) Swipe(new Vector2(640, 300), new Vector2(640, 400));
		else { Input.Press(KeyCode.Space); Steps(1); }
		Assert.True(l.hero.slowMotionOn);
		Assert.Equal(0.01f, Time.timeScale);
		Assert.Equal(0f, l.body.gravityScale);
		// Four marks are clicked, but only three targets appear.
		Vector3[] marks = { new Vector3(3, 3), new Vector3(4, 5), new Vector3(-3, 4), new Vector3(5, 3) };
		foreach (Vector3 m in marks) { ClickAt(m); Steps(1); }
		Target[] targets = Object.FindObjectsOfType<Target>();
		Assert.Equal(3, targets.Length);
		Assert.All(targets, t => Assert.StartsWith(frost ? "BlueTarget" : "Target", t.name));
		Assert.True(Until(() => !l.hero.slowMotionOn));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(frost ? "Attack_Frosty" : "Attack", l.anim.lastPlayed);
		Steps(1);
		Assert.Empty(Object.FindObjectsOfType<Target>());
		PlayerBulletBehavior[] balls = Object.FindObjectsOfType<PlayerBulletBehavior>();
		Assert.Equal(3, balls.Length);
		// Each ball is paired with the mark of the same index, so this relies on the balls being
		// found in the order the marks were clicked.
		float[] before = balls.Select((b, i) => Vector2.Distance(b.transform.position, marks[i])).ToArray();
		Steps(10);
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(frost, balls[i].isFrosty);
			// Each ball closes 2 in 10 frames: the speed of 10 set in Bullet, times 10 frames of
			// 0.02 s.
			Assert.Equal(2f, before[i] - Vector2.Distance(balls[i].transform.position, marks[i]), 2);
		}
	}

	[Theory, InlineData("Enemy", 0f, -12f, 12f), InlineData("Spikes", 0.4f, -12f, 0f), InlineData("SpikeBall", 0.4f, -24f, -24f)]
	public void HazardsPushTheHeroBackAndCostHealth(string layer, float above, float vx, float vy)
	{
		Level l = Build();
		// The hazard box sits in the hero's path at x 3, lifted 0.4 for the spiked ones, and he
		// runs into it from the left.
		Box(layer, layer, new Vector3(3, 0.5f + above), Vector2.one);
		Assert.True(Until(() => l.hero.health < 6));
		Assert.Equal(5, l.hero.health);
		// The enemy throws him back and up, the spikes straight back, and the spike ball back and
		// down at double strength, which leaves him facing left.
		Assert.Equal(vx, l.body.velocity.x, 3);
		Assert.Equal(vy, l.body.velocity.y, 3);
		Assert.Equal(layer != "SpikeBall", l.facingRight);
		Assert.Equal("Hurt", l.anim.lastPlayed);
		// At health 5, two of the three shield pips show.
		Assert.Equal(new[] { true, true, false }, l.ui.shields.Select(p => p.gameObject.activeSelf));
	}

	[Fact]
	public void AHurtHeroIsInvincibleForAMomentAndAShieldRefillsHealthToSixOnce()
	{
		// This gives enough currency for the shield purchases below.
		Game.AddCurrency(30000);
		Level l = Build();
		GameObject enemy = Box("Enemy", "Enemy", new Vector3(3, 0.5f), Vector2.one);
		GameObject spikes = Box("Spikes", "Spikes", new Vector3(-20, 0.5f), Vector2.one);
		Assert.True(Until(() => l.hero.health == 5));
		// The spikes are moved right behind the hero while he is still invincible from the enemy
		// hit, so he takes no damage within three frames.
		spikes.transform.position = l.pos + new Vector3(-0.9f, 0);
		Steps(3);
		Assert.Equal(5, l.hero.health);
		Steps(12);
		Assert.False(l.hero.invincible);
		// Once invincibility ends, the hazards he still touches cost a second point.
		Assert.True(Until(() => l.hero.health == 4));
		Object.Destroy(enemy);
		GameObject button = new GameObject("UseShield");
		// The first shield refills health to 6, hides its button and clears the shield flag.
		l.ui.BuyAndUseShield(button);
		Steps(1);
		Assert.Equal(6, l.hero.health);
		Assert.False(Game.ShieldOn);
		Assert.False(button.activeSelf);
		Assert.All(l.ui.shields, p => Assert.True(p.gameObject.activeSelf));
		Steps(20);
		// A fresh hit 20 frames later drops health to 5, and a second shield purchase then leaves
		// it at 5.
		spikes.transform.position = l.pos + new Vector3(-0.9f, 0);
		Steps(1);
		Assert.Equal(5, l.hero.health);
		l.ui.BuyAndUseShield(new GameObject("UseShield"));
		Steps(2);
		Assert.Equal(5, l.hero.health);
	}

	[Theory, InlineData(false), InlineData(true)]
	public void AtNoHealthOrOnAResetBlockTheHeroDiesLosesALifeAndGetsTheDeathScreen(bool resetBlock)
	{
		// tune sets health to 1 before Awake, so a single hit kills.
		Level l = Build(tune: h => h.health = 1);
		Box(resetBlock ? "ResetBlock" : "Enemy", resetBlock ? "Default" : "Enemy", new Vector3(3, 0.5f), Vector2.one);
		// The soul at x 1.5 is collected on the way, so the death keeps its value.
		Soul(new Vector3(1.5f, 0.5f));
		Steps(2);
		// The dash makes the hero invincible, yet the reset block still kills him.
		if (resetBlock) { Input.Press(KeyCode.D); Steps(1); Assert.True(l.hero.invincible); }
		Assert.True(Until(() => l.anim.GetBool("Dead"), 30));
		Assert.Equal("Death", l.anim.lastPlayed);
		Assert.True(l.body.isKinematic);
		Assert.False(l.hero.GetComponent<CircleCollider2D>().enabled || l.hero.GetComponent<BoxCollider2D>().enabled);
		Assert.Equal(5, Game.GetLives());
		// The death screen appears 150 to 151 frames after death is flagged, and only then is a
		// life taken.
		Steps(149);
		Assert.False(l.ui.deathScreen.gameObject.activeSelf);
		Steps(2);
		Assert.Equal(4, Game.GetLives());
		Assert.Equal(Game.GetSoulsCurrencyValue(1), Game.GetCurrency()); // offline too
		Assert.True(l.ui.deathScreen.gameObject.activeSelf && l.ui.gameOverPanel.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
	}
}
