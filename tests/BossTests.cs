using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossTests : FightTest
{
	/// <summary>
	/// The frog's clip and event names, handed to every Animate call in its fight.
	/// </summary>
	static readonly string[] frogClips = { "FrogMiniBoss_Idle_1", "StartAttackLoop", "FrogMiniBoss_JumpStart", "StartBounceLoop", "Dissipate", "Disable" };

	/// <summary>
	/// Builds the frog's arena. The floor spans x 0.5 to 30.5 and the spikes, tagged Underspike,
	/// span x -20.5 to 0.5, so the two meet at 0.5. The back wall stands just past the spikes' left
	/// end.
	/// </summary>
	FrogMiniBoss FrogMiniBoss()
	{
		Box("Floor", 15.5f, -1, 30, 1);
		Box("Spikes", -10, -1, 21, 1).tag = "Underspike";
		Box("BackWall", -21, 4, 1, 10);
		On(At("FrogMiniBossDust", 0, 0, null, typeof(ParticleSystem)));
		GameObject frog = At("FrogMiniBoss", 10, 10, null, typeof(Rigidbody2D), typeof(PolygonCollider2D), typeof(SpriteRenderer),
			typeof(AudioSource), typeof(Animator), typeof(ParticleSystem), typeof(FrogMiniBoss));
		frog.layer = Boss;
		// With no gravity the frog waits at y 10 until the hero comes into sight, which the intro
		// test checks.
		Get<Rigidbody2D>(frog).gravityScale = 0;
		Get<PolygonCollider2D>(frog).size = Vector2.one;
		FrogMiniBoss fb = Get<FrogMiniBoss>(frog);
		// One particle system serves as both explosion and eye shine; the bullet gets its own
		// below.
		fb.explosion = fb.eyeShine = Get<ParticleSystem>(frog);
		fb.cameraMain = GameObject.Find("MainCamera");
		fb.cameraBG = GameObject.Find("BackgroundCamera");
		fb.frogSoul = Soul();
		fb.bossHUD = Make("BossHUD", null, typeof(Image));
		fb.healthBar = Get<Image>(fb.bossHUD);
		fb.intro = Make("Intro");
		fb.whatIsGround = GroundMask;
		// Damage and shoot sounds share one array, which the bullet also uses for its explosions.
		fb.damageClips = fb.shootClips = new[] { Clip("croak") };
		GameObject bullet = Prefab("FrogMiniBossBullet", typeof(CircleCollider2D), typeof(AudioSource), typeof(Animator),
			typeof(ParticleSystem), typeof(FrogMiniBossBullet));
		bullet.tag = "FrogBossBullet";
		bullet.layer = Enemy;
		Get<CircleCollider2D>(bullet).radius = 0.2f;
		fb.bullet = Get<FrogMiniBossBullet>(bullet);
		fb.bullet.explosion = Get<ParticleSystem>(bullet);
		fb.bullet.target = fb.target = Prefab("Target", typeof(SpriteRenderer), typeof(Target));
		fb.bullet.whatIsGround = GroundMask;
		fb.bullet.explosionClips = fb.damageClips;
		// The frog is switched on only after every field above is set.
		On(frog);
		return fb;
	}

	[Fact]
	public void FrogMiniBossFallsInShootsBouncesOntoTheSpikesAndGivesFireBalls()
	{
		Hero(4, 0).health = 30; // a hero who stands in the bullets' way
		FrogMiniBoss fb = FrogMiniBoss();
		Animate(8, frogClips);
		Assert.True(Get<SpriteRenderer>(fb.gameObject).enabled);
		// Unity's object test: the intro has been destroyed, not just hidden.
		Assert.False(fb.intro);
		// Once the intro has played the flag stays cleared; the theory test below sets it by hand
		// for both cases.
		Assert.False(Game.PlayFrogIntro);
		Assert.True(fb.bossHUD.activeSelf);
		Assert.Same(music.bossMusic, Get<AudioSource>(music.gameObject).clip);
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("FrogBossBullet"));
		Animate(32, frogClips);
		// Two thirds of the bar is left after the first stretch of the fight.
		Assert.Equal(0.67f, fb.healthBar.fillAmount);
		Assert.True(pc.health < 30);
		Animate(110, frogClips);
		Assert.Equal(0f, fb.healthBar.fillAmount);
		// The frog lies upside down after landing on the spikes.
		Assert.Equal(180f, fb.transform.eulerAngles.z, 1);
		Assert.Contains(pc.bossAbsorbClip, Get<AudioSource>(pc.gameObject).oneShots);
		Assert.True(Game.PlayerHasFireBalls);
		Assert.True(pc.hasFireBalls);
		Assert.True(Object.FindObjectOfType<TutorialController>().attackPanel.activeSelf);
		// The game is paused while the tutorial's attack panel is up.
		Assert.Equal(0f, Time.timeScale);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void FrogMiniBossWaitsOutOfSightThenPlaysItsIntroOnce(bool intro)
	{
		Game.PlayFrogIntro = intro;
		// The hero starts out of sight with fire balls, which the fight takes away within five
		// frames.
		Hero(-30, 0).hasFireBalls = true;
		FrogMiniBoss fb = FrogMiniBoss();
		Frames(5);
		Assert.False(pc.hasFireBalls);
		Assert.False(Get<SpriteRenderer>(fb.gameObject).enabled);
		Assert.Equal(10f, fb.transform.position.y);
		// Stepping to x 4 brings the frog in.
		pc.transform.position = new Vector3(4, 0, 0);
		Animate(3.5f);
		Assert.Equal(intro, fb.intro.activeSelf);
		Assert.Equal(!intro, fb.bossHUD.activeSelf);
		Assert.Equal(intro, pc.invincible); // held by the cinematic
	}

	[Fact]
	public void FrogBulletHopsThenArcsOntoItsSpinningMarkerAndGoesBackToThePool()
	{
		// The hero is far off so he plays no part.
		Hero(-40, 0);
		FrogMiniBoss fb = FrogMiniBoss();
		// Lets the pool fill before a bullet is taken from it.
		Frames(2);
		FrogMiniBossBullet b = Get<FrogMiniBossBullet>(ObjectPool<Transform>.instance.Get(fb.bullet.transform).gameObject);
		b.transform.position = new Vector3(0, 0.5f, 0);
		// The bullet hops to x -5 first, then arcs to x -20.5, the far end of the spikes.
		b.GetGoing(new Vector3(-5, 0.5f, 0), new Vector2(-20.5f, 0.5f));
		Animate(1.2f);
		Target marker = Object.FindObjectsOfType<Target>().Single();
		Assert.Equal(-0.3f, marker.transform.position.y, 3);
		float angle = marker.transform.eulerAngles.z;
		// The marker spins only on scaled time: it is frozen at time scale 0 and turns again at 1.
		Time.timeScale = 0;
		Frames(2);
		Assert.Equal(angle, marker.transform.eulerAngles.z);
		Time.timeScale = 1;
		Frames(2);
		Assert.NotEqual(angle, marker.transform.eulerAngles.z);
		Assert.True(marker.rotationSpeed > 5);
		Animate(5);
		Assert.False(marker.gameObject.activeSelf);
		// The bullet ends resting on the spikes' top at y -0.5.
		Assert.Equal(-0.5f, b.transform.position.y, 1);
		Assert.True(Get<Animator>(b.gameObject).GetBool("Dissipate"));
		Send(b.gameObject, "Disable");
		Assert.False(b.gameObject.activeSelf);
		// Disabling returns the bullet with its collider back on, ready for reuse.
		Assert.True(Get<Collider2D>(b.gameObject).enabled);
		// The marker goes back under the pool's own folder.
		Assert.Same(ObjectPool<Transform>.instance.transform, marker.transform.parent);
	}

	FrogBossController FrogBoss()
	{
		// The floor spans x -30 to 30; the fragile wall stands at x -20 and the back wall at x 12.
		Box("Floor", 0, -1, 60, 1);
		Box("FragileWall", -20, 2, 1, 6);
		Box("BackWall", 12, 2, 1, 6);
		GameObject pole = On(At("Pole", 2, 5, null, typeof(SpriteRenderer)));
		pole.tag = "FrogBossPole";
		GameObject head = At("GhostKnightHead", 4, 3, null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(GhostKnightHead));
		Get<Rigidbody2D>(head).isKinematic = true;
		Get<Rigidbody2D>(head).mass = 10;
		At("P1", 2, 4, head.transform).transform.position = new Vector3(2, 4, 1); // off the play plane
		At("P2", 0.8f, 3, head.transform);
		GameObject boss = At("FrogBoss", 10.4f, 0.5f, null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AudioSource),
			typeof(LineRenderer), typeof(FrogBossController));
		boss.layer = Boss;
		// Radius 1 at x 10.4 leaves the boss 0.1 short of the back wall's face at 11.5.
		Get<CircleCollider2D>(boss).radius = 1;
		Get<Rigidbody2D>(boss).velocity = Vector2.right; // rolls back against its wall
		FrogBossController fbc = Get<FrogBossController>(boss);
		fbc.whatIsPlayer = LayerMask.GetMask("Player");
		fbc.shootClips = new[] { Clip("spit") };
		fbc.chargeSpeed = 10;
		GameObject ball = Prefab("FrogBossBullet", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Animator), typeof(ParticleSystem), typeof(FrogBossBullet));
		Get<Rigidbody2D>(ball).gravityScale = 0;
		Get<CircleCollider2D>(ball).radius = 0.3f;
		fbc.bullet = Get<FrogBossBullet>(ball);
		fbc.bullet.explosion = Get<ParticleSystem>(ball);
		fbc.bullet.speed = 0.1f;
		Get<LineRenderer>(boss).enabled = false;
		On(head);
		On(boss);
		return fbc;
	}

	[Fact]
	public void FrogBossRingsAndSpitsUntilTheHeroHitsItsHeadThenChargesTillTheFourthFragileWallHit()
	{
		Hero(-10, 3).health = 300; // the growing ring hurts the hero whenever his invincibility runs out inside it
		FrogBossController fbc = FrogBoss();
		GameObject head = GameObject.Find("GhostKnightHead"), pole = GameObject.FindGameObjectWithTag("FrogBossPole");
		Animate(2);
		Assert.False(Get<LineRenderer>(fbc.gameObject).enabled);
		// Moving the hero to x 0 starts the ring and the spitting.
		pc.transform.position = new Vector3(0, 3, 0);
		Animate(3, "Dissipate", "DestroyFireball");
		Assert.False(pole.activeSelf);
		Assert.True(Get<LineRenderer>(fbc.gameObject).enabled);
		Assert.True(pc.health < 300);
		Assert.NotEmpty(Object.FindObjectsOfType<FrogBossBullet>());
		// Four rounds: the head is offered and struck, the boss charges left, and the ring returns
		// except after the last round.
		for (int hit = 1; hit <= 4; hit++)
		{
			Assert.True(Animate(30, () => Get<Collider2D>(head).enabled, "Dissipate", "DestroyFireball"));
			// The head settles on its P2 marker.
			Assert.Equal(new Vector3(0.8f, 3, 0), head.transform.position);
			// The pole is fully opaque while the head is offered.
			Assert.Equal(1f, Get<SpriteRenderer>(pole).material.color.a, 3);
			pc.transform.position = new Vector3(-0.1f, 3, 0); // the hero strikes the head
			Assert.True(Animate(5, () => Get<Rigidbody2D>(fbc.gameObject).velocity.x < 0, "Dissipate", "DestroyFireball"));
			// Starting the charge clears every spit bullet.
			Assert.Empty(Object.FindObjectsOfType<FrogBossBullet>());
			if (hit < 4) Assert.True(Animate(15, () => Get<LineRenderer>(fbc.gameObject).enabled, "Dissipate", "DestroyFireball"));
		}
		// The fourth charge ends the boss, and both it and the head are destroyed.
		Assert.True(Animate(5, () => !fbc, "Dissipate", "DestroyFireball"));
		Assert.False(head);
		Assert.False(pole.activeSelf);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void FrogBossChargeGoesThroughTheHero()
	{
		Hero(-6, 0);
		FrogBossController fbc = FrogBoss();
		// The charge is started by hand, so no head hit is needed.
		fbc.StartCharge();
		Collider2D hero = Get<Collider2D>(pc.gameObject), boss = Get<Collider2D>(fbc.gameObject);
		// While the boss passes, collisions between it and the hero are switched off.
		Assert.True(Animate(3, () => Physics2D.GetIgnoreCollision(hero, boss)));
		Assert.Equal(5, pc.health);
		Animate(0.6f);
		Assert.False(Physics2D.GetIgnoreCollision(hero, boss));
		// Collision is restored after the pass, and the boss ends beyond the hero's x -6.
		Assert.True(fbc.transform.position.x < -7);
	}

	static readonly string[] golemClips = { "BolemGossSkull_Shoot", "Shoot", "BolemGoss_Rise", "ChooseNextAttack",
		"BolemGoss_ThrowEnd", "SpikeAttack", "BolemGoss_Attack", "SpikeAttack", "BolemGossBullet_Break", "DestroyGameobject" };

	BolemGossSkull Golem()
	{
		Box("Floor", 0, -1, 60, 1);
		Box("WallL", -15, 5, 1, 12);
		Box("WallR", 15, 5, 1, 12);
		// Door 1 stands at x -8 and door 2 at x 12, inside walls at x ±15.
		foreach (string door in new[] { "Ice_Door_1", "Ice_Door_2" }) On(At(door, door.EndsWith("1") ? -8 : 12, 2, null, typeof(AudioSource)));
		// The spike rack sits below the floor at y -3.
		GameObject rack = At("BolemGossSpikeRack", 0, -3, null);
		for (int i = 0; i < 2; i++) On(At("Spike", i * 2, -3, rack.transform, typeof(BoxCollider2D), typeof(AudioSource), typeof(BolemGossSpike)));
		On(rack);
		On(At("PoleEnemy", 0, 8, null, typeof(PoleEnemy))).tag = "BolemGossPoleEnemy";
		GameObject body = At("BolemGoss", 5, 1, null, typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(AudioSource), typeof(Animator), typeof(ParticleSystem), typeof(BolemGoss));
		Get<BoxCollider2D>(body).size = new Vector2(2, 3);
		At("SpikeBallPosition", 5, 3, body.transform);
		BolemGoss bg = Get<BolemGoss>(body);
		bg.personalSnowfall = bg.magicChannel = Get<ParticleSystem>(body);
		GameObject ball = bg.spikeBall = Prefab("SpikeBall", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpikeBall));
		ball.layer = LayerMask.NameToLayer("SpikeBall");
		On(body);
		GameObject skull = At("BolemGossSkull", 0, 2, null, typeof(Animator), typeof(AudioSource), typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(ParticleSystem), typeof(BolemGossSkull));
		// As a kinematic trigger, the skull moves only by script and reports contacts without
		// pushing.
		Get<Rigidbody2D>(skull).isKinematic = true;
		Get<CircleCollider2D>(skull).isTrigger = true;
		Get<CircleCollider2D>(skull).radius = 1;
		At("BodyPositionUpright", 5, 3, skull.transform);
		At("BodyPositionDowned", 5, 1, skull.transform);
		BolemGossSkull bgs = Get<BolemGossSkull>(skull);
		// One particle system serves all five effect fields.
		bgs.twinkleLeft = bgs.twinkleRight = bgs.deathplosion = bgs.explosion = bgs.glow = Get<ParticleSystem>(skull);
		bgs.bossHUD = Make("GolemHUD", null, typeof(Image));
		bgs.healthBar = Get<Image>(bgs.bossHUD);
		bgs.lockBar = Get<Image>(On(Make("Lock", bgs.bossHUD.transform, typeof(Image))));
		bgs.intro = Make("GolemIntro");
		bgs.soul = Soul();
		bgs.jaw = Prefab("Jaw");
		bgs.whatIsGround = GroundMask;
		GameObject bullet = bgs.bullet = Prefab("BolemGossBullet", typeof(Animator), typeof(AudioSource), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BolemGossBullet));
		Get<Rigidbody2D>(bullet).gravityScale = 0;
		Get<CircleCollider2D>(bullet).radius = 0.2f;
		Get<BolemGossBullet>(bullet).speed = 5;
		return Get<BolemGossSkull>(On(skull));
	}

	/// <summary>The hero's fire ball meets the skull's next bullet, which flies back into the skull.</summary>
	void Counter(BolemGossSkull bgs)
	{
		// Any bullet not yet countered; countered ones keep flying and must be skipped.
		System.Func<BolemGossBullet> next = () => Object.FindObjectsOfType<BolemGossBullet>().FirstOrDefault(b => b.tag != "CounteredBullet");
		// Waits until the skull can be hit and has a fresh bullet out.
		Assert.True(Animate(60, () => Get<Collider2D>(bgs.gameObject).enabled && next(), golemClips));
		GameObject bullet = next().gameObject;
		// The fire ball flies off at y 50, so only the contacts sent here count.
		Send(bullet, "OnTriggerEnter2D", Get<Collider2D>(Fireball(50, 50, 60, 50)));
		// Both sides of the bullet's hit on the skull are delivered, the skull's side first.
		Send(bgs.gameObject, "OnTriggerEnter2D", Get<Collider2D>(bullet));
		Send(bullet, "OnTriggerEnter2D", Get<Collider2D>(bgs.gameObject));
	}

	[Fact]
	public void GolemSkullWakesThenSkullAndBodyFightInFourStagesUntilItsSoulGivesFrostBalls()
	{
		Hero(-3, 0);
		BolemGossSkull bgs = Golem();
		GameObject pole = GameObject.FindWithTag("BolemGossPoleEnemy");
		Animate(15, golemClips);
		Assert.False(bgs.intro);
		Assert.False(Game.PlayGolemIntro);
		Assert.True(bgs.bossHUD.activeSelf);
		// Door 1 has dropped to y -1, shutting the arena.
		Assert.Equal(-1f, GameObject.Find("Ice_Door_1").transform.position.y, 3);
		for (int stage = 1; stage <= 4; stage++)
		{
			// Three countered bullets per stage.
			for (int hit = 0; hit < 3; hit++) Counter(bgs);
			Send(bgs.gameObject, "OnTriggerEnter2D", Get<Collider2D>(Object.FindObjectsOfType<BolemGossBullet>().Last(b => b.tag == "CounteredBullet").gameObject)); // one too many
			if (stage == 4) break;
			// Between stages the bar refills and the skull's collider is off.
			Assert.True(Animate(30, () => bgs.healthBar.fillAmount == 1 && !Get<Collider2D>(bgs.gameObject).enabled, golemClips));
			// A spike ball appears after stages 1 and 2 only.
			Assert.Equal(stage < 3, Object.FindObjectOfType<SpikeBall>() != null);
		}
		Assert.True(pole.activeSelf);
		Assert.True(Animate(60, () => Game.PlayerHasFrostBalls, golemClips));
		Assert.True(pc.hasFrostBalls && Game.SpecialWeaponUnlocked);
		Assert.False(pole);
		// Exactly one jaw is spawned at death.
		Assert.Single(Engine.Objects, g => g.name == "Jaw(Clone)");
		Assert.Equal("BolemGossSkull_Dead", Get<Animator>(bgs.gameObject).lastPlayed);
		Animate(8);
		// Door 2 has risen to y 5 eight seconds after the frost balls.
		Assert.Equal(5f, GameObject.Find("Ice_Door_2").transform.position.y, 3);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void GolemSkullSeenBeforeSkipsItsIntroAndABulletTheHeroCountersHurtsIt()
	{
		Game.PlayGolemIntro = false;
		Hero(-3, 0);
		BolemGossSkull bgs = Golem();
		Animate(0.5f);
		// Half a second in, the skull has risen from y 2 to 3.5 with no intro shown.
		Assert.Equal(3.5f, bgs.transform.position.y, 3);
		Assert.False(bgs.bossHUD.activeSelf);
		Animate(0.7f);
		Assert.False(bgs.intro.activeSelf);
		Assert.True(bgs.bossHUD.activeSelf);
		// Level music still plays; the boss music has not started.
		Assert.Same(music.levelMusics[0], Get<AudioSource>(music.gameObject).clip);
		Send(bgs.gameObject, "Shoot"); // one shot only, so no other bullet gets in the way
		GameObject bullet = Object.FindObjectOfType<BolemGossBullet>().gameObject;
		// Fired from the hero straight at the bullet's position.
		Fireball(-3, 0, bullet.transform.position.x, bullet.transform.position.y);
		Assert.True(Animate(3, () => bgs.healthBar.fillAmount < 1));
		// One countered hit costs a third of the bar: 1 to 0.67.
		Assert.Equal(0.67f, bgs.healthBar.fillAmount);
		Assert.Equal("CounteredBullet", bullet.tag);
		Assert.Equal("BolemGossBullet_Break", Get<Animator>(bullet).lastPlayed);
	}
}
