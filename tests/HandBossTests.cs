using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HandBossTests : FightTest
{
	static readonly string[] clips = { "Break", "Break", "Break", "DestroyBoulder" };
	HandBoss2 boss;
	CinemaController cinema;

	/// <summary>
	/// Builds an empty parent at (x, y) with n children spaced dx apart along x, each carrying the
	/// given components; Group("Sector", 8, 40, 18, 2) puts children at x 40, 42 … 54.
	/// </summary>
	GameObject Group(string name, int n, float x, float y, float dx, params System.Type[] types)
	{
		GameObject g = On(At(name, x, y, null));
		for (int i = 0; i < n; i++) On(At(name, x + i * dx, y, g.transform, types));
		return g;
	}

	/// <summary>
	/// Reads boss.gameObject, so it may only run after Arena has assigned boss.
	/// </summary>
	GameObject Shard(string name, float x, float y)
	{
		GameObject s = At(name, x, y, null, typeof(AudioSource), typeof(CircleCollider2D), typeof(BloodShard));
		Get<CircleCollider2D>(s).isTrigger = true;
		BloodShard bs = Get<BloodShard>(s);
		On(At("BloodShard_piece", x, y, s.transform, typeof(Animator), typeof(BloodShard_destroy)));
		// One particle object serves as end particles, explosion and glow at once.
		bs.EndParticles = bs.Explosion = bs.Glow = On(At(name + "Particles", x, y, null, typeof(ParticleSystem)));
		Get<ParticleSystem>(bs.EndParticles).startSpeed = 0.5f;
		bs.HandBoss = boss.gameObject;
		bs.skipText = Make("ShardSkip");
		return On(s);
	}

	void Arena()
	{
		Hero(40, 5);
		// Each vector packs x, y and the two sizes: walls at x 36 and 60, floor at y 4, ceiling at
		// y 20; the skip test later removes the box at y 20.
		foreach (Vector4 w in new[] { new Vector4(36, 12, 1, 17), new Vector4(60, 12, 1, 17), new Vector4(48, 4, 25, 1), new Vector4(48, 20, 25, 1) })
			Box("Ground", w.x, w.y, w.z, w.w);
		// With dx 0 both red wall pieces start at (59, 11.5); the second is lifted one unit below.
		GameObject red = Group("RedWall", 2, 59, 11.5f, 0, typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Animator), typeof(RedWallTiles));
		foreach (Transform t in red.transform) t.name = "Red_Ground_Broken";
		red.transform.GetChild(1).position += Vector3.up;
		On(At("fistBlood", 0, 0, null, typeof(ParticleSystem)));
		On(At("handBlood", 0, 0, null, typeof(ParticleSystem)));
		GameObject hand = At("HandBoss", 48, 12, null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator), typeof(AudioSource), typeof(ParticleSystem), typeof(HandBoss2));
		hand.layer = Boss;
		Get<Rigidbody2D>(hand).gravityScale = 0;
		Get<BoxCollider2D>(hand).enabled = false;
		boss = Get<HandBoss2>(hand);
		boss.Health = 210;
		boss.Movespeed = 3;
		boss.ShakeTimer = 0.3f;
		boss.GrabSpeed = 10;
		boss.MoveTimer = 1;
		boss.FistSpeed = 5;
		boss.FistTheWallTimer = 3;
		boss.UltimateRotationSpeed = 120;
		boss.UltimateRotationCount = 1;
		boss.UltimatePosition = new Vector2[] { new Vector2(48, 12), new Vector2(48, 12), new Vector2(48, 12) };
		boss.whatIsGround = GroundMask;
		// The ground check sits one unit above the hand's centre.
		boss.groundCheck = At("Fingers", 48, 13, hand.transform).transform;
		GameObject sectors = Group("Sector", 8, 40, 18, 2), spikes = Group("WallSpikes", 3, 46, 4, 2);
		boss.Sectors = new[] { sectors, sectors, sectors };
		boss.WallSpikes = new[] { spikes, spikes, spikes };
		boss.RedWall = new[] { red, red, red };
		boss.colors = new System.Collections.Generic.List<Color> { Color.red, Color.black };
		boss.laser = On(At("Laser", 0, 0, null, typeof(ParticleSystem)));
		boss.impact = On(At("Impact", 0, 0, null, typeof(ParticleSystem)));
		boss.Book = On(At("Book", 0, 0, null));
		boss.BossDieExplosion = Get<ParticleSystem>(hand);
		boss.BossHUD = Make("HandHUD", null, typeof(Image));
		boss.BossHealthBar = boss.LockImg = Get<Image>(boss.BossHUD);
		boss.EndPosition = Group("End", 1, 48, 6, 0, typeof(ParticleSystem)).transform;
		// GameObject.Find only sees an active BackgroundCamera that the scene already holds.
		boss.Bc = Get<CameraController>(GameObject.Find("BackgroundCamera"));
		boss.laserAudio = Get<AudioSource>(hand);
		boss.Shield = Make("Shield", hand.transform, typeof(CircleCollider2D), typeof(BossShield));
		Get<CircleCollider2D>(boss.Shield).isTrigger = true;
		Get<CircleCollider2D>(boss.Shield).radius = 1.5f;
		GameObject rock = boss.IceBullet = Prefab("BossRock", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(LineRenderer), typeof(Animator), typeof(HandBossRock));
		Get<CircleCollider2D>(rock).radius = 0.3f;
		// The hand is switched on only after every field is set, so its start-up code reads a
		// complete setup.
		On(hand);
		GameObject cc = At("CinemaController", 48, 12, null, typeof(CinemaController));
		cinema = Get<CinemaController>(cc);
		cinema.ArmBreakerPosition = At("ArmBreakerPosition", 52, 18, cc.transform).transform;
		cinema.BossChargePosition = At("BossChargePosition", 44, 12, cc.transform).transform;
		cinema.CounterWhenCaveScatterBossArm = 1;
		cinema.Arm = On(At("Arm", 52, 8, cc.transform, typeof(BoxCollider2D), typeof(AudioSource), typeof(ArmBreak)));
		Get<BoxCollider2D>(cinema.Arm).isTrigger = true;
		cinema.armBreak = Get<ArmBreak>(cinema.Arm);
		cinema.CollapsingRoof = On(At("Roof", 48, 25, cc.transform, typeof(AudioSource)));
		cinema.Intro = Make("HandIntro", cc.transform);
		cinema.skipText = Make("Skip", cc.transform);
		for (int i = 1; i <= 4; i++)
		{
			// Trigger 1 is bossTrigger, 2 to 4 are doorTrigger2 to doorTrigger4, at x 45, 50, 55,
			// 60 and y -10, out of the arena, so the hero reaches them only through Enter.
			GameObject t = At(i == 1 ? "bossTrigger" : "doorTrigger" + i, 40 + 5 * i, -10, cc.transform, typeof(BoxCollider2D), typeof(CinemaTrigger));
			Get<BoxCollider2D>(t).isTrigger = true;
			Get<CinemaTrigger>(t).TriggerNumber = i;
			On(t);
		}
		foreach (string door in new[] { "firstDoor", "secondDoor", "thirdDoor" }) On(At(door, 0, 0, null));
		// PhaseTrigger1 sits at (45, -20) and PhaseTrigger2 at (50, -20), also out of reach except
		// through Enter.
		for (int i = 1; i <= 2; i++) Get<BoxCollider2D>(On(At("PhaseTrigger" + i, 40 + 5 * i, -20, null, typeof(BoxCollider2D), typeof(Trigger)))).isTrigger = true;
		Shard("BloodShard", 38, 15);
		Shard("BloodShard 1", 58, 15);
		On(cc);
	}

	/// <summary>The hero runs through a trigger and on to (x, y).</summary>
	void Enter(string trigger, float x = 40, float y = 5)
	{
		// Takes the first collider with that name; two 1/30 s frames let the trigger register
		// before the hero is put back.
		pc.transform.position = Object.FindObjectsOfType<Collider2D>().First(c => c.name == trigger).transform.position;
		Frames(2, 1 / 30f);
		pc.transform.position = new Vector3(x, y, 0);
	}

	[Fact]
	public void HandBossIntroLaserRedWallShardsAndPhasesLeadToItsDeath()
	{
		Arena();
		pc.health = 30; // the laser and the grabs hit a hero who stands still
		Frames(1);
		Enter("bossTrigger");
		Assert.True(Animate(40, () => !boss.cinematic, clips));
		Assert.False(cinema.Arm.activeSelf);
		Assert.False(Game.PlayHandIntro);
		Assert.True(boss.Shield.activeSelf && boss.BossHUD.activeSelf);
		Assert.True(Animate(30, () => GameObject.Find("RedWall").transform.childCount == 0, clips));
		Assert.True(pc.health < 30);
		// Health steps 210, 110, 10: each shard cinematic costs the boss 100.
		foreach (int phase in new[] { 1, 2 })
		{
			Enter("PhaseTrigger" + phase);
			Assert.False(boss.gameObject.activeSelf);
			// The shield is back only after phase 1.
			Assert.Equal(phase < 2, boss.Shield.activeSelf);
			Enter("doorTrigger" + (phase + 2));
			Animate(3.1f, clips);
			Assert.True(GameObject.Find(phase < 2 ? "secondDoor" : "thirdDoor").transform.position.y < -1);
			Vector3 shard = GameObject.Find(phase < 2 ? "BloodShard" : "BloodShard 1").transform.position;
			Fireball(40, 5, shard.x, shard.y);
			Assert.True(Animate(15, () => boss.gameObject.activeSelf && boss.cinematic, clips) && Animate(2, () => !boss.cinematic, clips));
			Assert.Equal(210 - 100 * phase, boss.Health);
		}
		Assert.True(Animate(5, () => Object.FindObjectsOfType<HandBossRock>().Any(), clips));
		Assert.True(GameObject.Find("WallSpikes").transform.GetChild(0).position.y > 4.5f);
		// At most 40 shots half a second apart, so 20 seconds to finish the last 10 health.
		for (int i = 0; i < 40 && boss.Health > 0; i++)
		{
			Fireball(40, 5, boss.transform.position.x, boss.transform.position.y);
			Animate(0.5f, clips);
		}
		Assert.False(boss.BossHUD.activeSelf);
		// A destroyed Unity object compares as false, so this waits for the boss to be destroyed.
		Assert.True(Animate(20, () => !boss, clips));
		Assert.Equal(boss.EndPosition.position, boss.Book.transform.position);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(false, false)]
	[InlineData(false, true)] // while the roof comes down
	[InlineData(true, false)]
	public void HandIntroIsSkippedByADoubleTapOrOnceSeen(bool seen, bool late)
	{
		// Set before Arena so the scene is built with the flag already in place.
		Game.PlayHandIntro = !seen;
		Arena();
		Frames(1);
		if (!seen)
		{
			Enter("bossTrigger");
			// The late case waits until the arm is gone (up to 40 s) and one more second, into the
			// falling roof.
			Animate(late ? 40 : 2, () => !cinema.Arm.activeSelf);
			Animate(late ? 1 : 0);
			// Two clicks one frame apart make the double tap.
			Input.Click("Fire1");
			Frames(1);
			Input.Click("Fire1");
		}
		Frames(1);
		Assert.False(Game.PlayHandIntro);
		// Both the skipped and the seen intro leave the boss at the same spot.
		Assert.Equal(new Vector3(48.1f, 10.1f, 0), boss.transform.position);
		Assert.True(boss.Shield.activeSelf && boss.BossHUD.activeSelf && !cinema.Arm.activeSelf);
		// The hero is invincible only when the intro was actually started.
		Assert.Equal(!seen, pc.invincible);
		Animate(1.6f);
		Assert.False(pc.invincible || boss.cinematic);
		Assert.Equal(23f, cinema.CollapsingRoof.transform.position.y, 0.2f);
		Object.Destroy(Object.FindObjectsOfType<BoxCollider2D>().First(c => c.transform.position.y == 20).gameObject); // an open roof
		pc.transform.position = new Vector3(46, 5, 0); // near enough: the hand attacks and sweeps its laser
		Animate(9);
		Assert.Empty(Debug.errors);
	}
}
