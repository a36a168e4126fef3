/*
 * Drives a 2D auto-running player character: it keeps running in the sign of `move`, turns at
 * walls, and reacts to swipes, mouse clicks and keys by jumping, wall-jumping, gliding, dashing,
 * pulling itself to poles or entering slow-motion aiming. FixedUpdate owns the physics side:
 * ground and wall detection, run speed, glide drag, velocity clamps and the camera-bound cinematic
 * dash. Update only turns input into actions. Dash, StartPull and CinematicDash all write
 * `aimPoint` and `firePosition` before starting the WhipPull coroutine, which reads them once.
 * Slow motion (PlayerShooting) queues a dash or pole pull and marked targets, then fires them when
 * time returns to normal. Collisions go through PushBack for damage, and triggers count souls or
 * finish the level, reporting results to GameManager and GameUIController.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;

public class PlayerController : MonoBehaviour {

	/// <summary>
	/// Static handle to the player, set in Awake; if several instances exist, the last one to wake
	/// wins.
	/// </summary>
	public static PlayerController instance;

	public ParticleSystem glideParticles;
	public ParticleSystem jumpDustRight;
	public ParticleSystem jumpDustLeft;
	public ParticleSystem runDust;

	public AudioSource mainAudio;
	public AudioSource glideAudio;
	public AudioSource chainAudio;
	public AudioSource runAudio;
	public AudioMixer audioMixer;

	public LayerMask whatIsSlippery;
	public LayerMask whatIsGround;
	public LayerMask whatIsSpike;
	public LayerMask whatIsPole;

	public Transform rightWallCheck;
	public Transform leftWallCheck;
	public Transform groundCheck;
	public Transform afterImage;

	public GameObject chainEffect;
	public GameObject bullet;
	public GameObject target;
	public GameObject blueTarget;
	public GameObject poleTarget;

	public AudioClip[] fireBallThrowClips;
	public AudioClip[] chainClips;
	public AudioClip slowMotionStartClip;
	public AudioClip bossAbsorbClip;
	public AudioClip damageClip;
	public AudioClip deathClip;
	public AudioClip spawnClip;
	public AudioClip dashClip;
	public AudioClip jumpClip;

	public GameObject tutorialUI;

	/// <summary>
	/// Each PushBack costs one point, and the shield branch in FixedUpdate refills it to 6.
	/// </summary>
	public int health = 6;
	/// <summary>
	/// How many fire targets MarkTarget may still place; Shoot resets it to 3.
	/// </summary>
	public int shots = 3;

	public float slowMotionDuration;
	public float maxHorizontalSpeed;
	public float maxFallSpeed;
	public float dashDistance;
	public float glideSpeed;
	public float jumpForce;
	public float whipReach;
	public float maxSpeed;

	/// <summary>
	/// True only while PlayerShooting runs; in that window a dash is queued rather than done, and
	/// clicks mark targets or a pole instead of jumping.
	/// </summary>
	public bool slowMotionOn;
	/// <summary>
	/// Set during dashes and pulls, while stopped through ToggleStop, and for 0.3 s after a hit; it
	/// blocks damage, gates input in Update, and freezes the ground check in FixedUpdate unless
	/// stopped.
	/// </summary>
	public bool invincible;
	public bool grounded;
	public bool pulling;
	public bool hasFrostBalls;
	public bool hasFireBalls;
	public bool readyToGo;

	public Image[] haloImg;
	public GameObject haloCanvas;

	/// <summary>
	/// Chain links placed by DrawLineGraphic; StopPull drops the ones still kinematic and empties
	/// the list.
	/// </summary>
	List<Transform> activeChainList = new List<Transform>();
	/// <summary>
	/// Target markers placed during slow motion; Shoot fires at each entry, destroys it and clears
	/// the list.
	/// </summary>
	List<GameObject> targetList = new List<GameObject>();

	private SpriteRenderer renderer;
	private Rigidbody2D rigidbody;
	/// <summary>
	/// Declaring a field named transform hides the inherited Component.transform; Awake fills it
	/// with this object's own Transform.
	/// </summary>
	private Transform transform;
	private CircleCollider2D circleCollider;
	private BoxCollider2D boxCollider;

	private CameraController camConMain;
	private CameraController camConBG;


	/// <summary>
	/// Pole picked during slow motion; PlayerShooting pulls to it once slow motion ends, in
	/// preference to a queued dash.
	/// </summary>
	private Collider2D delayedChainTarget;
	/// <summary>
	/// One marker instance created in Start and moved to whichever pole is chosen, instead of
	/// creating a new one per pull.
	/// </summary>
	private GameObject newPoleTarget;

	private Animator anim;

	private float groundRadius = 0.1f;
	/// <summary>
	/// Only its sign is used, as the running direction: FixedUpdate sets grounded horizontal speed
	/// to move × maxSpeed, and walls, swipes and keys negate it.
	/// </summary>
	private float move = 1f;
	private float defaultGravity;
	private float colliderRadius;
	private float swipeStartTime;
	private float defaultSpeed;

	private Vector2 swipeStartPosition;
	/// <summary>
	/// Shared hand-off to WhipPull and DrawLineGraphic: aimPoint is the destination and
	/// firePosition the start, both written by the caller right before the coroutine starts.
	/// </summary>
	private Vector3 aimPoint;
	private Vector3 firePosition;

	private LevelEnd levelEndScript;
	private Image targetHalo;

	private string killerName = string.Empty;

	/// <summary>
	/// Once a wall contact is handled, this blocks hittingWall from being set again and the turn
	/// from repeating until both wall checks come back clear.
	/// </summary>
	private bool wallCheckOnCooldown;
	private bool doubleJumpUsed;
	private bool dashOnCooldown;
	private bool wallJumpUsed;
	private bool facingRight;
	private bool hittingWall;
	/// <summary>
	/// SlowMoPitchControl flips this on each call and ramps the pitch down or up to match.
	/// </summary>
	private bool pitchIsLow;
	private bool dashInQue;
	private bool gliding;
	/// <summary>
	/// Set by the S key or ToggleStop. When the S key sets it, FixedUpdate lowers maxSpeed
	/// gradually; ToggleStop zeroes maxSpeed at once.
	/// </summary>
	private bool stop;
	private bool createAfterImages;
	private bool gameUIActive;
	private bool paused;
	/// <summary>
	/// Marks that the current touch has already produced a swipe action; cleared when no touch is
	/// down or a new touch begins.
	/// </summary>
	private bool endPositionIsTarget;

	private int souls;
	/// <summary>
	/// Count of objects tagged Soul at Start, compared with souls at the end checkpoint to report
	/// whether all were collected.
	/// </summary>
	private int maxSouls;
	private float startTime;

	/// <summary>
	/// Set the first time FixedUpdate sees GameManager.ShieldOn; that flag is then cleared, so the
	/// refill happens once per flag set.
	/// </summary>
	private bool shieldActive;

	/// <summary>
	/// Caches components and records the starting gravity scale and maxSpeed, which slow motion,
	/// pulls and stop restore later.
	/// </summary>
	void Awake(){
		instance = this;
		circleCollider = GetComponent<CircleCollider2D> ();
		boxCollider = GetComponent<BoxCollider2D> ();
		renderer = GetComponent<SpriteRenderer> ();
		rigidbody = GetComponent<Rigidbody2D>();
		transform = GetComponent<Transform>();
		// Replaces any inspector value with the first AudioSource found on this object.
		mainAudio = GetComponent<AudioSource> ();
		anim = GetComponent<Animator>();
		defaultGravity = rigidbody.gravityScale;
		defaultSpeed = maxSpeed;
	}

	void Start () {
		// Pre-fills the shared pool: 500 chain links for DrawLineGraphic and 25 after-images for
		// dashes.
		ObjectPool<Transform>.instance.Allocate (chainEffect.transform, 500);
		ObjectPool<Transform>.instance.Allocate (afterImage, 25);

		hasFrostBalls = GameManager.Instance.PlayerHasFrostBalls;

		// GameObject.Find returns null when nothing has that name, so both cameras must exist
		// under exactly these names or GetComponent throws.
		camConMain = GameObject.Find ("MainCamera").GetComponent<CameraController> ();
		camConBG = GameObject.Find ("BackgroundCamera").GetComponent<CameraController> ();
		maxSouls = GameObject.FindGameObjectsWithTag ("Soul").Length;
		hasFireBalls = GameManager.Instance.PlayerHasFireBalls;
		colliderRadius = circleCollider.radius;
		// The sprite stays hidden until Spawn enables it.
		renderer.enabled = false;

		startTime = Time.time;

		// The pole marker is created once here and kept hidden until a pole is chosen.
		newPoleTarget = (GameObject)Instantiate(poleTarget, Vector3.zero, Quaternion.identity);
		newPoleTarget.SetActive(false);

		// UI updates elsewhere are made only when gameUIActive is set, which depends on a GameUI
		// object being present at Start.
		if (GameObject.Find ("GameUI")) {
			GameUIController.instance.SetHP (health);
			GameUIController.instance.SetMaxSouls (maxSouls);
			GameUIController.instance.SetSouls (souls);
			gameUIActive = true;
		}
	}

	void FixedUpdate(){
		// Consumes the GameManager shield flag: health returns to 6 once, and shieldActive is
		// later reported on victory and death.
		if (GameManager.Instance.ShieldOn && !shieldActive) {
			shieldActive = true;
			health = 6;
			GameUIController.instance.SetHP (health);
			GameManager.Instance.ShieldOn = false;
		}

		// targetHalo selects which halo image HaloEffect will show: 0 in the air or on the ground,
		// 1 when falling faster than 3 or gliding, 2 on a wall. Later assignments in the same step
		// override earlier ones.
		if (!grounded && !hittingWall) {
			targetHalo = haloImg [0];
		}

		if (rigidbody.velocity.y < -3f) {
			targetHalo = haloImg [1];
		}

		// While invincible (dash, pull or hit), grounded keeps its last value rather than being
		// re-measured; being stopped overrides this.
		if (!invincible || stop) {
			grounded = Physics2D.OverlapCircle (groundCheck.position, groundRadius, whatIsGround);
		}

		// Walls are detected with the ground layer at either side check point.
		if (Physics2D.OverlapCircle (leftWallCheck.position, groundRadius, whatIsGround) || Physics2D.OverlapCircle (rightWallCheck.position, groundRadius, whatIsGround)) {
			// Touching a wall while gliding ends the glide on the first contact frame.
			if (!hittingWall && gliding) {
				gliding = false;
				glideAudio.Stop ();
				glideParticles.Stop ();
				targetHalo = haloImg [1];
				anim.SetBool ("Glide", gliding);
			}
			// hittingWall can only become true when the cooldown is clear, and the else branch
			// clears the cooldown only once both checks find nothing.
			if (!wallCheckOnCooldown) {
				hittingWall = true;
				anim.SetBool ("Wall", true);
			}
		} else {
			hittingWall = false;
			wallCheckOnCooldown = false;
			anim.SetBool ("Wall", false);
		}

		// Run dust and sound play only on the ground at full default speed, so they stop while
		// stop is lowering maxSpeed.
		if (grounded && !runDust.isPlaying && maxSpeed == defaultSpeed) {
			runDust.Play ();
			runAudio.Play ();
		} else if (!grounded && runDust.isPlaying || maxSpeed < defaultSpeed || stop) {
			runDust.Stop ();
			runAudio.Stop ();
		}


		anim.SetBool ("Ground", grounded);
		anim.SetFloat ("Speed", Mathf.Abs (rigidbody.velocity.x));
		anim.SetFloat ("VSpeed", rigidbody.velocity.y);

		// On the ground, horizontal velocity is forced to move × maxSpeed each step while the
		// vertical part is kept; for example maxSpeed 5 with move −1 gives vx −5.
		if (grounded){
			targetHalo = haloImg [0];

			// S-key stop ramp: 0.1 per fixed step, so a maxSpeed of 5 reaches 0 after 50 steps.
			if (stop && maxSpeed > 0f) {
				maxSpeed = Mathf.Max (0f, maxSpeed - 0.1f);
			}

			doubleJumpUsed = false;

			rigidbody.velocity = new Vector2 (move * maxSpeed, rigidbody.velocity.y);

			// Running into a wall on the ground reverses direction once; the cooldown blocks a
			// second reversal until the player leaves the wall.
			if (hittingWall && !wallCheckOnCooldown) {
				move = -move;
				wallCheckOnCooldown = true;
			}
		} else if (hittingWall) {
			doubleJumpUsed = false;
			targetHalo = haloImg [2];

			if (!wallJumpUsed) {
				rigidbody.velocity = Vector2.zero;
			}

			// On first contact, direction is reversed only when the right check is clear, meaning
			// the contact came from the left check. wallJumpUsed is reset so the player sticks
			// until the next jump.
			if (!wallCheckOnCooldown) {
				if (!Physics2D.OverlapCircle (rightWallCheck.position, groundRadius, whatIsGround)) {
					move = -move;
				}
				wallJumpUsed = false;
				wallCheckOnCooldown = true;
			}
		} 

		// Facing always follows the sign of move; Flip mirrors the sprite and informs the cameras.
		if (move > 0 && !facingRight) {		
			Flip ();
		}else if (move < 0 && facingRight) {	
			Flip ();
		}

		// Landing or starting a pull ends any glide.
		if (grounded || pulling) {
			gliding = false;
			glideAudio.Stop ();
			glideParticles.Stop ();
			anim.SetBool ("Glide", gliding);
		}

		// Gliding floors vertical speed at glideSpeed and bleeds off horizontal speed, 0.2 per
		// step to the right and 0.1 to the left. Against a wall the player slides down at a fixed
		// −3.
		if (gliding) {
			if (!hittingWall) {
				targetHalo = haloImg [1];
				Vector2 velocity = rigidbody.velocity;

				// For example, with glideSpeed −2 a vertical speed of −8 becomes −2.
				if (velocity.y < glideSpeed) {	
					velocity.y = glideSpeed;
				}

				if (velocity.x > 0f) {
					velocity.x -= 0.2f;
				} else if (velocity.x < 0f) {
					velocity.x += 0.1f;
				}

				rigidbody.velocity = velocity;

			} else {
				rigidbody.velocity = new Vector2 (0f, -3f);
			}
		}

		// A downward speed larger in size than maxFallSpeed is replaced by maxFallSpeed itself.
		Vector2 v = rigidbody.velocity;

		if (Mathf.Abs (v.y) > Mathf.Abs (maxFallSpeed)) {	
			if (v.y > 0 && Mathf.Abs (v.y) > Mathf.Abs (maxFallSpeed) * 2f) {
				v.y = maxHorizontalSpeed;
			} else if (v.y < 0) {	
				v.y = maxFallSpeed;
			}
		}

		// Horizontal speed is capped to ±maxHorizontalSpeed; with a cap of 10, a speed of −12
		// becomes −10.
		if (Mathf.Abs (v.x) > maxHorizontalSpeed) {	
			if (v.x > 0) {
				v.x = maxHorizontalSpeed;
			} else if (v.x < 0) {	
				v.x = -maxHorizontalSpeed;
			}
		}

		rigidbody.velocity = v;

		// GetBounds index 0 is compared as the left limit and index 2 as the right. Passing either
		// one starts a 10-unit cinematic dash back inside, once: not again while its stop is pending.
		if (camConBG.limitCamera && !IsInvoking ("ToggleStop")) {

			if (transform.position.x <= camConBG.GetBounds () [0]) {
				StartCinematicDash (true, 10f);
				Invoke ("ToggleStop", 1f);
			} else if (transform.position.x >= camConBG.GetBounds () [2]) {
				StartCinematicDash (false, 10f);
				Invoke ("ToggleStop", 1f);
			}
		}
	}

	void Update () {
		Collider2D objectInWhipRange;

		if (paused) {
			runDust.Stop ();
			runAudio.Stop ();
		}

		// The swipe mark lasts as long as its touch, even while stopped or dashing.
		if (Input.touchCount == 0 || Input.GetTouch (0).phase == TouchPhase.Began) {
			endPositionIsTarget = false;
		}

		// Gameplay input is read only when not stopped, not invincible and not paused, so it is
		// ignored during dashes, pulls, hit recovery and cinematics.
		if (!stop && !invincible && !paused) {
			//for devices
			if (Input.touchCount > 0) {
				if (Input.GetTouch (0).phase == TouchPhase.Moved) {
					Vector2 swipeEndPosition = Input.GetTouch (0).position;
					Vector2 swipeDistance = swipeEndPosition - swipeStartPosition;

					// Swipe length in screen pixels. It must exceed 50: a swipe of (30, 40)
					// measures exactly 50 and is ignored.
					float distance = Mathf.Sqrt (Mathf.Pow (swipeDistance.x, 2f) + Mathf.Pow (swipeDistance.y, 2f));

					if (distance > 50f && !endPositionIsTarget) {
						// Kept while the touch lasts, so the swipe acts once and the Fire1 handling
						// below skips the rest of the touch. Otherwise the same touch could also act
						// as a mouse release when the finger lifts.
						endPositionIsTarget = true;

						// A mostly vertical swipe starts slow-motion shooting when upward and
						// toggles gliding when downward.
						if (Mathf.Abs (swipeStartPosition.y - swipeEndPosition.y) > Mathf.Abs (swipeStartPosition.x - swipeEndPosition.x)) {
							if (swipeStartPosition.y < swipeEndPosition.y) {
								StartPlayerShooting ();
							} else {
								gliding = !gliding;
								if (gliding) {
									glideAudio.Play ();
									glideParticles.Play ();
								} else {
									glideAudio.Stop ();
									glideParticles.Stop ();
								}
								anim.SetBool ("Glide", gliding);
							}					
						} else {
							// A horizontal swipe toward the facing side dashes. A swipe away from
							// it first turns around, unless on a wall, and then dashes because
							// facing now matches. On a wall facing left, a right swipe does
							// neither.
							if (swipeStartPosition.x < swipeEndPosition.x) {		
								if (!facingRight && !hittingWall) {
									move = -move;
									Flip ();
								}
						

								if (facingRight) {
									Dash ();
								}
							} else if (swipeStartPosition.x > swipeEndPosition.x) {
								if (facingRight && !hittingWall) {
									move = -move;
									Flip ();
								}


								if (!facingRight) {
									Dash ();
								}
							}
						}
					}

				}
			}

			if (Input.touchCount > 0) {
				// The start point is stored on Began and read on later Moved frames of the same
				// touch.
				if (Input.GetTouch (0).phase == TouchPhase.Began) {
					swipeStartPosition = Input.GetTouch (0).position;
					swipeStartTime = Time.time;
				}
			}




			//for computers
			if (!endPositionIsTarget) {
				if (Input.GetButtonUp ("Fire1")) {

					aimPoint = Camera.main.ScreenToWorldPoint (Input.mousePosition);
					aimPoint.z = 0;
					// In slow motion a tight 0.5 radius around the click picks a pole within
					// whipReach; otherwise the click marks a fire target if fireballs are owned.
					objectInWhipRange = Physics2D.OverlapCircle (aimPoint, 0.5f, whatIsPole);

					if (slowMotionOn) {

						if (objectInWhipRange != null && LayerMask.LayerToName(objectInWhipRange.gameObject.layer) == "Poles" && Vector2.Distance (transform.position, objectInWhipRange.transform.position) < whipReach) {
							newPoleTarget.SetActive(false);
							newPoleTarget.transform.position = objectInWhipRange.gameObject.transform.position;
							newPoleTarget.SetActive(true);
							delayedChainTarget = objectInWhipRange;
						} else if (hasFireBalls) {
							MarkTarget (aimPoint);
						}
					} else {
						// Outside slow motion a wider 1.5 radius is used. The first matching
						// action is taken: pull to a pole, then wall jump, then ground or double
						// jump.
						objectInWhipRange = Physics2D.OverlapCircle (aimPoint, 1.5f, whatIsPole);
						if (objectInWhipRange != null && LayerMask.LayerToName (objectInWhipRange.gameObject.layer) == "Poles" && !pulling && !slowMotionOn && Vector2.Distance (transform.position, objectInWhipRange.transform.position) < whipReach) {
							newPoleTarget.SetActive(false);
							newPoleTarget.transform.position = objectInWhipRange.gameObject.transform.position;
							newPoleTarget.SetActive(true);
							StartPull (objectInWhipRange);
						} else if (!grounded && hittingWall && !slowMotionOn && !pulling) {

							// wallJumpUsed stops FixedUpdate from zeroing velocity on the wall, so
							// this push away at move × maxSpeed plus the upward force survives.
							wallJumpUsed = true;
							targetHalo = haloImg [2];

							anim.Play ("JumpAndFall");
							anim.SetBool ("Wall", false);

							runAudio.PlayOneShot (jumpClip);

							rigidbody.velocity = new Vector2 (move * maxSpeed, 0f);
							rigidbody.AddForce (new Vector2 (0f, jumpForce));
							gliding = false;
							glideAudio.Stop ();
							glideParticles.Stop ();
							anim.SetBool ("Glide", gliding);

						} else if (grounded || !doubleJumpUsed) {

							if (!slowMotionOn && !pulling) {
								anim.SetBool ("Ground", false);
								anim.SetBool ("Wall", false);

								targetHalo = haloImg [0];

								if (facingRight) {
									jumpDustRight.Play ();
								} else {
									jumpDustLeft.Play ();
								}

								// Vertical speed is zeroed first so the jump height does not
								// depend on current fall speed.
								rigidbody.velocity = new Vector2 (rigidbody.velocity.x, 0f);
								rigidbody.AddForce (new Vector2 (0f, jumpForce));
								gliding = false;
								glideAudio.Stop ();
								glideParticles.Stop ();
								anim.SetBool ("Glide", gliding);

								runAudio.PlayOneShot (jumpClip);

								if (!grounded) {
									doubleJumpUsed = true;
								}

							}
						}
					}
				}
			}

			// Keyboard equivalents: Space shoots, D and A act like right and left swipes, and F
			// toggles gliding only in the air.
			if (Input.GetKeyDown (KeyCode.Space)) {
				StartPlayerShooting ();
			}

			if (Input.GetKeyDown (KeyCode.D)) {
				if (!facingRight && !hittingWall) {
					move = -move;
					Flip ();
				}
				if (facingRight) {
					Dash ();
				}
			}

			if (Input.GetKeyDown (KeyCode.A)) {
				if (facingRight && !hittingWall) {
					move = -move;
					Flip ();
				}
					
				if (!facingRight) {
					Dash ();
				}
			}

			if (Input.GetKeyDown (KeyCode.F)) {
				if (!grounded) {
					gliding = !gliding;
					if (gliding) {
						glideAudio.Play ();
						glideParticles.Play ();
					} else {
						glideAudio.Stop ();
						glideParticles.Stop ();
					}
					anim.SetBool ("Glide", gliding);
				}
			}
		}

		// T and Y work even while stopped or paused: T toggles a 0.1 time scale and Y toggles 5,
		// each returning to 1 from any other scale.
		if (Input.GetKeyDown (KeyCode.T)) {
			if (Time.timeScale < 1f) {	
				Time.timeScale = 1f;
			} else {
				Time.timeScale = 0.1f;
			}
		}

		if (Input.GetKeyDown (KeyCode.Y)) {
			if (Time.timeScale != 1f) {
				Time.timeScale = 1f;
			} else {
				Time.timeScale = 5f;
			}
		}


		// Stopping here only sets the flag and FixedUpdate ramps speed down, without making the
		// player invincible as ToggleStop does. Unstopping restores full speed at once.
		if (Input.GetKeyDown (KeyCode.S)) {
			if (!stop) {
				stop = true;
			} else {
				stop = false;
				maxSpeed = defaultSpeed;
			}

			anim.SetBool ("Stop", stop);
		}

		if (Input.GetKeyDown (KeyCode.I)) {

		}
	}

	void LateUpdate(){
		// The pause state is copied after Update, so input reads it on the following frame.
		paused = GameUIController.instance.paused;
	}

	/// <summary>
	/// In slow motion a dash is only queued for PlayerShooting. Off cooldown it dashes dashDistance
	/// ahead. On cooldown against a wall it pushes sideways instead.
	/// </summary>
	void Dash(){
		if (slowMotionOn) {
			dashInQue = true;
		} else if (!dashOnCooldown) {
			if (pulling) {
				StopPull ();
			}

			RaycastHit2D rayHit;
			Vector3 dashVector = transform.position;

			if (facingRight) {
				dashVector.x += dashDistance;
			} else {
				dashVector.x -= dashDistance;
			}

			aimPoint = dashVector;

			Vector2 direction = (dashVector - transform.position).normalized;

			firePosition = transform.position;
			invincible = true;

			// The dash stops short of ground, slippery or spike colliders in its path.
			rayHit = Physics2D.Raycast (transform.position, direction, Vector2.Distance (transform.position, dashVector), whatIsGround | whatIsSlippery | whatIsSpike);

			// Airborne with a clear path, a second ray from the bottom of the collider, using
			// ground only, checks for ledges at foot height.
			if (!grounded && rayHit.collider == null) {
				rayHit = Physics2D.Raycast (new Vector2 (transform.position.x, transform.position.y - colliderRadius), (new Vector2 (dashVector.x, dashVector.y - colliderRadius) - new Vector2 (transform.position.x, transform.position.y - colliderRadius)).normalized, Vector2.Distance (new Vector2 (transform.position.x, transform.position.y - colliderRadius), new Vector2 (dashVector.x, dashVector.y - colliderRadius)), whatIsGround);
			}

			// The end is moved back by colliderRadius from the hit. For example, at x 0 facing
			// right with dashDistance 6 and a hit at x 4, aimPoint.x becomes 4 − radius, and y
			// takes the hit point's y.
			if (rayHit.collider != null) {
				if (rayHit.point.x < dashVector.x) {
					aimPoint = new Vector3 (rayHit.point.x - colliderRadius, rayHit.point.y, 0f);
				} else {
					aimPoint = new Vector3 (rayHit.point.x + colliderRadius, rayHit.point.y, 0f);
				}			
			}

			if ((facingRight && dashVector.x < transform.position.x) || (!facingRight && dashVector.x > transform.position.x)) {
				move = -move;
			}

			anim.SetBool ("Attacking", false);
			anim.SetBool ("Dash", true);

			mainAudio.PlayOneShot (dashClip);

			createAfterImages = true;

			// WhipPull performs the move using aimPoint and firePosition set above, while
			// CountDashCooldown starts the cooldown and the gauge refill.
			StartCoroutine ("WhipPull", direction);
			StartCoroutine ("CountDashCooldown");

		} else if (hittingWall) {

			Vector2 slideDirection;

			if (!facingRight) {
				slideDirection = -Vector2.right;
			} else {
				slideDirection = Vector2.right;
			}

			runAudio.PlayOneShot (jumpClip);

			// The sideways push on a wall uses jumpForce in the facing direction.
			rigidbody.AddForce (slideDirection * jumpForce);
		}
	}

	/// <summary>
	/// If the line to the pole is blocked, a broken chain is drawn to the blocking point and no
	/// pull happens. Otherwise the player faces the pole, the dash cooldown is cancelled and shown
	/// full, and WhipPull pulls the player there.
	/// </summary>
	void StartPull(Collider2D hit){
		aimPoint = hit.gameObject.transform.position;

		RaycastHit2D rayHit;
		Vector2 direction = (hit.transform.position - transform.position).normalized;

		rayHit = Physics2D.Raycast (transform.position, direction, Vector2.Distance(transform.position, hit.transform.position), whatIsGround | whatIsSpike | whatIsSlippery);

		firePosition = transform.position;

		if (rayHit.collider == null) {
			if ((facingRight && hit.transform.position.x < transform.position.x) || (!facingRight && hit.transform.position.x > transform.position.x)) {
				move = -move;
			}

			if (gameUIActive) {
				GameUIController.instance.UpdateDashGauge (1f);
			}

			// Stopping by name works here because CountDashCooldown is started by name.
			StopCoroutine ("CountDashCooldown");
			dashOnCooldown = false;

			chainAudio.PlayOneShot (chainClips [Random.Range (0, chainClips.Length)]);
			StartCoroutine ("WhipPull", direction);
			StartCoroutine ("DrawLineGraphic", false);
		} else {
			aimPoint = new Vector3 (rayHit.point.x, rayHit.point.y, 0f);
			StartCoroutine ("DrawLineGraphic", true);
		}
	}

	/// <summary>
	/// One bullet per marked target, rotated toward it by atan2; a target offset of (3, 3) gives
	/// 45°. Every marker is destroyed, ammo is reset to 3 and the list cleared, then the throw
	/// animation is chosen by frost and wall state.
	/// </summary>
	void Shoot(){
		for (int i = 0; i < targetList.Count; i++) {
			Vector3 diff = targetList[i].transform.position - transform.position;
			float angle = Mathf.Atan2 (diff.y, diff.x) * Mathf.Rad2Deg;

			if (!bullet.activeInHierarchy) {
				GameObject go = (GameObject)Instantiate (bullet, transform.position, Quaternion.AngleAxis (angle, Vector3.forward));
				PlayerBulletBehavior fly = go.GetComponent<PlayerBulletBehavior> ();
				fly.destination = targetList [i].transform.position;
				fly.isFrosty = hasFrostBalls;	

			}
			Destroy (targetList [i]);

		}    

		shots = 3;
		targetList.Clear ();

		anim.SetBool ("Attacking", true);
		mainAudio.PlayOneShot (fireBallThrowClips [Random.Range (0, fireBallThrowClips.Length)]);


		if (hittingWall && !grounded) {		

			if (hasFrostBalls) {
				anim.Play ("WallShoot_Frosty");
			} else {
				anim.Play ("WallShoot");
			}

		} else {

			if(hasFrostBalls) {
				anim.Play ("Attack_Frosty", 0, 0f);
			} else {
				anim.Play ("Attack", 0, 0f);
			}
				
		}
	}

	/// <summary>
	/// Places at most shots markers per slow motion; clicks after the third are ignored until Shoot
	/// resets the count.
	/// </summary>
	void MarkTarget(Vector3 targetPosition){
		if (shots > 0) {
			GameObject targetInstance;

			if (hasFrostBalls) {
				targetInstance = (GameObject)Instantiate (blueTarget, targetPosition, Quaternion.identity);
			} else {
				targetInstance = (GameObject)Instantiate (target, targetPosition, Quaternion.identity);
			}

			targetList.Add (targetInstance);
			shots--;
		}
	}

	/// <summary>
	/// Ends a pull early: links still kinematic are released with torque so they fall, WhipPull is
	/// stopped, and its end-of-pull state is restored here.
	/// </summary>
	void StopPull(){
		for (int i = 0; i < activeChainList.Count; i++) {
			Rigidbody2D chainBody = activeChainList [i].GetComponent<Rigidbody2D> ();
			if (chainBody.isKinematic) {
				chainBody.isKinematic = false;
				chainBody.AddTorque (100f);
			}	
		}
		StopCoroutine ("WhipPull");
		invincible = false;
		pulling = false;
		createAfterImages = false;
		doubleJumpUsed = false;
		rigidbody.gravityScale = defaultGravity;
		anim.SetBool ("Dash", false);
		activeChainList.Clear ();
		newPoleTarget.SetActive(false);
	}

	/// <summary>
	/// Runs on frames, not seconds: count falls 0.1 per frame from 10 to below 0, about 101 frames,
	/// with the gauge at (10 − count) / 10. In slow motion the +0.1 cancels the −0.1, so the gauge
	/// freezes.
	/// </summary>
	IEnumerator CountDashCooldown(){

		dashOnCooldown = true;
		float count = 10f;

		while(count >= 0){
			if (slowMotionOn) {
				count += 0.1f;
			}
			if (gameUIActive) {
				GameUIController.instance.UpdateDashGauge ((10f - count) / 10f);
			}
			yield return null;
			count -= 0.1f;
		}

		if (gameUIActive) {
			GameUIController.instance.UpdateDashGauge (1f);
		}

		dashOnCooldown = false;
	}

	/// <summary>
	/// Takes its target from aimPoint and its start from firePosition at the moment it starts, so
	/// callers must set both before StartCoroutine. Each frame it moves 0.25 × timeScale, so at a
	/// time scale of 0.01 a step is only 0.0025 units. When it arrives within 0.25 units it restores
	/// gravity and pushes along the dash direction with jumpForce.
	/// </summary>
	IEnumerator WhipPull(Vector2 direction){

		Vector3 target = new Vector2 (aimPoint.x, aimPoint.y);
		pulling = true;
		// The player snaps to the start point before moving, so the path always begins where the
		// caller recorded it.
		transform.position = firePosition;

		while (Vector2.Distance (transform.position, target) > 0.25f) {
			if (createAfterImages) {
				Transform newAfterImage = ObjectPool<Transform>.instance.Get (afterImage);					
				newAfterImage.position = transform.position;
				if (facingRight) {
					newAfterImage.localScale = new Vector3 (-1, 1, 1);
				} else {
					newAfterImage.localScale = new Vector3 (1, 1, 1);
				}
			}


			// Velocity is zeroed each frame so physics does not add motion to the scripted move.
			rigidbody.velocity = Vector2.zero;
			transform.position = Vector2.MoveTowards (transform.position, target, 0.25f * Time.timeScale);

			yield return null;
		}

		pulling = false;
		invincible = false;
		doubleJumpUsed = false;
		createAfterImages = false;
		anim.SetBool ("Dash", false);
		rigidbody.velocity = Vector2.zero;
		rigidbody.gravityScale = defaultGravity;

		rigidbody.AddForce (direction * jumpForce);
	}

	/// <summary>
	/// The ring drains by unscaled time, so it empties in about one real second even at the 0.01
	/// time scale of slow motion.
	/// </summary>
	IEnumerator HaloEffect(){		
		targetHalo.gameObject.SetActive (true);
		targetHalo.fillAmount = 1f;
		haloCanvas.SetActive (true);

		while (targetHalo.fillAmount > 0f) {
			targetHalo.fillAmount -= Time.unscaledDeltaTime;
			yield return StartCoroutine (CoroutineUtilities.WaitForRealTime (0.01f));
		}

		targetHalo.gameObject.SetActive (false);
		targetHalo.fillAmount = 1f;
		haloCanvas.SetActive (false);

		yield return null;
	}

	/// <summary>
	/// Time runs at 0.01 while this waits, and WaitForSeconds counts scaled time, so
	/// slowMotionDuration 0.05 lasts about 5 real seconds. Afterwards it restores time and gravity,
	/// fires marked targets, then pulls to a queued pole or runs a queued dash.
	/// </summary>
	IEnumerator PlayerShooting(){
		slowMotionOn = true;
		Time.timeScale = 0.01f;
		rigidbody.gravityScale = 0f;
		mainAudio.PlayOneShot (slowMotionStartClip);
		StopCoroutine ("HaloEffect");
		StartCoroutine ("HaloEffect");
		StartCoroutine ("SlowMoPitchControl");
		yield return new WaitForSeconds (slowMotionDuration);
		// Restarting the pitch coroutine makes it ramp back up, since each call flips pitchIsLow.
		StopCoroutine ("SlowMoPitchControl");
		StartCoroutine ("SlowMoPitchControl");
		Time.timeScale = 1f;
		slowMotionOn = false;
		rigidbody.gravityScale = defaultGravity;

		if (targetList.Count > 0) {
			Shoot ();
		}

		if (delayedChainTarget != null) {
			StopPull ();
			StartPull (delayedChainTarget);
			delayedChainTarget = null;
		} else if (dashInQue) {
			dashInQue = false;
			Dash ();
		}
	}

	IEnumerator Invincibility(float duration){
		invincible = true;
		yield return new WaitForSeconds (duration);
		invincible = false;
	}

	IEnumerator PlayHurtAnimation(float duration){
		anim.Play ("Hurt");
		anim.SetBool ("Hurt", true);
		yield return new WaitForSeconds (duration);
		anim.SetBool ("Hurt", false);
	}

	/// <summary>
	/// Lays pooled chain links every 0.1 units from the player toward aimPoint, all rotated along
	/// the line; a 2-unit gap gives about 20 links. When breakChain is set, each link is released
	/// to fall and the list is cleared.
	/// </summary>
	IEnumerator DrawLineGraphic(bool breakChain){
		Vector3 endPosition = aimPoint;
		Vector3 drawPosition = transform.position;
		Vector3 lookPos = endPosition - drawPosition;
		float angle = Mathf.Atan2 (lookPos.y, lookPos.x) * Mathf.Rad2Deg;

		while (Vector2.Distance (drawPosition, endPosition) > 0.1f) {
				
			drawPosition = Vector2.MoveTowards (drawPosition, aimPoint, 0.1f);
			Transform chain = ObjectPool<Transform>.instance.Get (chainEffect.transform);
			chain.position = drawPosition;
			chain.rotation = Quaternion.AngleAxis (angle, Vector3.forward);
			activeChainList.Add (chain);

			if (breakChain) {
				Rigidbody2D chainBody = chain.GetComponent<Rigidbody2D> ();
				chainBody.isKinematic = false;
				chainBody.AddTorque (100f);
				activeChainList.Clear ();
				newPoleTarget.SetActive(false);
			}
		}

		yield return null;
	}
		
	/// <summary>
	/// Mirrors the sprite by negating scale.x and tells both cameras the new facing.
	/// </summary>
	void Flip(){
		facingRight = !facingRight;
		Vector3 theScale = transform.localScale;
		theScale.x *= -1;
		transform.localScale = theScale;
		camConMain.SetFacingRight (facingRight);
		camConBG.SetFacingRight (facingRight);
	}

	void OnCollisionEnter2D(Collision2D obj){

		// Any object whose name contains ResetBlock kills at once, even while invincible, and its
		// name is kept as the killer.
		if (obj.gameObject.name.Contains ("ResetBlock")) {

			killerName = obj.gameObject.name;
			Death ();

		} else if (!invincible && (LayerMask.LayerToName (obj.gameObject.layer) == "Enemy" || LayerMask.LayerToName (obj.gameObject.layer) == "Boss")) {
			
			Vector2 xDir;

			if (transform.position.x < obj.transform.position.x) {
				xDir = -Vector2.right;
			} else {
				xDir = Vector2.right;
			}

			PushBack (xDir, Vector2.up, jumpForce, obj.gameObject.name);

		} else if (!invincible && LayerMask.LayerToName (obj.gameObject.layer) == "Spikes") {
			
			Vector2 xDir;
			Vector2 yDir;

			if (transform.position.x < obj.transform.position.x) {
				xDir = -Vector2.right;
			} else {
				xDir = Vector2.right;
			}

			// Spikes push upward only when the player is above the spike's center; from below
			// there is only the sideways push.
			if (transform.position.y < obj.gameObject.transform.position.y) {
				yDir = Vector2.zero;
			} else {
				yDir = Vector2.up;
			}

			PushBack (xDir, yDir, jumpForce, obj.gameObject.name);

		} else if (!invincible && LayerMask.LayerToName (obj.gameObject.layer) == "SpikeBall") {
			Vector2 xDir;
			Vector2 yDir;

			// A spike ball turns a grounded player who is facing it. The push is away on both axes
			// at double force.
			if (transform.position.x < obj.transform.position.x) {
				xDir = -Vector2.right;

				if (grounded && facingRight) {
					Turn ();
				}

			} else {
				xDir = Vector2.right;

				if (grounded && !facingRight) {
					Turn ();
				}

			}

			if (transform.position.y < obj.gameObject.transform.position.y) {
				yDir = -Vector2.up;
			} else {
				yDir = Vector2.up;
			}

			PushBack (xDir, yDir, jumpForce * 2f, obj.gameObject.name);
		}
	}

	void OnTriggerEnter2D(Collider2D obj){

		if (obj.gameObject.name.Contains ("CheckPoint")) {
			if (obj.gameObject.name.Contains ("EndCheckPoint")) {
				// Gems per second is currency over elapsed level time in float division, rounded:
				// 120 over 40 s gives 3.
				float time = Time.time - startTime;

				int soulCurrency = GameManager.Instance.GetSoulsCurrencyValue (souls);
				float gemsPerSecond = Mathf.Round (soulCurrency / time);

				// Gravity is removed and the player stopped before the victory screen; results are
				// sent only when the network is verified.
				rigidbody.gravityScale = 0f;
				ToggleStop ();

				if (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified) {
					GameManager.Instance.FireVictoryEvent (GameManager.Instance.CurrentLevel.ID, souls, souls == maxSouls, shieldActive, (int)time, soulCurrency, gemsPerSecond);
				}

				GameUIController.instance.ShowVictoryScreen(souls, soulCurrency);
				GameUIController.instance.Pause ();
					
			}
		} else if (obj.gameObject.name.Contains ("Collectible_Soul")) {
			souls++;
			if (gameUIActive) {
				GameUIController.instance.SetSouls (souls);
			}
		} 
	}

	void StopAttackAnimation(){
		anim.SetBool ("Attacking", false);
	}

	/// <summary>
	/// Prevents restarting slow motion while it is already running.
	/// </summary>
	void StartPlayerShooting(){
		if (!slowMotionOn) {	
			StartCoroutine ("PlayerShooting");
		}
	}

	void SpawningDone(){
		readyToGo = true;
	}

	//public functions
	public void Spawn(){
		mainAudio.PlayOneShot (spawnClip);
		renderer.enabled = true;
		anim.Play ("Spawn");
		readyToGo = false;
	}

	/// <summary>
	/// Stops the player, then creates the tutorial UI and passes it this controller.
	/// </summary>
	public void ShowTutorial(TutorialType type){
		ToggleStop ();
		TutorialController tc = Instantiate (tutorialUI).GetComponent<TutorialController> ();
		tc.ShowTutorial (type, this);
	}

	public void PlayAbsorbAudio(){
		mainAudio.PlayOneShot (bossAbsorbClip);
	}

	/// <summary>
	/// Any active pull ends first. While invincible the push is ignored; otherwise the player is
	/// knocked by (xDir + yDir) × force, gets 0.3 s of invincibility, and loses one health.
	/// Reaching 0 kills, with pusherName as the killer.
	/// </summary>
	public void PushBack(Vector2 xDir, Vector2 yDir, float force, string pusherName = ""){
		
		if (pulling) {
			StopPull ();
		}

		if (!invincible) {
			grounded = false;
			hittingWall = false;
			wallCheckOnCooldown = true;
			rigidbody.velocity = Vector2.zero;
			rigidbody.AddForce ((xDir + yDir) * force);

			StartCoroutine ("Invincibility", 0.3f);
			StartCoroutine ("PlayHurtAnimation", 0.3f);

			if (health > 0) {
				mainAudio.PlayOneShot (damageClip);
				health--;
				if (gameUIActive) {
					GameUIController.instance.SetHP (health);
				}
				// For example, with health 1 a hit leaves 0 and Death runs; at 0 later hits no
				// longer play the damage sound.
				if (health <= 0) {
					killerName = pusherName;
					Death ();
				}
			}
		}
	}

	public bool PlayerIsFacingRight(){
		return facingRight;
	}

	/// <summary>
	/// Each call flips stop, and invincible follows it. Stopping zeroes speed and velocity at once;
	/// resuming restores the default speed.
	/// </summary>
	public void ToggleStop(){
		
		if (pulling) {
			StopPull ();
		}

		stop = !stop;
		gliding = false;
		invincible = stop;
		anim.SetBool ("Stop", stop);

		if (stop) {
			maxSpeed = 0f;
			runAudio.Stop ();
			rigidbody.velocity = Vector2.zero;
		} else {
			maxSpeed = defaultSpeed;
		}
	}

	/// <summary>
	/// Turns to the requested side unless on a wall, then dashes the given distance through
	/// CinematicDash.
	/// </summary>
	public void StartCinematicDash(bool right, float distance){

		if (right != facingRight && !hittingWall) {
			move = -move;
			Flip ();
		}
			
		StartCoroutine ("CinematicDash", distance);
	}

	/// <summary>
	/// Disables collision, freezes physics, stops the player, and shows the death UI 3 s later.
	/// </summary>
	void Death(){
		
		circleCollider.enabled = false;
		boxCollider.enabled = false;
		rigidbody.isKinematic = true;
		mainAudio.PlayOneShot (deathClip);
		anim.SetBool ("Dead", true);
		anim.Play ("Death");
		glideAudio.Stop ();
		ToggleStop ();

		Invoke ("DeathUI", 3f);

	}

	void DisableRenderer(){
		renderer.enabled = false;
	}

	/// <summary>
	/// Costs a life, reports the death only when the network is verified, converts collected souls
	/// to currency, then shows the death screen and pauses.
	/// </summary>
	void DeathUI(){

		GameManager.Instance.ReduceLives ();

		if(InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified){
			float time = Time.time - startTime;

			int soulCurrency = GameManager.Instance.GetSoulsCurrencyValue (souls);
			float gemsPerSecond = Mathf.Round (soulCurrency / time);

			GameManager.Instance.FireDeathEvent (GameManager.Instance.CurrentLevel.ID, shieldActive, transform.position, killerName, GameManager.Instance.GetLives (), gemsPerSecond);
		}
		GameManager.Instance.ConvertSoulsToCurrency (souls);
		GameUIController.instance.ShowDeathScreen();
		GameUIController.instance.Pause ();

	}

	/// <summary>
	/// Like Dash but of a given length, without after-images or the foot-level ray. It waits until
	/// the pull finishes and then toggles stop.
	/// </summary>
	IEnumerator CinematicDash(float distance){
		
		RaycastHit2D rayHit;
		runAudio.Stop ();

		if (pulling) {
			StopPull ();
		}

		Vector3 dashVector = transform.position;

		if (facingRight) {
			dashVector.x += distance;
		} else {
			dashVector.x -= distance;
		}

		aimPoint = dashVector;

		Vector2 direction = (dashVector - transform.position).normalized;

		firePosition = transform.position;
		invincible = true;

		rayHit = Physics2D.Raycast (transform.position, direction, Vector2.Distance (transform.position, dashVector), whatIsGround | whatIsSlippery | whatIsSpike);

		if (rayHit.collider != null) {
			if (rayHit.point.x < dashVector.x) {
				aimPoint = new Vector3 (rayHit.point.x - colliderRadius, rayHit.point.y, 0f);
			} else {
				aimPoint = new Vector3 (rayHit.point.x + colliderRadius, rayHit.point.y, 0f);
			}			
		}

		if ((facingRight && dashVector.x < transform.position.x) || (!facingRight && dashVector.x > transform.position.x)) {
			move = -move;
		}

		anim.SetBool ("Attacking", false);
		anim.SetBool ("Dash", true);

		mainAudio.PlayOneShot (dashClip);

		StartCoroutine ("WhipPull", direction);
		StartCoroutine ("CountDashCooldown");

		while (pulling) {
			yield return null;
		}

		ToggleStop ();
	}

	/// <summary>
	/// Each call toggles direction, moving the mixer's Pitch by 0.05 per frame down to 0.25 or up
	/// to 1; from 1 down takes about 15 frames.
	/// </summary>
	IEnumerator SlowMoPitchControl(){
		
		float changeRate = 0.05f;
		float lowPoint = 0.25f;
		float highPoint = 1f;
		float pitch;

		audioMixer.GetFloat ("Pitch", out pitch);

		if (!pitchIsLow) {
			pitchIsLow = true;
			while (pitch > lowPoint) {
				pitch -= changeRate;
				audioMixer.SetFloat ("Pitch", pitch);
				yield return null;
			}
		} else {
			pitchIsLow = false;
			while (pitch < highPoint) {
				pitch += changeRate;
				audioMixer.SetFloat ("Pitch", pitch);
				yield return null;
			}
		}
	}

	/// <summary>
	/// Reverses running direction and facing together, so move and facing stay in step.
	/// </summary>
	public void Turn(){
		move = -move;
		Flip ();
	}
}
