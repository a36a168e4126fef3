using UnityEngine;
using System.Collections;

/// <summary>
/// Boss that crouches until the player is within detectionDistance, then flies straight at the
/// player if no terrain blocks the line, falls, and clings to the surface it lands on.
/// </summary>
public class Werewolf : MonoBehaviour {

	public GameObject shard;
	public LayerMask whatIsSlippery;
	public LayerMask whatIsGround;
	public LayerMask whatIsSpike;
	public AudioClip deathClip;
	public float detectionDistance;
	public float jumpForce;
	public float jumpSpeed; 

	private SpriteRenderer renderer;
	private Rigidbody2D rigidbody;
	private AudioSource audio;
	/// <summary>
	/// Hides the inherited transform property; it is null until Awake fills it.
	/// </summary>
	private Transform transform;
	private CircleCollider2D[] colliders;
	private GameObject player;
	private Animator anim;
	private Vector3 startPosition, endPosition, bending;
	private float defaultGravity;
	private bool facingRight, falling;

	void Awake () {
		// Every CircleCollider2D on the object is collected, so all are toggled and disabled
		// together.
		colliders = GetComponents<CircleCollider2D>();
		renderer = GetComponent<SpriteRenderer> ();
		rigidbody = GetComponent<Rigidbody2D> ();
		transform = GetComponent<Transform> ();
		audio = GetComponent<AudioSource> ();
		anim = GetComponent<Animator> ();
	}

	/// <summary>
	/// Needs an object named "player" in the scene; the facing check reads its position.
	/// </summary>
	void Start () {
		//Setup Shard ObjectPool
		ObjectPool<Transform>.instance.Allocate(shard.transform, 10);

		//Get Default Gravity
		defaultGravity = rigidbody.gravityScale;

		//Find Player
		player = GameObject.Find ("player");

		//Start facing right
		facingRight = true;

		//If player is to the left of the boss, flip
		if(player.transform.position.x < transform.position.x) {
			Flip();
		}

		//Wait for player to get near
		StartCoroutine ("WaitForPlayer");
	}

	void CheckAngle(float angle)
	{
		//If angle passes upright position, flip vertically
		if(Mathf.Abs(angle) > 90.0f) {
			// Each call negates y scale, so the call before the flight and the one after it cancel
			// out.
			transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y*-1);
		}
	}

	IEnumerator JumpAtPlayer()
	{
		// The target is captured once; the boss flies to where the player was, not where they go.
		Vector3 target = player.transform.position;
		Vector2 direction = (target-transform.position).normalized;

		//Check if there is an obstruction between the player and the boss
		RaycastHit2D rayHit = Physics2D.Raycast(transform.position, direction, Vector2.Distance(transform.position, target), whatIsGround|whatIsSlippery|whatIsSpike);

		//If no colliders, jump
		if (rayHit.collider == null) {

			anim.Play ("Werewolf_Jump");

			//Turn off gravity for jump
			rigidbody.gravityScale = 0;

			//Play jump sound
			audio.PlayOneShot(audio.clip);

			//Line up the boss with the player
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;	
			// Angle 0 points right, so the sprite must be unflipped in x for this rotation to aim
			// it at the player.
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

			//Make sure the sprite is facing the player
			if(!facingRight) {
				Flip();
			}

			CheckAngle (angle);
			
			// Stops within one step of the target so MoveTowards never overshoots; with timeScale
			// 0 the step is 0 and the boss holds still.
			while(Vector2.Distance(transform.position, target) > jumpSpeed) {				
				// Zeroed every frame so physics does not fight the scripted movement.
				rigidbody.velocity = Vector2.zero;
				transform.position = Vector2.MoveTowards(transform.position, target, jumpSpeed * Time.timeScale);
				yield return null;
			}
			
			//Just a double check to make sure the sprite is facing the player
			if(Mathf.Abs(angle) > 90.0f) {
				// Rotation resets to identity below, so leftward jumps need x flipped to keep
				// facing left.
				Flip();
			}

			CheckAngle (angle);

			//Prepare for fall
			falling = true;
			// Velocity cleared and gravity restored first so the fall starts from the jump push
			// alone.
			rigidbody.velocity = Vector2.zero;
			rigidbody.gravityScale = defaultGravity;
			transform.rotation = Quaternion.identity;

			rigidbody.AddForce(direction*jumpForce);
			anim.Play("Werewolf_FallStart");

			//"gliiiitch" to ignore collisions with slippery ground
			foreach(CircleCollider2D collider in colliders) {
				collider.enabled = false;
				collider.enabled = true;
			}

		} 
		//Wait and try again if there is any collision in the way
		else {
			// Together with the crouch in WaitForPlayer, retries come at least two seconds apart.
			yield return new WaitForSeconds(1.0f);
			StartCoroutine("WaitForPlayer");
		}

	}

	IEnumerator WaitForPlayer()
	{
		anim.Play ("Werewolf_Crouch");
		// At least a one-second crouch before any jump, even with the player already in range.
		yield return new WaitForSeconds(1.0f);
		while (Vector2.Distance (transform.position, player.transform.position) > detectionDistance)
			yield return null;

		// The two coroutines hand off by name, so only one of them runs at a time.
		StartCoroutine ("JumpAtPlayer");
	}

	void Flip() 
	{
		//Switch
		facingRight = !facingRight;
		//Multiply the x component of localScale by -1
		Vector3 theScale = transform.localScale;
		theScale.x *= -1;
		//Update the object's scale
		transform.localScale = theScale;
	}

	void OnCollisionEnter2D(Collision2D obj)
	{
		// Destroy takes effect after this frame, so the landing code below still runs.
		if (obj.gameObject.name.Contains ("ResetBlock"))
			Destroy (gameObject);

		// Only the first Ground contact after a jump counts as landing; later ones are ignored
		// until the next jump.
		if(falling && LayerMask.LayerToName(obj.gameObject.layer) == "Ground") {

			falling = false;

			//Turn off velocity
			rigidbody.gravityScale = 0;
			rigidbody.velocity = Vector2.zero;

			//Rotation correction
			if(obj.contacts[0].normal.x == 1) {
				transform.rotation = Quaternion.AngleAxis(-90.0f, Vector3.forward);
			} else if(obj.contacts[0].normal.x == -1) {
				transform.rotation = Quaternion.AngleAxis(90.0f, Vector3.forward);
			} else if(obj.contacts[0].normal.y == -1) {
				transform.rotation = Quaternion.AngleAxis(180.0f, Vector3.forward);
			} 

			//Slippery Terrain
			else {
				rigidbody.gravityScale = defaultGravity;
			}
		
			StartCoroutine("WaitForPlayer");
		}


	}
	
	void OnTriggerEnter2D(Collider2D obj)
	{
		//If triggered by players' bullet...
		if (obj.gameObject.name.Contains ("PlayerBullet")) {
			// Colliders go off first so no further hits or landings happen while the death sound
			// plays.
			foreach(CircleCollider2D collider in  colliders) {
				collider.enabled = false;
			}
			// Stops the crouch or jump; the end of a jump would turn the colliders back on.
			StopAllCoroutines();
			
			//Play die sound and self destruct
			audio.PlayOneShot(deathClip);
			rigidbody.isKinematic = true;
			renderer.enabled = false;
			// The object lingers, invisible and kinematic, for the clip's length so the sound
			// finishes.
			Destroy (gameObject, deathClip.length);
			
		} 
	}
}
