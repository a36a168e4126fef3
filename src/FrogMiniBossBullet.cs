/*
 * Moves one pooled boss bullet in two hops. The first is a low hop to the ground under its aim
 * point. The second is a high hop to a random spot further left, where a pooled marker shows the
 * landing and turns from green to red. GetGoing sets the aim points and starts MoveToPosition,
 * which runs again once for the second hop and then calls Dissipate. Touching the player or a back
 * wall also dissipates the bullet.
 */
using UnityEngine;
using System.Collections;

public class FrogMiniBossBullet : MonoBehaviour {

	public ParticleSystem explosion;

	public GameObject target;

	public LayerMask whatIsGround;

	public AudioClip [] explosionClips;

	private AudioSource audio;
	private Collider2D collider;
	private Transform transform;
	private SpriteRenderer newTargetRenderer;
	private GameObject newTarget;
	private Animator anim;
	
	private Vector3 startPosition;
	private Vector3 jumpVector;
	private Vector3 endPosition;
	private Vector3 bending;

	private Vector2 furthestPoint;

	private Target newTargetScript;

	private bool firstJump;

	private void Awake() {
		transform 	= GetComponent<Transform>();
		collider 	= GetComponent<Collider2D>();
		audio 		= GetComponent<AudioSource>();
		anim 		= GetComponent<Animator>();
	}

	private void Start() {

		// Takes its landing marker from the pool once, in Start, and keeps it for as long as the
		// bullet is reused.
		newTarget 	= ObjectPool<Transform>.instance.Get(target.transform).gameObject;
		newTarget.transform.localScale = new Vector2(0.3f, 0.3f);
		newTargetRenderer = newTarget.GetComponent<SpriteRenderer>();
		newTargetScript = newTarget.GetComponent<Target>();
		newTargetScript.affectedByTimescale = true;
		newTargetScript.rotationSpeed = 5;
	}

	IEnumerator MoveToPosition() {
		RaycastHit2D rayHit = Physics2D.Raycast(jumpVector, -Vector3.up, Mathf.Infinity, whatIsGround);

		startPosition 		= transform.position;
		endPosition 		= rayHit.point;
		float timeStamp 	= Time.time;
		// Speed is 5 units per second, so a 10-unit hop lasts 2 s.
		float timeToTravel 	= Vector3.Distance(startPosition, endPosition) / 5f;
		Vector3 previousPos = startPosition;


		if (firstJump) {
			bending = new Vector3(0, 0.5f, 0);
		} else {
			// The second hop arcs as high as it travels far, and the marker sits 0.2 above the
			// landing point.
			bending.y 					= Vector3.Distance(startPosition, endPosition);
			newTarget.SetActive(true);
			newTarget.transform.position= new Vector2(endPosition.x, endPosition.y + 0.2f);
			newTarget.transform.rotation= Quaternion.identity;
			newTargetScript.rotationSpeed = 5;
		}

		while (Time.time < timeStamp + timeToTravel) {

			// Turns the bullet to face its motion since the previous frame; with no motion yet,
			// the rotation is kept.
			Vector3 moveDirection = gameObject.transform.position - previousPos;
			previousPos = transform.position;
			if (moveDirection != Vector3.zero) {
				float angle = Mathf.Atan2(moveDirection.y, moveDirection.x) * Mathf.Rad2Deg;
				transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			} 

			Vector3 currentPos = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
			currentPos.x += bending.x * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			currentPos.y += bending.y * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			transform.position = currentPos;
			if (newTarget) {
				newTargetRenderer.material.color = Color.Lerp(Color.green, Color.red, (Time.time - timeStamp) / timeToTravel);
				// Spin speed grows by 0.1 per frame until the tint reaches red.
				if (newTargetRenderer.material.color != Color.red) {
					newTargetScript.rotationSpeed += 0.1f;
				}
			}
			yield return null;
		}

		if (firstJump) {
			// Moves the next target left by a random float between 5 and the distance to the wall
			// point found in Shoot.
			jumpVector.x -= Random.Range(5, Vector2.Distance(transform.position, furthestPoint));
			firstJump = false;
			explosion.Play();

			StartCoroutine("MoveToPosition");
		} else {
			Dissipate();
		}
	}

	void Dissipate() {
	// Deactivate target
		newTarget.SetActive(false);
		// Only an active bullet plays the dissipate animation and sound, and its collider stays
		// off until Disable.
		if (gameObject.activeInHierarchy) {
			collider.enabled = false;
			anim.SetBool("Dissipate", true);
			audio.PlayOneShot(explosionClips[Random.Range(0, explosionClips.Length)]);
		}
	}

	/// <summary>
	/// Runs from the Dissipate animation; re-enables the collider for reuse and returns the bullet
	/// to the pool. Its marker, hidden by Dissipate, stays with it, so no other bullet takes it.
	/// </summary>
	void Disable() {
		collider.enabled = true;
		ObjectPool<Transform>.instance.Add(gameObject.transform);
	}

	void OnCollisionEnter2D(Collision2D obj) {
		if (obj.gameObject.name.Contains("player") || obj.gameObject.name.Contains("BackWall")) {
			Dissipate();
		}
	}

	public void GetGoing(Vector3 newJumpVector, Vector2 newFurthestPoint) {
		furthestPoint = newFurthestPoint;
		jumpVector = newJumpVector;
		firstJump = true;
		StartCoroutine("MoveToPosition");
	}
}
