/*
 * Runs a boss skull through an intro cinematic, a series of timed swooping passes, and a death
 * cinematic that hands a new weapon to the player. Start launches CinematicAwaken, which waits for
 * the player to come close, opens the first door and starts MoveToPosition. MoveToPosition
 * restarts itself after every pass and plays the shoot animation, while OnTriggerEnter2D takes one
 * of three health points for each countered bullet. At zero health the skull flies to the downed
 * body: in stage 1 through FadeToBlack, in stage 2 straight to AttachToBody, and in stage 3 a hit
 * starts CinematicDeath and then CinematicSoulFloat instead. StartAttacking restores health and
 * resumes the passes. The shared fields health, stage, goingRight, goToDefault and shake decide
 * which branch each coroutine takes.
 */
using System;
using UnityEngine;
using System.Collections;
// Bolem Goss Skull behaviour
public class BolemGossSkull : MonoBehaviour
{
	// Boss's attributes, also its body
	public ParticleSystem twinkleRight,twinkleLeft,deathplosion,explosion,glow;
	public GameObject bossHUD, bullet,intro,soul,jaw;
	public AudioClip damageClip,growlClip,gleamClip,shootClip,burnClip;
	public LayerMask whatIsGround;
	public UnityEngine.UI.Image healthBar;
	public UnityEngine.UI.Image lockBar;
	/// <summary>
	/// Enabled only while the skull can be hit: switched on by the intro and StartAttacking, and
	/// off in AttachToBody.
	/// </summary>
	CircleCollider2D collider;
	Rigidbody2D rigidbody;
	AudioSource audio;
	Transform transform;
	Renderer renderer;
	CameraController camConMain,camConBG;
	PlayerController pc;
	GameObject jawInstance;
	GameObject IceDoor1, IceDoor2;
	GameObject player;
	BolemGoss bolemGoss;
	Transform playerTransform;
	Animator anim;
	/// <summary>
	/// Copied as world positions once in Awake, so later moves of the skull do not shift these
	/// targets.
	/// </summary>
	Vector3 bodyPositionUpright,bodyPositionDowned,defaultLocation;
	Color defaultColor;
	/// <summary>
	/// While shake is true, FixedUpdate jitters the skull and does not turn it toward the player.
	/// </summary>
	bool goToDefault, facingRight, goingRight,shake;
	/// <summary>
	/// Counts loop frames in MoveToPosition between plays of the shoot animation.
	/// </summary>
	int shotCooldown;
	/// <summary>
	/// health runs from 3 down to 0 within each stage, and stage runs from 1 to 3.
	/// </summary>
	int health, stage;
	// Sets all related objects of the boss
	void Awake()
	{
		anim = GetComponent<Animator>();
		audio = GetComponent<AudioSource>();
		transform = GetComponent<Transform>();
		rigidbody = GetComponent<Rigidbody2D>();
		renderer = GetComponent<SpriteRenderer>();
		collider = GetComponent<CircleCollider2D>();
		IceDoor1 = GameObject.Find ("Ice_Door_1");
		IceDoor2 = GameObject.Find ("Ice_Door_2");
		player = GameObject.Find ("player");
		pc = player.GetComponent<PlayerController> ();
		playerTransform = player.GetComponent<Transform>();
		bodyPositionUpright = transform.FindChild ("BodyPositionUpright").transform.position;
		bodyPositionDowned = transform.FindChild ("BodyPositionDowned").transform.position;
		bolemGoss = GameObject.Find ("BolemGoss").GetComponent<BolemGoss> ();
		camConMain = GameObject.Find ("MainCamera").GetComponent<CameraController>();
		camConBG = GameObject.Find ("BackgroundCamera").GetComponent<CameraController>();
	}
	// Initializes the values of attributes
	void Start ()
	{
		stage = 1;
		health = 3;
		shake = false;
		shotCooldown = 0;
		goingRight = true;
		facingRight = false;
		defaultColor = renderer.material.color;
		// Starts tilted 280 degrees about z; the full intro rotates it back to upright.
		transform.rotation = Quaternion.AngleAxis (280, Vector3.forward);
		StartCoroutine ("CinematicAwaken");
	}
	// Updates position and does flips related to the boss
	void FixedUpdate()
	{
		// Each axis moves by Random.value*0.02-0.01 per physics step, for example 0.75 gives
		// +0.005. The offsets are added to the current position, so they build on each other
		// rather than returning to a centre.
		float magnitude = 0.01f;
		if (shake) {
			Vector3 shaking = Vector3.zero;
			shaking.y = UnityEngine.Random.value * magnitude * 2 - magnitude;
			shaking.x = UnityEngine.Random.value * magnitude * 2 - magnitude;
			transform.position = transform.position + shaking;
		}
		else if (health > 0) {
			// Turns only when the player is on the side the skull is not facing; once health is 0
			// the facing stays fixed.
			if ((playerTransform.position.x < transform.position.x && facingRight)
				|| (playerTransform.position.x > transform.position.x && !facingRight)) {
				Flip ();
			}
		}
	}
	// Flips the boss
	void Flip()
	{
		facingRight = !facingRight;
		Vector3 flippedVector = transform.localScale;
		// Negating the x scale mirrors the sprite together with its children.
		flippedVector.x *= -1;
		transform.localScale = flippedVector;
	}
	// Check for countered bullets
	void OnTriggerEnter2D(Collider2D obj)
	{
		if (obj.gameObject.tag == "CounteredBullet" && health > 0) {
			health--;
			audio.PlayOneShot (damageClip);
			// Fill is health/3 rounded to two places: 2 gives 0.67, 1 gives 0.33 and 0 gives 0.
			healthBar.fillAmount = (float) Math.Round ((double) health/3,2);
			if (health <= 0) {
				if (stage == 1) {
					// Only in stage 1, a player left of defaultLocation is frozen in place, and
					// otherwise the player is sent into a cinematic dash.
					if (playerTransform.position.x < defaultLocation.x) {
						pc.ToggleStop ();
					} else {
						pc.StartCinematicDash (false, 100f);
					}
					SetCinematicCamera ();
				}
				// Stage 3 ends the fight. In other stages the running pass is stopped and
				// restarted, and because health is now 0 the new pass heads to the downed body.
				// Stopping first keeps two passes from moving the skull at once.
				if (stage == 3) {
					StartCoroutine ("CinematicDeath");
				} else {
					StopCoroutine ("MoveToPosition");
					StartCoroutine ("MoveToPosition");
				}
			}
		}
	}
	// Stops the intro cinematic
	void CancelCinematic()
	{
		// Undoes the ToggleStop made when a cinematic began and hands both cameras back to the
		// player with a 2-unit offset.
		pc.ToggleStop ();
		camConMain.SetTarget (playerTransform);
		camConMain.SetFacingRight (pc.PlayerIsFacingRight ());
		camConMain.offsetX = 2;
		camConBG.SetTarget (playerTransform);
		camConBG.SetFacingRight (pc.PlayerIsFacingRight ());
		camConBG.offsetX = 2;
	}
	// Starts the intro cinematic
	void SetCinematicCamera()
	{
		camConMain.SetTarget (transform);
		camConMain.SetFacingRight (false);
		camConMain.offsetX = 0;
		camConBG.SetTarget (transform);
		camConBG.SetFacingRight (false);
		camConBG.offsetX = 0;
	}
	// Starts the second round of boss battle
	public void StartAttacking(bool moveUp)
	{
		// With moveUp the hover height becomes y=10 and the stage advances; without it both stay
		// as they are.
		if (moveUp) {
			defaultLocation = new Vector3 (defaultLocation.x, 10f, defaultLocation.z);
			stage++;
		}
		explosion.transform.position = bodyPositionUpright;
		explosion.Play ();
		audio.Play ();
		glow.Play ();
		health = 3;
		// Makes the next pass a straight line with no bend.
		goToDefault = true;
		collider.enabled = true;
		renderer.enabled = true;
		// The lock bar is shown while the skull is attached to the body and hidden again here.
		lockBar.gameObject.SetActive(false);
		StartCoroutine ("MoveToPosition");
	}
	// Boss fires a shot
	// This method comes from Animation
	public void Shoot()
	{
		Vector3 vectorToTarget = playerTransform.position - transform.position;
		// The aim angle in degrees is computed with atan2, and 90 is added for the bullet's
		// rotation: a player straight above gives 90, so the rotation is 180.
		float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
		GameObject bulletInstance = (GameObject) Instantiate (bullet, transform.position, Quaternion.AngleAxis(angle + 90, Vector3.forward));
		BolemGossBullet bulletScript = bulletInstance.GetComponent<BolemGossBullet> ();
		bulletScript.destination = playerTransform.position;
		bulletScript.SetPlayer (playerTransform);
		audio.PlayOneShot (shootClip);
	}
	// Intro cinematic
	IEnumerator CinematicAwaken()
	{
		// The full intro plays only while the GameManager flag is set, and the flag is cleared at
		// its end. Later loads take the short branch, which skips the rotation and lifts the skull
		// 1.5 units at once.
		if (GameManager.Instance.PlayGolemIntro) {
			// Polls every frame until the player is within 5 units.
			while (Vector2.Distance (transform.position, playerTransform.position) > 5f) {
				yield return null;
			}
			StartCoroutine ("MoveDoor", IceDoor1);
			glow.Play ();
			audio.Play ();

			pc.ToggleStop ();
			SetCinematicCamera ();

			yield return new WaitForSeconds (3f);
			twinkleLeft.Play ();
			twinkleRight.Play ();
			audio.PlayOneShot (gleamClip);
			anim.Play ("BolemGossSkull_Idle");
			yield return new WaitForSeconds (1f);
			// RotateTowards takes the shorter way from 280 degrees, which is 80 degrees, at 0.5
			// degrees per frame. At timeScale 1 that is about 160 frames, while the skull rises
			// 0.5 units per second.
			while (transform.rotation != Quaternion.identity) {
				transform.rotation = Quaternion.RotateTowards (transform.rotation, Quaternion.identity, (0.5f) * Time.timeScale);
				transform.Translate (Vector2.up * 0.5f * Time.deltaTime, Space.World);
				yield return null;
			}
			transform.position = new Vector3 (transform.position.x, transform.position.y, 0);
			// Local simulation space makes the glow particles move with the skull from here on.
			glow.simulationSpace = ParticleSystemSimulationSpace.Local;
			// Becomes the centre that every later pass returns to.
			defaultLocation = transform.position;
			collider.enabled = true;
			intro.SetActive (true);
			MusicController.instance.SetVolume (0.5f);
			MusicController.instance.PlayLevelMusic ();
			GameManager.Instance.PlayGolemIntro = false;
			yield return new WaitForSeconds (5f);
			Destroy (intro);
		} else {
			glow.Play ();
			audio.Play ();
			glow.simulationSpace = ParticleSystemSimulationSpace.Local;
			transform.rotation = Quaternion.identity;
			transform.position = new Vector3 (transform.position.x, transform.position.y + 1.5f, 0);
			defaultLocation = transform.position;
			collider.enabled = true;
			while (Vector2.Distance (transform.position, playerTransform.position) > 5f) {
				yield return null;
			}
			StartCoroutine ("MoveDoor", IceDoor1);
			pc.ToggleStop ();
			SetCinematicCamera ();
			twinkleLeft.Play ();
			twinkleRight.Play ();
			audio.PlayOneShot (gleamClip);
			anim.Play ("BolemGossSkull_Idle");
			MusicController.instance.SetVolume (0.5f);
			MusicController.instance.PlayLevelMusic ();
			yield return new WaitForSeconds (1f);
		}
		// Both branches meet here to show the HUD, release the player and start the first pass.
		bossHUD.SetActive (true);
		CancelCinematic ();
		StartCoroutine ("MoveToPosition");
	}
	// Ending cinematic
	IEnumerator CinematicDeath()
	{
		// Ends the swooping so only the death sequence moves the skull.
		StopCoroutine ("MoveToPosition");
		MusicController.instance.PlayAmbientIcy ();
		anim.Play ("BolemGossSkull_Sleep");
		bossHUD.SetActive (false);
		bolemGoss.RemoveSpikes ();
		KillRemainingEnemies ();
		audio.clip = burnClip;
		SetCinematicCamera ();
		gameObject.layer = 0;
		deathplosion.Play ();
		pc.ToggleStop ();
		shake = true;
		audio.Play ();
		glow.Stop ();
		yield return new WaitForSeconds (3f);
		// The jaw appears after 3 seconds of shaking and is mirrored in x when the skull faces
		// left.
		jawInstance = (GameObject) Instantiate (jaw,transform.position,Quaternion.identity);
		anim.Play ("BolemGossSkull_Dead");
		if (!facingRight) {
			jawInstance.transform.localScale = new Vector3 (-jawInstance.transform.localScale.x, jawInstance.transform.localScale.y, jawInstance.transform.localScale.z);
		}
		yield return new WaitForSeconds (3f);
		deathplosion.Stop ();
		shake = false;
		StartCoroutine ("CinematicSoulFloat");
	}
	// Soul leaving the body and flying to the player animation
	IEnumerator CinematicSoulFloat()
	{
		// The spawned instance replaces the prefab in soul, and this instance is the one destroyed
		// at the end.
		soul = (GameObject) Instantiate (soul, new Vector3(transform.position.x, transform.position.y, 1), Quaternion.identity);
		ParticleSystem ps = soul.transform.GetChild(0).GetComponent<ParticleSystem> ();
		soul.transform.localScale = new Vector3 (0.0f, 0.0f, 1.0f);
		AudioSource soulAudio = soul.GetComponent<AudioSource> ();
		soulAudio.volume = 1;
		soulAudio.Play ();
		camConMain.SetTarget (soul.transform);
		camConBG.SetTarget (soul.transform);
		// The soul grows 0.01 per frame up to 2, which takes 200 frames. Meanwhile the skull's
		// audio drops 0.01 per frame, reaching 0 after about 100 frames.
		while (soul.transform.localScale.x < 2.0f) {
			soul.transform.localScale += new Vector3 (0.01f, 0.01f, 0.0f);
			if (audio.volume > 0) {
				audio.volume -= 0.01f;
			}
			yield return null;
		}
		Vector3 startPosition = transform.position;
		Vector3 endPosition = new Vector3 (playerTransform.position.x, playerTransform.position.y, 1 );
		float timeStamp = Time.time;
		// Travel time is 3 seconds plus 1 second per 5 units, so a distance of 10 gives 5 seconds.
		float timeToTravel = 3f + Vector3.Distance (startPosition, endPosition) / 5f;
		Vector2 bending;
		bending.y = 3;
		// The bulge goes sideways away from the player's side and upward. Since sin peaks halfway
		// through, at the midpoint the soul is 5 units to the side and 3 units up from the
		// straight line.
		if (startPosition.x < endPosition.x) {
			bending.x = -5;
		} else {
			bending.x = 5;
		}
		// A non-kinematic body with gravity 0.5 and free rotation lets the empty skull fall and
		// tumble while the soul flies.
		rigidbody.isKinematic = false;
		rigidbody.gravityScale = 0.5f;
		rigidbody.fixedAngle = false;
		rigidbody.angularDrag = 5;
		while (Time.time < timeStamp + timeToTravel) {
			Vector3 currentPosition = Vector3.Lerp (startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
			currentPosition.x += bending.x * Mathf.Sin (Mathf.Clamp01 ((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			currentPosition.y += bending.y * Mathf.Sin (Mathf.Clamp01 ((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			soul.transform.position = currentPosition;
			yield return null;
		}
		yield return new WaitForSeconds (1.0f);
		pc.PlayAbsorbAudio ();
		// The soul shrinks 0.01 per frame. Its audio loses 0.1 per frame, so the sound stops after
		// about 10 frames, long before the shrinking ends.
		while (soul.transform.localScale.x > 0.0f) {
			soul.transform.localScale -= new Vector3 (0.01f, 0.01f, 0.0f);
			if (soulAudio.volume > 0) {
				soulAudio.volume -= 0.1f;
			} else {
				soulAudio.Stop ();
			}
			yield return null;
		}
		// Turning off looping lets the current particles finish during the 0.5-second wait before
		// Destroy.
		ps.loop = false;
		yield return new WaitForSeconds (0.5f);
		Destroy (soul);
		camConMain.SetTarget (bolemGoss.transform);
		camConMain.SetFacingRight (true);
		camConBG.SetTarget (bolemGoss.transform);
		camConBG.SetFacingRight (true);
		StartCoroutine ("MoveDoor",IceDoor2);
		yield return new WaitForSeconds (3.0f);
		// Records the unlock both in GameManager and on the player controller.
		GameManager.Instance.PlayerHasFrostBalls = true;
		GameManager.Instance.SpecialWeaponUnlocked = true;
		pc.hasFrostBalls = true;
		jawInstance.gameObject.layer = LayerMask.NameToLayer ("Player");
		gameObject.layer = LayerMask.NameToLayer ("Player");
		CancelCinematic ();
	}
	// Removes all other enemies before ending cinematic
	void KillRemainingEnemies()
	{
		// Calls Die on every object tagged as a pole enemy.
		GameObject[] poleEnemies = GameObject.FindGameObjectsWithTag ("BolemGossPoleEnemy");
		foreach (GameObject poleEnemy in poleEnemies) {
			poleEnemy.GetComponent<PoleEnemy> ().Die ();
		}
	}
	// Boss is alive again behaviour
	void AttachToBody()
	{
		// Hides the skull and disables its collider. Stage 1 switches to boss music, and later
		// stages play the explosion at the downed body. The call to bolemGoss.Rise is the only
		// link to the next round.
		glow.Stop ();
		audio.Stop ();
		bolemGoss.Rise ();
		collider.enabled = false;
		renderer.enabled = false;
		healthBar.fillAmount = 1;
		audio.PlayOneShot (growlClip);
		lockBar.gameObject.SetActive(true);
		if (stage != 1) {
			explosion.transform.position = bodyPositionDowned;
			explosion.Play ();
		} else {
			MusicController.instance.PlayBossMusic ();
			MusicController.instance.SetVolume (1.0f);
		}

	}
	// The movement of the boss during the battle
	IEnumerator MoveToPosition()
	{
		Vector2 direction;
		// The direction alternates on each pass because goingRight is toggled before the loop.
		if (goingRight) {
			direction = Vector2.right;
		} else {
			direction = -Vector2.right;
		}
		Vector3 startPosition = transform.position;
		float timeStamp = Time.time;
		// The ray looks for ground in the travel direction, and its hit point sets the sideways
		// bend.
		RaycastHit2D rayHit = Physics2D.Raycast (transform.position, direction, Mathf.Infinity, whatIsGround);

		float timeToTravel;
		Vector3 bending;
		Vector3 endPosition;
		// While alive, a pass lasts 10 seconds. The int Range(0,3) lifts the end point by 0, 1 or
		// 2. bending.x is the hit x minus the radius on the travel side: a hit at x=12 with radius
		// 1 going right gives 11, added in full at mid-pass.
		if (health > 0) {
			timeToTravel = 10;
			bending = new Vector2 (rayHit.point.x - collider.radius * direction.x, 0);
			endPosition = new Vector3 (defaultLocation.x,defaultLocation.y+UnityEngine.Random.Range(0,3));
		} else {
			endPosition = bodyPositionDowned;
			bending = new Vector2 (0, 3);
			timeToTravel = 3f + Vector3.Distance (startPosition, endPosition) / 5f;
			if (stage == 1) {
				MusicController.instance.FadeMusic (3.0f);
			}
		}
		// goToDefault overrides either bend for one pass only.
		if (goToDefault) {
			bending = Vector2.zero;
			goToDefault = false;
		}
		goingRight = !goingRight;
		while (Time.time < timeStamp + timeToTravel) {
			Vector3 currentPos = Vector3.Lerp (startPosition, endPosition, ((Time.time - timeStamp) / timeToTravel));
			currentPos.x += bending.x * Mathf.Sin (Mathf.Clamp01 ((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			currentPos.y += bending.y * Mathf.Sin (Mathf.Clamp01 ((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			transform.position = currentPos;
			// The shoot animation plays after a random 10 to 49 frames of this loop, and the
			// counter only runs while health is above 0.
			if (shotCooldown <= 0 && health > 0) {
				shotCooldown = UnityEngine.Random.Range (10, 50);
				anim.Play ("BolemGossSkull_Shoot");
			} else {
				shotCooldown--;
			}
			yield return null;
		}
		// A living skull starts another pass. A dead skull in stage 1 fades out first, and in
		// later stages attaches at once.
		if (health > 0) {
			StartCoroutine ("MoveToPosition");
		} else {
			if (stage == 1) {
				StartCoroutine ("FadeToBlack");
			} else {
				AttachToBody ();
			}
		}
	}
	// Fade animation at the end of first body round
	IEnumerator FadeToBlack()
	{
		// Fades to black over 1 second, twinkles, restores the colour after 1 second and attaches.
		// stage is raised after AttachToBody, so that call still sees stage 1 and starts the boss
		// music.
		float timeStamp = Time.time;
		float timeToLerp = 1;
		audio.Stop ();
		glow.Stop ();
		while (Time.time < timeStamp + timeToLerp) {
			renderer.material.color = Color.Lerp (defaultColor, Color.black, (Time.time - timeStamp) / timeToLerp);
			yield return null;
		}
		twinkleLeft.Play ();
		twinkleRight.Play ();
		audio.PlayOneShot (gleamClip);
		yield return new WaitForSeconds (1f);
		renderer.material.color = defaultColor;
		AttachToBody ();
		stage++;
	}
	/// <summary>
	/// A name containing "1" moves the door 3 down at 1 unit per frame, and one containing "2"
	/// moves it 3 up at 0.01. Any other name leaves speed at 0 and the distance at 0, so the loop
	/// is skipped. The door snaps to the end point, then its audio fades 0.01 per frame, about 100
	/// frames.
	/// </summary>
	IEnumerator MoveDoor(GameObject door)
	{
		Vector3 endPosition = door.transform.position;
		AudioSource doorAudio = door.GetComponent<AudioSource>();
		doorAudio.volume = 1;
		float speed = 0;
		if (door.gameObject.name.Contains ("1")) {
			endPosition.y -= 3;
			speed = 1.0f;
		} else if (door.gameObject.name.Contains ("2")) {
			endPosition.y += 3;
			speed = 0.01f;
		}
		doorAudio.Play ();
		while (Vector2.Distance (door.transform.position, endPosition) > speed) {
			door.transform.position = Vector3.MoveTowards(door.transform.position, endPosition, speed * Time.timeScale);
			yield return null;
		}
		door.transform.position = endPosition;
		while (doorAudio.volume > 0) {
			doorAudio.volume -= 0.01f;
			yield return null;
		}
		doorAudio.Stop ();
	}
}
