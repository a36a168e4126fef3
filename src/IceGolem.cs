/*
 * Drives a stationary enemy that turns to face the player and plays an attack animation when the
 * player is in range and a frame-counted cooldown has passed. SpawnRock can fire two ice
 * projectiles toward two fixed sector points. A player bullet entering its trigger stuns it:
 * gravity and the collider are switched off, and three seconds later a revive animation plays. The
 * stunned flag is read by Update, SpawnRock and the trigger handler; after Start, only Reactivate
 * clears it, which also restores gravity and the collider and zeroes the cooldown.
 */
using UnityEngine;

public class IceGolem : MonoBehaviour {
	public ParticleSystem explosion;

	public GameObject iceBullet;
	public GameObject rockSpot;
	public GameObject sector1;
	public GameObject sector2;

	public AudioClip groundHitClip;
	public AudioClip screamClip;

	public float distanceForAttacking;
	/// <summary>
	/// Compared against shotTimer, which grows by one each frame, so this is a count of frames
	/// rather than seconds: 120 at 60 fps is about two seconds.
	/// </summary>
	public float shotCooldown;
	
	private Rigidbody2D rigidbody;
	private Collider2D collider;
	private Transform transform;
	private AudioSource audio;
	private Transform rockSpotTransform;
	private Transform playerTransform;
	private Animator anim;
	private Animator rockSpotAnim;

	private float shotTimer;
	private bool flipped;
	private bool stunned;

	void Awake() {
		rigidbody = GetComponent<Rigidbody2D>();
		transform = GetComponent<Transform>();
		collider = GetComponent<Collider2D>();
		audio = GetComponent<AudioSource>();
		anim = GetComponent<Animator>();
	}

	// Use this for initialization
	void Start () {
		playerTransform = GameObject.Find("player").GetComponent<Transform>();
		rockSpotTransform = rockSpot.GetComponent<Transform>();
		rockSpotAnim = rockSpot.GetComponent<Animator>();
		flipped = false;
		stunned = false;
	}
	
	// Update is called once per frame
	void Update () {
		// If the player goes behind the golem, rotate so that the golem always faces the player
		if(playerTransform.position.x < transform.position.x && !flipped && !stunned) {
			Flip();
		}
		else if(playerTransform.position.x > transform.position.x && flipped && !stunned) {
			Flip();
		}

		// Check if player is close enough to initiate an assault
		if(!stunned && shotTimer >= shotCooldown && Vector2.Distance(playerTransform.position, transform.position) < distanceForAttacking) {
			shotTimer = 0;
			anim.Play("IceGolem_Attack");
		}
		else {
			// This also runs while stunned; Reactivate zeroes the count so a fresh cooldown starts
			// after a stun.
			shotTimer ++;
		}
	}

	private void Attack() {
		if(Vector2.Distance(playerTransform.position, transform.position) < distanceForAttacking) {
			anim.Play("IceGolem_Attack");
		}	
	}

	private void SpawnRock() {
		if(!stunned) {
			rockSpotAnim.Play("launchRock");
			if(!iceBullet.activeInHierarchy) {
				// Both clones start half a unit above the rock spot and differ only in their
				// destination, sector1 or sector2.
				Vector2 spawnPosition = new Vector2(rockSpotTransform.position.x, rockSpotTransform.position.y + 0.5f);
				GameObject bulletClone = (GameObject) Instantiate(iceBullet, spawnPosition, rockSpot.transform.rotation);
				BulletBehavior bullet = bulletClone.GetComponent<BulletBehavior>();
				bullet.destination = sector1.transform.position;
			
				bulletClone = (GameObject) Instantiate(iceBullet, spawnPosition, rockSpot.transform.rotation);
				bullet = bulletClone.GetComponent<BulletBehavior>();
				bullet.destination = sector2.transform.position;
			}
		}
    }
    	
	/// <summary>
	/// Mirrors the sprite by negating the x scale; flipped records the facing so Update flips only
	/// when the player changes sides.
	/// </summary>
	private void Flip() {
		flipped = !flipped;
		
		Vector3 theScale = transform.localScale;
		theScale.x *= -1;
		transform.localScale = theScale;
	}
	
	private void RemoveStun() {
		anim.Play("IceGolem_Revive");

    }

    private void BlueFlame() {
        explosion.Play();
    }

    private void PlayGroundHitSound() {
        audio.PlayOneShot(groundHitClip);
    }

    private void Reactivate() {
        rigidbody.gravityScale = 1;
        collider.enabled = true;
        stunned = false;
        shotTimer = 0;
    }

	void OnTriggerEnter2D(Collider2D obj) {
		if (obj.gameObject.name.Contains ("PlayerBullet") && !stunned) {
			audio.PlayOneShot(screamClip);
			anim.Play("IceGolem_Stun");
			explosion.Play();
			// With gravity off and the collider disabled, the golem holds its position and no
			// further trigger hits reach it until Reactivate.
			rigidbody.gravityScale = 0;
			collider.enabled = false;
			stunned = true;
			Invoke("RemoveStun", 3f);
		}
	}
}
