using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossTests : FightTest
{
	static readonly string[] frogClips = { "FrogMiniBoss_Idle_1", "StartAttackLoop", "FrogMiniBoss_JumpStart", "StartBounceLoop", "Dissipate", "Disable" };

	FrogMiniBoss FrogMiniBoss()
	{
		Box("Floor", 15.5f, -1, 30, 1);
		Box("Spikes", -10, -1, 21, 1).tag = "Underspike";
		Box("BackWall", -21, 4, 1, 10);
		On(At("FrogMiniBossDust", 0, 0, null, typeof(ParticleSystem)));
		GameObject frog = At("FrogMiniBoss", 10, 10, null, typeof(Rigidbody2D), typeof(PolygonCollider2D), typeof(SpriteRenderer),
			typeof(AudioSource), typeof(Animator), typeof(ParticleSystem), typeof(FrogMiniBoss));
		frog.layer = Boss;
		Get<Rigidbody2D>(frog).gravityScale = 0;
		Get<PolygonCollider2D>(frog).size = Vector2.one;
		FrogMiniBoss fb = Get<FrogMiniBoss>(frog);
		fb.explosion = fb.eyeShine = Get<ParticleSystem>(frog);
		fb.cameraMain = GameObject.Find("MainCamera");
		fb.cameraBG = GameObject.Find("BackgroundCamera");
		fb.frogSoul = Soul();
		fb.bossHUD = Make("BossHUD", null, typeof(Image));
		fb.healthBar = Get<Image>(fb.bossHUD);
		fb.intro = Make("Intro");
		fb.whatIsGround = GroundMask;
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
		Assert.False(fb.intro);
		Assert.False(Game.PlayFrogIntro);
		Assert.True(fb.bossHUD.activeSelf);
		Assert.Same(music.bossMusic, Get<AudioSource>(music.gameObject).clip);
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("FrogBossBullet"));
		Animate(32, frogClips);
		Assert.Equal(0.67f, fb.healthBar.fillAmount);
		Assert.True(pc.health < 30);
		Animate(110, frogClips);
		Assert.Equal(0f, fb.healthBar.fillAmount);
		Assert.Equal(180f, fb.transform.eulerAngles.z, 1);
		Assert.Contains(pc.bossAbsorbClip, Get<AudioSource>(pc.gameObject).oneShots);
		Assert.True(Game.PlayerHasFireBalls);
		Assert.True(pc.hasFireBalls);
		Assert.True(Object.FindObjectOfType<TutorialController>().attackPanel.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Empty(Debug.errors);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void FrogMiniBossWaitsOutOfSightThenPlaysItsIntroOnce(bool intro)
	{
		Game.PlayFrogIntro = intro;
		Hero(-30, 0).hasFireBalls = true;
		FrogMiniBoss fb = FrogMiniBoss();
		Frames(5);
		Assert.False(pc.hasFireBalls);
		Assert.False(Get<SpriteRenderer>(fb.gameObject).enabled);
		Assert.Equal(10f, fb.transform.position.y);
		pc.transform.position = new Vector3(4, 0, 0);
		Animate(3.5f);
		Assert.Equal(intro, fb.intro.activeSelf);
		Assert.Equal(!intro, fb.bossHUD.activeSelf);
		Assert.Equal(!intro, pc.maxSpeed == 0 && !pc.invincible);
	}

	[Fact]
	public void FrogBulletHopsThenArcsOntoItsSpinningMarkerAndGoesBackToThePool()
	{
		Hero(-40, 0);
		FrogMiniBoss fb = FrogMiniBoss();
		Frames(2);
		FrogMiniBossBullet b = Get<FrogMiniBossBullet>(ObjectPool<Transform>.instance.Get(fb.bullet.transform).gameObject);
		b.transform.position = new Vector3(0, 0.5f, 0);
		b.GetGoing(new Vector3(-5, 0.5f, 0), new Vector2(-20.5f, 0.5f));
		Animate(1.2f);
		Target marker = Object.FindObjectsOfType<Target>().Single();
		Assert.Equal(-0.3f, marker.transform.position.y, 3);
		float angle = marker.transform.eulerAngles.z;
		Time.timeScale = 0;
		Frames(2);
		Assert.Equal(angle, marker.transform.eulerAngles.z);
		Time.timeScale = 1;
		Frames(2);
		Assert.NotEqual(angle, marker.transform.eulerAngles.z);
		Assert.True(marker.rotationSpeed > 5);
		Animate(5);
		Assert.False(marker.gameObject.activeSelf);
		Assert.Equal(-0.5f, b.transform.position.y, 1);
		Assert.True(Get<Animator>(b.gameObject).GetBool("Dissipate"));
		Send(b.gameObject, "Disable");
		Assert.False(b.gameObject.activeSelf);
		Assert.True(Get<Collider2D>(b.gameObject).enabled);
		Assert.Same(ObjectPool<Transform>.instance.transform, marker.transform.parent);
	}
}
