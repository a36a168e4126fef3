using UnityEngine;
// Behaviour of the bullets of rabble boulder
public class BulletBehavior : MonoBehaviour {
	public Vector3 destination;
	public Vector3 origin;
	AudioSource audio;
	Collider2D[] colliders;
	public float speed = 3f;
	Animator anim;
	// Initializes
	void Awake()
	{
		colliders = GetComponents<CircleCollider2D>();
		audio = GetComponent<AudioSource> ();
		anim = GetComponent<Animator> ();
	}
	// Moves the boulder towards its destination
	void Start () {
		// The direction is fixed at spawn; the boulder flies straight and does not follow a moving
		// target.
		Vector2 direction = (destination - transform.position).normalized;
		GetComponent<Rigidbody2D> ().velocity = direction * speed;
	}
	// Disables on hit
	void Disable()
	{
		foreach (Collider2D collider in colliders) {
			collider.enabled = false;
		}
		anim.SetBool("Break",true);
		audio.PlayOneShot (audio.clip);
	}
	// Destroys after animation
	void DestroyBoulder()
	{
		Destroy (gameObject);
	}
	// Collision interaction beh
	void OnCollisionEnter2D(Collision2D obj)
	{
		// Only the player or the Ground layer breaks the boulder; other solid hits just bounce.
		if (obj.gameObject.name.Contains ("player") || LayerMask.LayerToName(obj.gameObject.layer) == "Ground") {
				Disable();
		}
	}
	// Trigger interaction beh
	void OnTriggerEnter2D(Collider2D obj)
	{
		if (obj.gameObject.name.Contains ("PlayerBullet")) {
			Disable ();
		}
	}
}
