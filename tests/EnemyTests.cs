/*
 * Builds enemies from components on placed objects and runs the game loop against a hero. The
 * flying enemy follows its flight points, loops, ping-pongs or stops. It drops its icicle when the
 * hero passes right below, gets angry when hit, and dies to a fire ball. The werewolf crouches,
 * leaps, clings to whatever it lands on, and waits while a wall blocks it. The ice golem turns to
 * the hero, throws two boulders, and goes through stun and revive.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : FightTest
{
	GameObject Bat(float x, float y, params Vector2[] points)
	{
		GameObject bat = At("FlyingEnemy", x, y, null, typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(AudioSource),
			typeof(Animator), typeof(FlyingEnemy));
		bat.layer = Enemy;
		FlyingEnemy fe = Get<FlyingEnemy>(bat);
		fe.maxSpeed = 0.05f;
		fe.wing = Prefab("Wing", typeof(Rigidbody2D));
		fe.deathClip = new AudioClip { length = 0.5f };
		foreach (Vector2 p in points) At("FlightPoint", p.x, p.y, bat.transform);
		// The icicle starts as a child just below the bat, with no gravity and its collider off.
		// It only falls and collides once dropped.
		GameObject icicle = At("FlyingEnemy_Icicle", x, y - 0.8f, bat.transform, typeof(Rigidbody2D), typeof(BoxCollider2D),
			typeof(AudioSource), typeof(Animator), typeof(FlyingEnemy_Icicle));
		icicle.layer = Enemy;
		Get<Rigidbody2D>(icicle).gravityScale = 0;
		Get<BoxCollider2D>(icicle).size = new Vector2(0.2f, 0.4f);
		Get<BoxCollider2D>(icicle).enabled = false;
		Get<FlyingEnemy_Icicle>(icicle).detectionDistance = 5;
		On(icicle);
		return On(bat);
	}

	[Fact]
	public void FlyingEnemyDropsItsIcicleOnTheHeroAndDiesToAFireBall()
	{
		Hero(4, 0);
		Box("Ground", 0, -1, 40, 1);
		GameObject bat = Bat(0, 3, new Vector2(8, 3));
		GameObject icicle = bat.transform.Find("FlyingEnemy_Icicle").gameObject;
		Frames(150);
		// A dropped icicle leaves the bat, so its parent becomes null.
		Assert.Null(icicle.transform.parent);
		// The hero keeps full health of 5, so the icicle broke without hurting the hero.
		Assert.Equal(5, pc.health);
		Assert.Equal("BolemGossBullet_Break", Get<Animator>(icicle).lastPlayed);
		Assert.False(Get<BoxCollider2D>(icicle).enabled);
		Send(icicle, "DestroyGameobject");
		Frames(1);
		// A destroyed Unity object compares as false, so this checks that DestroyGameobject
		// removed it.
		Assert.False(icicle);
		Fireball(4, 0, bat.transform.position.x + 0.6f, 3);
		Frames(30);
		// Dying spawns two wing clones and hides the sprite. The object itself is gone 20 frames
		// later.
		Assert.Equal(2, Engine.Objects.Count(g => g.name == "Wing(Clone)"));
		Assert.False(Get<SpriteRenderer>(bat).enabled);
		Frames(20);
		Assert.False(bat);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(false, 0f, 0f, 0.6f, 0f)] // the path ends where it began: round again
	[InlineData(false, 0f, 1f, 1f, 1f)]   // ping-pong: back towards the point before
	[InlineData(true, 0f, 1f, 0f, 1f)]    // stop at the end
	public void FlyingEnemyFollowsItsFlightPoints(bool stopAtEnd, float lastX, float lastY, float x, float y)
	{
		Hero(20, 20);
		// The hero is far away, so no icicle drop interferes with the flight along (1,0), (1,1)
		// and the last point.
		GameObject bat = Bat(0, 0, new Vector2(1, 0), new Vector2(1, 1), new Vector2(lastX, lastY));
		Get<FlyingEnemy>(bat).stopAtEnd = stopAtEnd;
		Frames(80);
		// The tolerance of 0.25 allows for the bat being partway along a segment after 80 frames.
		Assert.Equal(x, bat.transform.position.x, 0.25f);
		Assert.Equal(y, bat.transform.position.y, 0.25f);
	}

	[Fact]
	public void AngryFlyingEnemyCalmsDownFiveSecondsAfterTheLastHit()
	{
		Hero(20, 20);
		GameObject bat = Bat(0, 3, new Vector2(8, 3));
		FlyingEnemy fe = Get<FlyingEnemy>(bat);
		fe.hasAngerIssues = true;
		Frames(1);
		// The fire ball flies far from the bat. The hit is delivered by calling OnTriggerEnter2D
		// directly, so no collision is needed.
		Collider2D ball = Get<Collider2D>(Fireball(20, 20, 20, 30));
		Send(bat, "OnTriggerEnter2D", ball);
		// The first hit makes the bat let go of its icicle.
		Assert.Null(bat.transform.Find("FlyingEnemy_Icicle"));
		Engine.Run(3);
		Send(bat, "OnTriggerEnter2D", ball);
		// A second hit at 3 s keeps the bat angry, and its sound pitch is raised to 3.
		Assert.Equal(3f, Get<AudioSource>(bat).pitch);
		Engine.Run(4.9f);
		// 4.9 s after the last hit, the bat is still angry and flies at double speed, 0.1 against
		// 0.05.
		Assert.Equal(0.1f, fe.maxSpeed);
		Assert.True(Get<Animator>(bat).GetBool("Angry"));
		Engine.Run(0.2f);
		// At 5.1 s after the last hit, speed and pitch are back to normal. The bat took two hits
		// and is still alive.
		Assert.Equal(0.05f, fe.maxSpeed);
		Assert.Equal(1f, Get<AudioSource>(bat).pitch);
		Assert.True(bat);
	}

	[Theory]
	[InlineData(4.05f, 0f, true)]
	[InlineData(4.2f, 0f, false)]  // not right below
	[InlineData(4f, -3f, false)]   // too far below
	public void IcicleDropsWhenTheHeroPassesRightBelow(float x, float y, bool drops)
	{
		Hero(x, y);
		GameObject bat = Bat(4, 3); // no flight points: it hovers where it starts
		Frames(2);
		Assert.Equal(drops, bat.transform.Find("FlyingEnemy_Icicle") == null);
	}

	[Theory]
	[InlineData("Ground", true)]
	[InlineData("Slippery", true)]
	[InlineData("Spikes", true)]
	[InlineData("Enemy", true)]
	[InlineData("Water", false)]
	public void FallingIcicleBreaksOnWhatItHits(string layer, bool breaks)
	{
		Hero(20, 20);
		GameObject icicle = Bat(0, 3, new Vector2(0, 10)).transform.Find("FlyingEnemy_Icicle").gameObject;
		Box("Below", 0, 0, 4, 1, layer);
		Get<FlyingEnemy_Icicle>(icicle).Drop();
		Frames(60);
		// A break disables the collider. On water, the icicle keeps falling with gravity 0.5.
		Assert.Equal(breaks, !Get<BoxCollider2D>(icicle).enabled);
		Assert.Equal(breaks ? 0f : 0.5f, Get<Rigidbody2D>(icicle).gravityScale);
	}

	GameObject Werewolf(float x, float y)
	{
		GameObject w = At("Werewolf", x, y, null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer),
			typeof(AudioSource), typeof(Animator), typeof(Werewolf));
		w.layer = Enemy;
		Werewolf ww = Get<Werewolf>(w);
		ww.shard = Prefab("Shard");
		ww.whatIsGround = LayerMask.GetMask("Ground");
		ww.detectionDistance = 6;
		ww.jumpSpeed = 0.2f;
		ww.jumpForce = 300;
		ww.deathClip = new AudioClip { length = 0.5f };
		return On(w);
	}

	[Fact]
	public void WerewolfLeapsAtTheHeroLandsAndDiesToAFireBall()
	{
		Hero(4, 0.5f);
		Box("Ground", 0, -1, 20, 1);
		GameObject w = Werewolf(0, 0);
		Frames(2);
		// The werewolf crouches first and only leaps about a second later.
		Assert.Equal("Werewolf_Crouch", Get<Animator>(w).lastPlayed);
		Engine.Run(1);
		Assert.Equal("Werewolf_Jump", Get<Animator>(w).lastPlayed);
		Engine.Run(1.2f);
		Assert.Equal(5, pc.health);
		Assert.Equal("Werewolf_Crouch", Get<Animator>(w).lastPlayed);
		// It lands back at ground height without harming the hero.
		Assert.Equal(0f, w.transform.position.y, 0.05f);
		Fireball(pc.transform.position.x, pc.transform.position.y, w.transform.position.x, 0);
		Engine.Run(0.3f);
		// A fire ball hit makes the body kinematic and hides the sprite. The object is gone 0.5 s
		// later.
		Assert.True(Get<Rigidbody2D>(w).isKinematic);
		Assert.False(Get<SpriteRenderer>(w).enabled);
		Engine.Run(0.5f);
		Assert.False(w);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(0f, 3f, 0f, 4.5f, 180f, 0f)]    // ceiling
	[InlineData(-3f, 0f, -4.5f, 1f, 270f, 0f)]  // wall on its left
	[InlineData(3f, 2f, 20f, 20f, 0f, 1f)]      // back on the floor: gravity again
	public void WerewolfClingsToWhatItLandsOn(float heroX, float heroY, float rockX, float rockY, float angle, float gravity)
	{
		Hero(heroX, heroY);
		Box("Ground", 0, -1, 20, 1);
		// The left rock is scaled to 1 wide and 4 tall to act as a wall. Elsewhere, the 4 by 1 box
		// keeps its size.
		Box("Rock", rockX, rockY, 4, 1).transform.localScale = rockX < 0 ? new Vector3(0.25f, 4, 1) : Vector3.one;
		GameObject w = Werewolf(0, 0);
		Engine.Run(1.1f);
		// Moving the hero away after the leap stops further leaps, so the landing pose can be
		// checked.
		pc.transform.position = new Vector3(30, 30, 0);
		Engine.Run(2.5f);
		Assert.Equal(angle, w.transform.eulerAngles.z, 1);
		// While clinging to a ceiling or wall, gravity is off. After landing on the floor, it
		// returns to 1.
		Assert.Equal(gravity, Get<Rigidbody2D>(w).gravityScale);
		Assert.Equal("Werewolf_Crouch", Get<Animator>(w).lastPlayed);
	}

	[Fact]
	public void WerewolfWaitsWhileAWallIsInTheWay()
	{
		Hero(4, 0);
		Box("Ground", 0, -1, 20, 1);
		Box("Wall", 2, 0, 0.5f, 4);
		GameObject w = Werewolf(0, 0);
		Engine.Run(3.5f);
		Assert.Equal("Werewolf_Crouch", Get<Animator>(w).lastPlayed);
		// With a wall between the werewolf and the hero, it only crouches and never leaves x 0.
		Assert.Equal(0f, w.transform.position.x, 3);
	}

	[Fact]
	public void IceGolemFacesTheHeroThrowsTwoBouldersAndIsStunnedByAFireBall()
	{
		Hero(-4, 0);
		Box("Ground", 0, -1, 20, 1);
		GameObject golem = At("IceGolem", 0, 0, null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(AudioSource),
			typeof(Animator), typeof(IceGolem));
		golem.layer = Enemy;
		IceGolem ig = Get<IceGolem>(golem);
		ig.rockSpot = At("RockSpot", 1, -0.5f, golem.transform, typeof(Animator));
		ig.sector1 = At("Sector1", 4, 0, golem.transform);
		ig.sector2 = At("Sector2", 2, -0.5f, golem.transform);
		ig.explosion = Add<ParticleSystem>(golem);
		ig.distanceForAttacking = 6;
		ig.shotCooldown = 30;
		GameObject boulder = ig.iceBullet = Prefab("IceBullet", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AudioSource),
			typeof(Animator), typeof(BulletBehavior));
		boulder.layer = Enemy;
		Get<Rigidbody2D>(boulder).gravityScale = 0;
		Get<CircleCollider2D>(boulder).radius = 0.25f;
		On(ig.rockSpot); On(ig.sector1); On(ig.sector2); On(golem);
		Frames(2);
		// With the hero on its left, the golem flips to a scale of -1 on its first frames without
		// playing any animation.
		Assert.Equal(-1f, golem.transform.localScale.x);
		Assert.Null(Get<Animator>(golem).lastPlayed);
		Frames(30);
		// It attacks within 30 frames, matching the shotCooldown of 30.
		Assert.Equal("IceGolem_Attack", Get<Animator>(golem).lastPlayed);
		// SpawnRock is the animation event that throws the two boulders.
		Send(golem, "SpawnRock");
		GameObject[] boulders = Engine.Objects.Where(g => g.name == "IceBullet(Clone)").ToArray();
		Assert.Equal(2, boulders.Length);
		Engine.Run(2);
		Assert.Equal(5, pc.health);
		// Both boulders break without hurting the hero.
		Assert.All(boulders, b => Assert.True(Get<Animator>(b).GetBool("Break")));
		Fireball(-4, 0, 0, 0);
		Frames(30);
		Assert.Equal("IceGolem_Stun", Get<Animator>(golem).lastPlayed);
		Assert.False(Get<BoxCollider2D>(golem).enabled);
		Send(golem, "SpawnRock");
		// SpawnRock during the stun throws nothing; the count is still the earlier two.
		Assert.Equal(2, Engine.Objects.Count(g => g.name == "IceBullet(Clone)"));
		Engine.Run(2.8f);
		Assert.Equal("IceGolem_Revive", Get<Animator>(golem).lastPlayed);
		Send(golem, "Reactivate");
		// Reactivate turns the collider back on and restores gravity to 1.
		Assert.True(Get<BoxCollider2D>(golem).enabled);
		Assert.Equal(1f, Get<Rigidbody2D>(golem).gravityScale);
		Assert.Empty(Debug.errors);
	}
}
