/*
 * Runs a frog boss fight as a chain of coroutines: CinematicFall drops the boss near the player,
 * Shoot fires a volley of pooled bullets, WaitForFireballs waits for them to clear, and Bounce
 * hops the boss across the arena, taking damage on Underspike ground. StartAttackLoop,
 * StartBounceLoop, ReadyToRoll and SelectCollider are public and steer the loop from outside this
 * class. The health, inWater and firstBounce fields are shared by the coroutines and decide which
 * branch each landing takes. At -1 health the boss dies, and CinematicSoulFloat gives the player
 * fireballs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class FrogMiniBoss : MonoBehaviour {

	/// <summary>
	/// Prefab preallocated in Start; each shot in Shoot takes one instance from the pool.
	/// </summary>
	public FrogMiniBossBullet bullet;

	public ParticleSystem explosion;
	public ParticleSystem eyeShine;

	public GameObject cameraMain;
	public GameObject cameraBG;
	public GameObject frogSoul;
	public GameObject bossHUD;
	/// <summary>
	/// Landing marker prefab, pooled here so that each bullet can take one for itself.
	/// </summary>
	public GameObject target;
	public GameObject intro;

	public LayerMask whatIsSlippery;
	public LayerMask whatIsGround;

	public AudioClip [] damageClips;
	public AudioClip [] shootClips;
	public AudioClip impactClip;
	public AudioClip attackClip;
	public AudioClip gleamClip;

	public Image healthBar;

	private Rigidbody2D rigidbody;
	private Transform transform;
	private Renderer renderer;
	private AudioSource audio;
	private PolygonCollider2D [] colliders;
	private CameraController camConMain;
	private CameraController camConBG;
	private PlayerController pc;

	private ParticleSystem[] jumpDusts;
	private Quaternion defaultRotation;
	private GameObject player;
	private Transform dustParentTransform;
	private Animator anim;

	/// <summary>
	/// Spot of the first landing; a bounce that starts in water jumps back to this x.
	/// </summary>
	private Vector3 landingPosition;
	/// <summary>
	/// Apex of each hop. Its x moves on every bounce while its y keeps the start height, and a
	/// downward raycast from it finds the landing spot.
	/// </summary>
	private Vector3 jumpVector;
	/// <summary>
	/// Arc offset scaled by a sine of progress: (0,5,0) adds 5 units of height at the halfway point
	/// and nothing at either end.
	/// </summary>
	private Vector3 bending;

	private bool facingRight;
	private bool readyToRoll;
	/// <summary>
	/// True until the first volley clears or the first Underspike landing; it gates the one-time
	/// camera pan in WaitForFireballs.
	/// </summary>
	private bool firstBounce;
	/// <summary>
	/// Set on an Underspike landing; the next Bounce returns to landingPosition and ends the bounce
	/// chain there.
	/// </summary>
	private bool inWater;

	private int currentColliderNumber;

	/// <summary>
	/// Starts at 3. Each Underspike landing takes one, then hops at 0 take it to -1, the death
	/// state.
	/// </summary>
	private int health;
	
	private void Awake() {
		colliders = GetComponents<PolygonCollider2D>();
		rigidbody = GetComponent<Rigidbody2D>();
		transform = GetComponent<Transform>();
		audio = GetComponent<AudioSource>();
		renderer = GetComponent<Renderer>();
		anim = GetComponent<Animator>();
	}

	private void Start () {
		// 100 bullets and 100 markers are preallocated; one volley uses 50 bullets, and each
		// bullet takes one marker.
		ObjectPool<Transform>.instance.Allocate(bullet.transform, 100);
		ObjectPool<Transform>.instance.Allocate(target.transform, 100);

		player = GameObject.Find("player");
		
		// Dust emitters are children of this scene object, and each of them plays on landings.
		dustParentTransform = GameObject.Find("FrogMiniBossDust").GetComponent<Transform>();

		if (dustParentTransform) {
			jumpDusts = dustParentTransform.GetComponentsInChildren<ParticleSystem>();
	}

		pc 				= player.GetComponent<PlayerController>();
		camConBG 		= cameraBG.GetComponent<CameraController>();
		camConMain 		= cameraMain.GetComponent<CameraController>();
		landingPosition = jumpVector = transform.position;
		defaultRotation = transform.rotation;
		bending 		= new Vector3(0, 5, 0);
		
		currentColliderNumber = 0;
		// Hidden until CinematicFall finds the player within range.
		renderer.enabled = false;
		facingRight 	= false;
		readyToRoll 	= false;
		firstBounce 	= true;
		inWater 		= false;
		health 			= 3;
		
		StartCoroutine("CinematicFall");
	}

	/// <summary>
	/// Returns both cameras to the player with a 2 unit vertical offset, facing the player's way,
	/// and toggles the player's stop state a second time after the toggle in CinematicFall.
	/// </summary>
	void CancelCinematic() {
		pc.ToggleStop();
		camConMain.offsetY = 2f;
		camConMain.SetTarget(player.transform);
		camConMain.SetFacingRight(pc.PlayerIsFacingRight());
		camConBG.offsetY = 2;
		camConBG.SetTarget(player.transform);
		camConBG.SetFacingRight(pc.PlayerIsFacingRight());
	}

	IEnumerator CinematicFall() {
		anim.Play("FrogMiniBoss_Fall");
		// Waits frame by frame until the player is within 20 units, removing fireballs the whole
		// time.
		while (Vector2.Distance(transform.position, player.transform.position) > 20f) {
			if (pc.hasFireBalls) {
				pc.hasFireBalls = false;
			}
			yield return null;
		}

		pc.ToggleStop();
		renderer.enabled 			= true;
		camConMain.SetTarget(transform);
		camConMain.SetFacingRight(false);
		camConMain.offsetY 			= -3f;
		camConMain.offsetX 			= 0f;
		camConBG.SetTarget(transform);
		camConBG.SetFacingRight(false);
		camConBG.offsetY 			= -3f;
		camConBG.offsetX 			= 0f;
		rigidbody.gravityScale 		= 1;
		rigidbody.velocity 			= new Vector2(0, -1);

		// Falls under gravity; the loop ends once vertical velocity is no longer negative, which
		// happens on landing.
		while (rigidbody.velocity.y < 0) {
			yield return null;
		}

		anim.SetBool("Falling", false);
		audio.PlayOneShot(impactClip);
		camConMain.shakeMagnitude = 10f;
		camConMain.offsetY = 0;
		camConBG.offsetY = 0;

		if (dustParentTransform) {
			// Dust goes one unit below the boss, at z 1.
			dustParentTransform.position = new Vector3(transform.position.x, transform.position.y - 1f, 1f);
			foreach (ParticleSystem ps in jumpDusts) {
				ps.Play();
		}
		}

		yield return new WaitForSeconds(0.1f);
		camConMain.shakeMagnitude = 0;

		MusicController.instance.PlayBossMusic();

		// The long intro with the eye gleam plays only while the game manager flag is set, and it
		// clears the flag; later fights wait 1 s on idle instead.
		if (GameManager.Instance.PlayFrogIntro) {
			intro.SetActive(true);
			yield return new WaitForSeconds(3f);
			Destroy(intro);
			eyeShine.Play();
			audio.PlayOneShot(gleamClip);
			anim.Play("FrogMiniBoss_Idle_1");
			GameManager.Instance.PlayFrogIntro = false;
			yield return new WaitForSeconds(3f);
		} else {
			anim.Play("FrogMiniBoss_Idle_1");
			yield return new WaitForSeconds(1f);
		}

		bossHUD.SetActive(true);
		CancelCinematic();
	}

	IEnumerator CinematicSoulFloat() {
		// Replaces the prefab reference with the new instance, so the rest of the coroutine,
		// Destroy included, acts on the clone.
		frogSoul = (GameObject)Instantiate(frogSoul, new Vector3(transform.position.x, transform.position.y, 1), Quaternion.identity);

		ParticleSystem ps = frogSoul.transform.GetChild(0).GetComponent<ParticleSystem>();

		frogSoul.transform.localScale = new Vector3(0, 0, 1);
		AudioSource soulAudio = frogSoul.GetComponent<AudioSource>();
		soulAudio.volume = 1;
		soulAudio.Play();
		MusicController.instance.PlayAmbientChant();
		
		camConMain.SetTarget(frogSoul.transform);
		camConBG.SetTarget(frogSoul.transform);

		// Grows 0.01 per frame from 0 to 3, about 300 frames, so how long it takes depends on
		// frame rate.
		while (frogSoul.transform.localScale.x < 3) {
			frogSoul.transform.localScale += new Vector3(0.01f, 0.01f, 0);
			yield return null;
		}

		Vector3 startPosition = transform.position;
		// The target is captured once, so the soul flies to where the player stood at this moment.
		Vector3 endPosition = new Vector3(player.transform.position.x, player.transform.position.y, 1);
		float timeStamp = Time.time;
		// Travel time grows with distance: 20 units gives 3 + 20/5 = 7 seconds.
		float timeToTravel = 3 + Vector3.Distance(startPosition, endPosition) / 5f;

		// A wider, flatter arc than the hops: 5 units sideways and 3 up at mid-flight.
		bending.y = 3;
		bending.x = 5;

		while (Time.time < timeStamp + timeToTravel) {
			Vector3 currentPosition = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
			currentPosition.x += bending.x * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			currentPosition.y += bending.y * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			frogSoul.transform.position = currentPosition;
			yield return null;
		}

		yield return new WaitForSeconds(1f);

		pc.PlayAbsorbAudio();

		// Shrinks 0.01 per frame and fades the soul sound by 0.1 per frame; once the volume
		// reaches 0 or less, the sound is stopped.
		while (frogSoul.transform.localScale.x > 0) {
			frogSoul.transform.localScale -= new Vector3(0.01f, 0.01f, 0);

			if (soulAudio.volume > 0) {
				soulAudio.volume -= 0.1f;
			} else {
				soulAudio.Stop();
			}
			yield return null;
		}
		// Stops the child particle system from looping, so it ends after its current cycle.
		ps.loop = false;

		yield return new WaitForSeconds(0.5f);

		// Grants fireballs in the persistent game state and on the player, then frees the player
		// and returns the cameras.
		GameManager.Instance.PlayerHasFireBalls = true;
		Destroy(frogSoul);
		pc.ToggleStop();
		pc.hasFireBalls = true;
		pc.ShowTutorial(TutorialType.Attack);
		camConMain.SetTarget(player.transform);
		camConMain.SetFacingRight(pc.PlayerIsFacingRight());
		camConBG.SetTarget(player.transform);
		camConBG.SetFacingRight(pc.PlayerIsFacingRight());
	}

	IEnumerator JumpShake() {
		camConMain.shakeMagnitude = 5;
		yield return new WaitForSeconds(0.1f);
		camConMain.shakeMagnitude = 0;
	}

	/// <summary>
	/// Fires 50 pooled bullets half a second apart, about 25 seconds in all.
	/// </summary>
	IEnumerator Shoot() {
		float bulletX;
		if (facingRight) {
			bulletX = 5;
		} else {
			bulletX = -5;
		}

		// Casts left from the boss over ground and slippery layers; the hit point limits how far a
		// bullet's second hop can drift.
		RaycastHit2D rayHit = Physics2D.Raycast(transform.position, -Vector2.right, Mathf.Infinity, whatIsGround | whatIsSlippery);
		
		float shotsLeft = 50;
		while (shotsLeft > 0) {
			var newBullet 	 = ObjectPool<Transform>.instance.Get(bullet.transform).gameObject.GetComponent<FrogMiniBossBullet>();
			// Spawns just left of and below the boss; the first hop lands under a point 5 units to
			// the side the boss faces.
			newBullet.transform.position = new Vector3(transform.position.x - 0.75f, transform.position.y - 0.5f, 0);
			newBullet.GetGoing(new Vector3(transform.position.x + bulletX, transform.position.y, 0), rayHit.point);
			
			audio.PlayOneShot(shootClips[Random.Range(0, shootClips.Length)]);
			yield return new WaitForSeconds(0.5f);
			shotsLeft--;
		}
		rigidbody.gravityScale = 0;
		anim.SetBool("Attacking", false);

		// If there are any bullets remaining, wait for them all to disappear
		StartCoroutine("WaitForFireballs");
	}

	IEnumerator WaitForFireballs() {
		// Polls once a second until no active object tagged FrogBossBullet remains.
		while (GameObject.FindGameObjectsWithTag("FrogBossBullet").Length != 0) {
			yield return new WaitForSeconds(1);
		}
		// Only after the first volley do the cameras cut to the boss while the player dashes;
		// CancelCinematic returns control 2 s later.
		if (firstBounce) {
			pc.StartCinematicDash(false, 10f);
			firstBounce 				= false;
			camConMain.offsetY 			= 0f;
			camConMain.SetTarget(transform);
			camConMain.SetFacingRight(false);
			camConBG.offsetY 			= 0f;
			camConBG.SetTarget(transform);
			camConBG.SetFacingRight(false);

			Invoke("CancelCinematic", 2);
		}
		yield return new WaitForSeconds(1);
		// Only the jump animation plays here; the Bounce coroutine is started by StartBounceLoop
		// or by Bounce itself.
		anim.Play("FrogMiniBoss_JumpStart");
	}

	/// <summary>
	/// One hop along a sine-bent line to the ground below jumpVector, then a landing branch: death,
	/// a final damage hop, leaving the water, or another bounce.
	/// </summary>
	IEnumerator Bounce() {
		Vector2 rollDirection = Vector2.zero;
		RaycastHit2D rayHit;
		// Add an X value to the vector to go offscreen horizontally on first jump
		if (player.transform.position.x < transform.position.x) {
			// With int bounds, Random.Range returns 10 to 19, so each hop moves that far toward
			// the player's side.
			jumpVector.x -= Random.Range(10, 20);
			rollDirection = Vector2.right;

			// A wall to the left within the hop distance caps the apex half a unit right of the
			// wall.
			rayHit = Physics2D.Raycast(transform.position, -Vector2.right, Vector2.Distance(transform.position, jumpVector), whatIsGround);
			if (rayHit.collider != null) {
				jumpVector.x = rayHit.point.x + 0.5f;
			}

		} else {
			jumpVector.x += Random.Range(10, 20);
			rollDirection = -Vector2.right;
		}

		// At zero health or less the boss hops in place; in water it goes back to the x of its
		// first landing.
		if (health < 1) {
			jumpVector.x = transform.position.x;
		} else if (inWater) {
			jumpVector.x = landingPosition.x;
		}

		// Jump vector is how high above the ground the boss will jump, shooting a raycast down to see where he'll land
		rayHit = Physics2D.Raycast(jumpVector, -Vector3.up, Mathf.Infinity, whatIsGround);

		Vector3 startPosition 	= transform.position;
		Vector3 endPosition 	= rayHit.point;
		float timeStamp 		= Time.time;
		// Each hop takes 1.5 s, however long it is.
		float timeToTravel 		= 1.5f;

		while (Time.time < timeStamp + timeToTravel) {
			Vector3 currentPosition = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
			currentPosition.x += bending.x * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			currentPosition.y += bending.y * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			transform.position = currentPosition;
			if (readyToRoll) {	// Towards the end of the jump
				// After ReadyToRoll, spins at 800 degrees per second in the direction of
				// rollDirection.x.
				transform.Rotate(new Vector3(0, 0, 1), rollDirection.x * 800 * Time.deltaTime);
			}
			yield return null;
		}

		if (dustParentTransform) {
			dustParentTransform.position = transform.position;
			foreach (ParticleSystem ps in jumpDusts) {
				ps.Play();
			}
		}
		audio.PlayOneShot(impactClip);

		// Health 0 here follows the last Underspike hit: it drops to -1 and hops once more. The
		// landing after that, at -1, flips the boss, hides the HUD and starts the soul cinematic.
		if (health < 1) {
			if (health == -1) {
				transform.position = new Vector3(transform.position.x, transform.position.y + 0.5f, 1);
				transform.rotation = Quaternion.AngleAxis(180, Vector3.forward);
				rigidbody.gravityScale = 0;
				bossHUD.SetActive(false);
				audio.PlayOneShot(audio.clip);
				MusicController.instance.FadeMusic(3f);
				anim.SetBool("Falling", true);
				anim.Play("FrogMiniBoss_Fall");
				if (explosion.isPlaying) {
					explosion.Stop();
				}

				StartCoroutine("CinematicSoulFloat");
			} else {
				health--;
				audio.PlayOneShot(damageClips[Random.Range(0, damageClips.Length)]);
				StartCoroutine("Bounce");
			}

		} else if (inWater) {
			// Water exit: resets pose, gravity and flags, then idles, ending the bounce chain.
			transform.rotation 			= defaultRotation;
			anim.SetBool("Bouncing", false);
			rigidbody.gravityScale 		= 1;
			readyToRoll 				= false;
			inWater 					= false;
			StartCoroutine("JumpShake");
			
			if (explosion.isPlaying) {
				explosion.Stop();
			}

			yield return new WaitForSeconds(1);

			anim.Play("FrogMiniBoss_Idle_1");

		} else {
			// Underspike ground costs one health. On the last hit CancelCinematic is skipped, so
			// the cameras stay on the boss through the death hops.
			if (rayHit.collider.gameObject.tag == "Underspike") {
				health--;
				inWater 					= true;
				explosion.Play();
				firstBounce 				= false;
				camConMain.offsetY 			= 0f;
				camConMain.SetTarget(transform);
				camConMain.SetFacingRight(false);
				camConBG.offsetY 			= 0f;
				camConBG.SetTarget(transform);
				camConBG.SetFacingRight(false);
				pc.StartCinematicDash(false, 10f);

				if (health > 0) {
					Invoke("CancelCinematic", 2);
				}

				// Health 2 gives Round(0.667, 2) = 0.67 of the bar; health 0 empties it.
				healthBar.fillAmount = (float)System.Math.Round(health / 3f, 2);
				audio.PlayOneShot(damageClips[Random.Range(0, damageClips.Length)]);
			}
			StartCoroutine("JumpShake");
			StartCoroutine("Bounce");
		}
	}

	/// <summary>
	/// Starts the volley; Shoot clears the Attacking flag when it is done.
	/// </summary>
	public void StartAttackLoop() {
		anim.SetBool("Attacking", true);
		audio.PlayOneShot(attackClip);
		StartCoroutine("Shoot");
	}

	public void StartBounceLoop() {
		audio.PlayOneShot(audio.clip);
		anim.SetBool("Bouncing", true);
		StartCoroutine("Bounce");
	}

	/// <summary>
	/// Turns on the mid-air spin; only the water exit turns it off again.
	/// </summary>
	public void ReadyToRoll() {
		readyToRoll = true;
	}

	/// <summary>
	/// Switches which polygon collider is enabled; number must index the colliders array. At zero
	/// health or less it only disables the current one, and none of the set stays enabled.
	/// </summary>
	public void SelectCollider(int number) {
		if (health > 0) {
			colliders[currentColliderNumber].enabled = false;
			currentColliderNumber = number;
			colliders[number].enabled = true;
		} else {
			colliders[currentColliderNumber].enabled = false;
		}
	}

	void OnCollisionEnter2D(Collision2D obj) {
		// Once dead, the boss tints any object on the Spikes layer that it touches.
		if (health == -1 && LayerMask.LayerToName(obj.gameObject.layer) == "Spikes") {
			StartCoroutine("BloodySpikes", obj.gameObject);
		}
	}

	/// <summary>
	/// Lerps the spike material from its own color to red over 5 s.
	/// </summary>
	IEnumerator BloodySpikes(GameObject obj) {
		Renderer spikeRenderer = obj.GetComponent<Renderer>();
		Color defaultColor = spikeRenderer.material.color;

		float timeStamp = Time.time;
		float timeToLerp = 5f;
		while (Time.time < timeStamp + timeToLerp) {
			spikeRenderer.material.color = Color.Lerp(defaultColor, Color.red, (Time.time - timeStamp) / timeToLerp);
			yield return null;
		}
	}
}
