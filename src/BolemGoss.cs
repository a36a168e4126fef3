using UnityEngine;
using System.Collections;



/// <summary>
/// Drives the boss through stages 1 to 4. Animation events and other scripts call back into the
/// public methods, so each stage moves on only when its attack sequence finishes.
/// </summary>
public class BolemGoss : MonoBehaviour {
	[HideInInspector]
	// Components attached to our object
	private SpriteRenderer renderer;		// Boss visual representation is performed via a Sprite renderer
	private AudioSource audio;				// Audio will be played from the boss' body - spike spawning sound
	private Collider2D collider;			// Used to make the boss invulnerable for cinematic attacks
	private Transform transform;			// Our trasform access point allows us to alter our position and scale


	// Prefabs
	public ParticleSystem personalSnowfall;	// System of particles that are only rendered over the boss
	public ParticleSystem magicChannel;		// System of blue particles that are rendered behind the boss when the spike pillars appear

	// Other objects
	SpikeBall spikeBallScript;				// Access to our cinematic last boss attacks is performed via this object
	CameraController camConMain;			// Access to the main camera that will phase the level on our command
	CameraController camConBG;				// Access to the background camera that will phase the backgrounds on our command
	PlayerController pc;					// Access to the player

	public GameObject spikeBall;

	// Assignable sound clips
	public AudioClip crashClip;

	// Boss objects
	BolemGossSkull bgs;						// Last boss skull that will throw projectiles and burrow in between attacks
	GameObject[] poleEnemies;				// Pole enemies awaiting to be called and escape with the bodyless boss

	// Spike attack objects
	BolemGossSpike[] spikes;                // Array containing all the last boss spikes
	GameObject newSpikeBall;				// Object instance of the spike ball we spawn during the attack
	

	// Transforms
	Transform spikeRackTransform;			// Transform of the spike pillar
	Transform playerTransform;

	// Animation
	Animator anim;							// Access to our animator

	// Positions

	Vector3[] poleEnemyEndPositions;
	Vector2 spikeBallPosition;

	// Colors
	private Color defaultColor;				// To begin displaying the boss over the level but without an identity (silhoutte form) we change colors dynamically

	// Boss attack behavior
	bool detach;							// Decides when the boss unhooks his head
	int attacksPerformed;                   // Used in the spike attack
	int stage;								// Goes between 1 and 4: 1 - 1st cinematic attack; 2 - 2nd cinematic attack; 3 - spike pillars; 4 - skull attacks

	
	/// <summary>
	/// Components are cached in Awake so that Start and any early callback already see them.
	/// </summary>
	void Awake()
	{
		renderer = GetComponent<SpriteRenderer> ();
		transform = GetComponent<Transform> ();
		collider = GetComponent<Collider2D> ();
		audio = GetComponent<AudioSource> ();
		anim = GetComponent<Animator> ();
	}

	// Use this for initialization
	void Start () {
		// Adding components to the arrays

		spikes = GameObject.Find ("BolemGossSpikeRack").GetComponentsInChildren<BolemGossSpike> ();


		// Initializing transforms

		spikeRackTransform = GameObject.Find("BolemGossSpikeRack").GetComponent<Transform>();

		
		spikeBallPosition = transform.FindChild ("SpikeBallPosition").transform.position;

		// Initializing other objects
		bgs = GameObject.Find ("BolemGossSkull").GetComponent<BolemGossSkull> ();

		camConBG = GameObject.Find ("BackgroundCamera").GetComponent<CameraController> ();
		camConMain = GameObject.Find("MainCamera").GetComponent<CameraController>();

		poleEnemies = GameObject.FindGameObjectsWithTag ("BolemGossPoleEnemy");
		playerTransform = GameObject.Find ("player").GetComponent<Transform> ();
		pc = GameObject.Find ("player").GetComponent<PlayerController> ();

		// Deactivate the pole enemies
		foreach (GameObject poleEnemy in poleEnemies) {
			poleEnemy.SetActive(false);
		}

		// Initalize Arrays
		poleEnemyEndPositions = new Vector3[poleEnemies.Length];

		// The material color is captured before it is blackened, so ShiftColor can later lerp back
		// to the real tint.
		defaultColor = renderer.material.color;
		renderer.material.color = Color.black;

		detach = false;

		stage = 1;
	}

	private void CancelCinematic() {
		// Focus camera back on the player
		pc.ToggleStop ();
		//Focus the camera on the player position
		camConMain.SetTarget (playerTransform);
		camConMain.SetFacingRight (pc.PlayerIsFacingRight());
		camConMain.offsetX = 2.0f;
		camConBG.SetTarget (playerTransform);
		camConBG.SetFacingRight (pc.PlayerIsFacingRight());
		camConBG.offsetX = 2.0f;
	}

	private void SetCinematicCamera() {
		camConMain.SetTarget(transform);
		camConMain.SetFacingRight (false);
		camConMain.offsetX = 0.0f;
		camConBG.SetTarget(transform);
		camConBG.SetFacingRight(false);
		camConBG.offsetX = 0.0f;
	}

	/// <summary>
	/// Stages 1 and 2 both fall through to SpikeBallAttack, which moves stage on itself. Stage 3 is
	/// left by RaiseSpikePillars, which increments it to 4.
	/// </summary>
	public void ChooseNextAttack() {
		if (stage == 3) {
			StartCoroutine ("RaiseSpikePillars");
		} else if (stage == 4) {
			bgs.StartAttacking(true);
			anim.Play("BolemGoss_NoHeadStand");
		} else {
			StartCoroutine ("SpikeBallAttack");
		}
	}

	public void Rise() {

		// Only the first rise lerps out of the silhouette; later rises just replay the animation.
		if (stage == 1) {
			// The z is pulled forward to 0.2 here, and ShiftColor(false) pushes it back to 1.9
			// when the boss fades away.
			transform.position = new Vector3(transform.position.x, transform.position.y, 0.2f);
			gameObject.layer = LayerMask.NameToLayer ("Boss");
			StartCoroutine ("ShiftColor", true);
		} else {
			anim.Play ("BolemGoss_Rise");
		}
		collider.enabled = true;
	}


	

	/// <summary>
	/// Stopping RaiseSpikePillars first keeps the two coroutines from moving the spike rack in
	/// opposite directions at once.
	/// </summary>
	public void RemoveSpikes() {
		StopCoroutine ("RaiseSpikePillars");
		StartCoroutine ("LowerSpikePillars");
		magicChannel.Stop ();
		audio.Stop ();
		StartCoroutine ("ShiftColor", false);
	}

	/// <summary>
	/// Spikes start one after another, 0.1 s apart. Every third run resets the counter and ends the
	/// series, either by detaching the skull or by starting another throw.
	/// </summary>
	IEnumerator SpikeAttack() {
		audio.PlayOneShot (crashClip);
		foreach (BolemGossSpike spike in spikes) {
			spike.StartChanging ();
			yield return new WaitForSeconds (0.1f);
		}
		++attacksPerformed;
		yield return new WaitForSeconds (1.0f);
		if (attacksPerformed == 3) {
			attacksPerformed = 0;
			if (detach) {
				anim.Play ("BolemGoss_NoHeadStart");
				bgs.StartAttacking(false);
				// The collider stays off while the skull is detached, so the body cannot be hit
				// until Rise enables it again.
				collider.enabled = false;
				detach = false;
			} else {
				anim.Play ("BolemGoss_ThrowStart");
			}
		} else {
			anim.Play("BolemGoss_Attack");
		}
	}

	IEnumerator ShiftColor(bool appear) {
		float timeStamp = Time.time;
		Color startColor, endColor;
		float timeToLerp;
		if (appear) {
			startColor = Color.black;
			endColor = defaultColor;
			timeToLerp = 1f;
			anim.Play("BolemGoss_Rise");
		} else {
			startColor = defaultColor;
			personalSnowfall.Play();
			endColor = Color.black;
			timeToLerp = 10f;
			transform.position = new Vector3(transform.position.x, transform.position.y, 1.9f);
		}

		// The fraction runs from 0 to 1 over timeToLerp. For example, 0.5 s into the 1 s appear
		// lerp, the color is halfway from black to the default color.
		while (Time.time < timeStamp + timeToLerp) {
			renderer.material.color = Color.Lerp (startColor, endColor, (Time.time - timeStamp) / timeToLerp);
			yield return null;
		}
		if (appear) {
			CancelCinematic();
		} else {
			personalSnowfall.Stop();
		}
	}

	/// <summary>
	/// On stage 2, spikeBallScript and newSpikeBall still refer to the ball thrown on stage 1. That
	/// earlier ball is the one whose lifetime is cleared before a new ball replaces it.
	/// </summary>
	IEnumerator SpikeBallAttack() {
		float maxScale = 0f;
		//Focus the camera on a position in front of the player - a little lower than the boss
		if (stage == 1)
		{
			// Stage advances before the ball is grown, so ChooseNextAttack routes the next call to
			// the pillars once stage reaches 3.
			stage++;
			maxScale = 1f;
			SetCinematicCamera ();
			Invoke("CancelCinematic", 1.5f);
			pc.StartCinematicDash (false, 10.0f);
		}
		else if (stage == 2)
		{
			stage++;
			maxScale = 1.5f;
			SetCinematicCamera ();
			spikeBallScript.SetLifeTime (0.0f);
			Invoke ("CancelCinematic", 1.5f);
			pc.StartCinematicDash (false, 10.0f);
			newSpikeBall.gameObject.layer = 0;
		}
		//Instantiate a spike ball on top of the boss - management is done via SpikeBall script
		newSpikeBall = (GameObject)Instantiate (spikeBall, spikeBallPosition, Quaternion.identity);
		Rigidbody2D spikeBallRigidbody = newSpikeBall.GetComponent<Rigidbody2D>();
		Transform spikeBallTransform = newSpikeBall.GetComponent<Transform> ();
		spikeBallScript = newSpikeBall.GetComponent<SpikeBall> ();
		spikeBallTransform.localScale = Vector2.zero;
		spikeBallRigidbody.gravityScale = 0f;
		spikeBallScript.maxSpeed = 5f;
		audio.Play ();
		// Scale grows by 0.01 per frame, so a 1.0 ball takes about 100 frames and a 1.5 ball about
		// 150, whatever the frame rate.
		while (spikeBallTransform.localScale.x < maxScale) {
			spikeBallTransform.localScale = new Vector2(spikeBallTransform.localScale.x + 0.01f, spikeBallTransform.localScale.y + 0.01f);
			yield return null;
		}
		spikeBallScript.SetGoRight (false);
		spikeBallRigidbody.gravityScale = 1f;
		spikeBallRigidbody.AddForce (new Vector2 (-1f, 1f) * 25000);
		// Setting detach makes the third SpikeAttack of the following series detach the skull
		// instead of starting another throw.
		if (stage < 4) {
			detach = true;
		}

		//Start breaking back up into a normal transform - management is performed via animator
		anim.Play ("BolemGoss_ThrowEnd");
		StartCoroutine ("FadeAudio");
	}

	IEnumerator RaiseSpikePillars() {
		// Incrementing stage here sends the scheduled ChooseNextAttack call, 5 s later, into the
		// stage 4 skull attacks.
		++stage;

		audio.Play ();
		pc.ToggleStop ();

		magicChannel.Play ();
		//Focus the camera on the boss
		SetCinematicCamera ();
		collider.enabled = false;
		bool poleEnemiesInPlace = false;
		Invoke ("CancelCinematic", 1.0f);
		Invoke ("ChooseNextAttack", 5.0f);
		spikeBallScript.Stop ();
		spikeBallScript.SetLifeTime (0.0f);
		newSpikeBall.gameObject.layer = 0;

		//Raise spike pillars
		Vector3 spikeRackEndPosition = new Vector3(spikeRackTransform.position.x, 7.0f, spikeRackTransform.position.z);

		// Calculate the lower final lower positions of the pole enemies.
		for (int i = 0; i < poleEnemies.Length; ++i) {
			// End positions are taken after activation, 5 units below where each pole enemy
			// starts.
			poleEnemies[i].SetActive(true);
			poleEnemyEndPositions[i] = new Vector3(poleEnemies[i].transform.position.x, poleEnemies[i].transform.position.y - 5.0f, poleEnemies[i].transform.position.z);
		}

		// The loop only ends once the rack reaches y 12. Because the target is y 7, a rack
		// starting below 7 keeps the loop running until RemoveSpikes stops it.
		while (spikeRackTransform.position.y < 12.0f) {
			// Moved the spike rack higher
			spikeRackTransform.position = Vector3.MoveTowards(spikeRackTransform.position, spikeRackEndPosition , 0.005f * Time.timeScale);

			if (!poleEnemiesInPlace) {
				// Lower the pole enemies.
				for (int i = 0; i < poleEnemies.Length; ++i) {
					if (poleEnemies[i] != null) {
						poleEnemies[i].transform.position = Vector2.MoveTowards(poleEnemies[i].transform.position, poleEnemyEndPositions[i], 0.05f * Time.timeScale);
						// The flag flips as soon as any one enemy arrives, which stops all of them
						// moving together.
						if (!poleEnemiesInPlace &&  Vector2.Distance(poleEnemies[i].transform.position, poleEnemyEndPositions[i]) <= 0.05) {
							poleEnemiesInPlace = true;
						}
					}
				}
			}
			yield return null;
		}
	}

	IEnumerator LowerSpikePillars() {
		Vector3 spikeRackEndPosition = Vector3.zero;
		while (spikeRackTransform.position != spikeRackEndPosition) {
			spikeRackTransform.position = Vector3.MoveTowards(spikeRackTransform.position, spikeRackEndPosition , 1.0f * Time.timeScale);
			yield return null;
		}
	}

	/// <summary>
	/// Volume drops by 0.01 per frame, so about 100 frames from full. It is reset to 1 afterwards
	/// so the next Play is not silent.
	/// </summary>
	IEnumerator FadeAudio() {
		while (audio.volume > 0f) {
			audio.volume -= 0.01f;
			yield return null;
		}
		audio.Stop ();
		audio.volume = 1f;
	}
}
