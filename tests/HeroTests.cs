// Job 13: the hero (PlayerController) in a stand-in level built by HeroScene.
using System.Linq;
using UnityEngine;
using Xunit;
using static HeroScene;

public class HeroTests : GameTest
{
	[Fact]
	public void HeroSpawnsRunsTurnsAtAWallCollectsASoulOpensACheckpointOnceAndEndsTheLevel()
	{
		Level l = Build();
		Box("Wall", "Ground", new Vector3(5, 2), new Vector2(2, 4));
		GameObject check = Box("CheckPoint", "Default", new Vector3(2, 1.5f), new Vector2(0.5f, 3), true);
		check.AddComponent<Animator>(); check.AddComponent<AudioSource>(); check.AddComponent<CheckPoint>();
		GameObject soul = new GameObject("Collectible_Soul", typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(AudioSource));
		soul.tag = "Soul";
		soul.transform.position = new Vector3(-2, 0.5f);
		soul.GetComponent<CircleCollider2D>().isTrigger = true;
		Wire(soul.AddComponent<Collectible_Soul>());
		Box("EndCheckPoint", "Default", new Vector3(-5, 1.5f), new Vector2(0.5f, 3), true);
		Frames(1);
		Assert.False(l.hero.GetComponent<SpriteRenderer>().enabled);
		l.hero.Spawn();
		Assert.True(l.hero.GetComponent<SpriteRenderer>().enabled);
		Assert.Equal("Spawn", l.anim.lastPlayed);
		Assert.False(l.hero.readyToGo);
		l.hero.SendMessage("SpawningDone");
		Assert.True(l.hero.readyToGo);
		Assert.Equal("/1", l.ui.maxSoulsText.text);

		Frames(5);
		Assert.Equal(5f, l.body.velocity.x, 3);
		Assert.True(l.facingRight);
		Assert.True(Until(() => l.body.velocity.x < 0));
		Assert.InRange(l.pos.x, 3.3f, 3.5f);
		Assert.False(l.facingRight);
		Assert.Equal(-5f, l.body.velocity.x, 3);

		Assert.True(Until(() => l.ui.soulCounterText.text == "1"));
		Assert.True(soul.GetComponent<Collectible_Soul>().deathEffect.isPlaying);
		Assert.False(soul.GetComponent<SpriteRenderer>().enabled);
		Assert.True(Until(() => Time.timeScale == 0));
		Assert.Equal(1, check.GetComponent<Animator>().played.Count(s => s == "CheckPoint_Open"));
		Assert.Single(check.GetComponent<AudioSource>().oneShots);
		Assert.True(l.ui.victoryScreen.gameObject.activeSelf);
		Assert.Equal("1/", l.ui.levelEnd.souls.text.Substring(0, 2));
		Assert.Equal(Game.GetSoulsCurrencyValue(1), Game.GetCurrency());
		Assert.Equal(Vector2.zero, l.body.velocity);
		Assert.True(l.hero.invincible);
		Assert.Empty(Debug.errors);
	}
}
