/*
 * Fires a projectile toward a set destination that breaks on hitting the player or ground, enemy,
 * slippery or spike layers. If a player bullet hits it first, it is countered: it moves to the
 * Enemy layer, gains gravity and spin, is pushed away from the player, and can then break on the
 * boss skull.
 */
using UnityEngine;

public class BolemGossBullet : MonoBehaviour {

	public Vector3 destination;
	public Vector3 origin;
	public float speed;
	Rigidbody2D rigidbody;
	AudioSource audio;
	Collider2D[] colliders;
	Transform playerTransform;
	Animator anim;
	bool canHurtBoss;

	// Use this for initialization
	void Awake () {
		anim = GetComponent<Animator> ();
		audio = GetComponent<AudioSource> ();
		rigidbody = GetComponent<Rigidbody2D> ();
		colliders = GetComponents<Collider2D> ();
	}

	void Start() {
		canHurtBoss = false;
		// Velocity is set once here, so destination and speed must be assigned before Start runs.
		rigidbody.velocity = (destination - transform.position).normalized * speed;
	}

	void OnCollisionEnter2D(Collision2D obj) {
		if (obj.gameObject.name.Contains ("player") || LayerMask.LayerToName(obj.gameObject.layer) == "Ground" || LayerMask.LayerToName(obj.gameObject.layer) == "Enemy" || LayerMask.LayerToName(obj.gameObject.layer) == "Slippery" || LayerMask.LayerToName(obj.gameObject.layer) == "Spikes") {
			// Turning off every collider stops further hits while the break animation plays.
			foreach (Collider2D collider in colliders) {
				collider.enabled = false;
			}
			anim.Play ("BolemGossBullet_Break");
			audio.PlayOneShot(audio.clip);
		}
	}

	void OnTriggerEnter2D(Collider2D obj) {
		if (canHurtBoss && obj.gameObject.name == "BolemGossSkull") {
			foreach (Collider2D collider in colliders) {
				collider.enabled = false;
			}
			anim.Play ("BolemGossBullet_Break");
			audio.PlayOneShot(audio.clip);
		} else if (!canHurtBoss && obj.gameObject.name.Contains ("PlayerBullet")) {
			canHurtBoss = true;
			gameObject.tag = "CounteredBullet";
			gameObject.layer = LayerMask.NameToLayer ("Enemy");
			// This points from the player to the bullet, so SetPlayer must have been called first.
			Vector3 direction = (transform.position - playerTransform.position).normalized;
			rigidbody.gravityScale = 1f;
			rigidbody.fixedAngle = false;
			rigidbody.velocity = Vector2.zero;
			rigidbody.AddForce (direction * 500f);
			// Only the sign of x is kept, so the spin torque is always 5000 in size: -5000 when
			// the bullet is left of the player or level with it, +5000 when it is to the right.
			if (direction.x <= 0) {
				direction.x = -1;
			} else {
				direction.x = 1;
			}
			rigidbody.AddTorque (direction.x * 5000);
		}
	}

	public void SetPlayer(Transform playerTransform) {
		this.playerTransform = playerTransform;
	}

	public void DestroyGameobject() {
		Destroy (gameObject);
	}
}
