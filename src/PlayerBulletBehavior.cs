/*
 * Moves a player projectile in a straight line until it hits ground, spikes, an enemy or a
 * slippery surface. On a hit it plays a random explosion sound and a particle effect, stops, and
 * is destroyed once the sound ends. If it never hits anything, it is destroyed after 20 seconds.
 */
using UnityEngine;

public class PlayerBulletBehavior : MonoBehaviour {
	public ParticleSystem frostplosion, explosion;
	public Vector3 destination = Vector3.zero, origin = Vector3.zero;
	new private SpriteRenderer renderer;
	new private Collider2D collider;
	AudioSource audio;
	public AudioClip[] explosionClips;
	public float speed = 0f;
	Animator anim;
	bool stop;
	public bool isFrosty;

	void Start () {
		Destroy(gameObject, 20f);
		anim = GetComponent<Animator>();
		audio = GetComponent<AudioSource>();
		collider = GetComponent<Collider2D>();
		renderer = GetComponent<SpriteRenderer>();
		// A negative maxDistance pushes the destination away from the bullet by speed units. For
		// example, with speed 10, a bullet at (0,0) aiming at (1,0) gets a destination of (11,0).
		destination = Vector3.MoveTowards(destination, transform.position, -speed);
		if(isFrosty) {
			anim.Play("FrostBall_Flight");
		}
	
	}
	
	// Update is called once per frame
	void Update () {
		float step = speed * Time.deltaTime;
		if(!stop) {
			transform.position = Vector3.MoveTowards(transform.position, destination, step);
			// The destination moves one more step away each frame, so the bullet never arrives and
			// keeps flying in the same direction. SetSpeed after Start changes only this per-frame
			// step.
			destination = Vector3.MoveTowards(destination, transform.position, -step);
		}
	}
	void Disable() {
		renderer.enabled = false;
	}
	void OnTriggerEnter2D(Collider2D obj) {
		if(LayerMask.LayerToName(obj.gameObject.layer) == "Ground" || LayerMask.LayerToName(obj.gameObject.layer) == "Spikes"
		   || LayerMask.LayerToName(obj.gameObject.layer) == "Enemy" || LayerMask.LayerToName(obj.gameObject.layer) == "Slippery") {
			int whichClip = Random.Range(0, explosionClips.Length);
			audio.PlayOneShot(explosionClips[whichClip]);
			anim.SetBool("Dissipate",true);
			// Turning the collider off keeps further contacts during the dissipate animation from
			// running the hit logic again.
			collider.enabled = false;
			stop = true;
			if(isFrosty) {
				frostplosion.Play();
			}
			else {
				explosion.Play();
			}
			// Destruction waits for the length of the chosen clip so the sound is not cut off.
			Destroy(gameObject, explosionClips[whichClip].length);

		}
	}
	public void SetSpeed(float newSpeed) {
		speed = newSpeed;
	}
}
