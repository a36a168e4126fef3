/*
 * Lets the player pick up a soul: any object whose name contains "player" triggers a sound,
 * particles and delayed removal.
 */
using UnityEngine;

public class Collectible_Soul : MonoBehaviour {

	public ParticleSystem deathEffect;

	private CircleCollider2D collider;
	private SpriteRenderer renderer;
	private AudioSource audio;

	void Awake()
	{
		collider = this.GetComponent<CircleCollider2D>();
		renderer = this.GetComponent<SpriteRenderer>();
		audio = this.GetComponent<AudioSource>();
	}

	void OnTriggerEnter2D (Collider2D obj)
	{
		if(obj.gameObject.name.Contains("player"))
		{
			// Disabling the collider stops further trigger hits during the three seconds before
			// destruction.
			collider.enabled = false;
			renderer.enabled = false;
			audio.PlayOneShot(audio.clip);
			deathEffect.Play();
			Destroy(this.gameObject, 3f);
		}
	}
}
