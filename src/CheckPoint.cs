using UnityEngine;

/// <summary>
/// Script for nessesary actions required by an in-game checkpoint,
/// called by the level designer whenever a checkpoint is placed within
/// a level.
/// </summary>
public class CheckPoint : MonoBehaviour {
	
	/// <summary>
	/// Direction this checkpoint is facing.
	/// </summary>
	public bool		right;

	private Transform 	transform;
	private Animator 	anim;
	private AudioSource	audio;

	/// <summary>
	/// Whether or not this checkpoint has been activated.
	/// </summary>
	private bool 		activated;

	private bool		goingDown;

	/// <summary>
	/// Get and store a reference to the transform.
	/// </summary>
	void Awake()
	{
		transform = this.GetComponent<Transform>();
		audio = this.GetComponent<AudioSource>();
	}
	
	/// <summary>
	/// Initialize the animator variable, check if this checkpoint should start
	/// activated, if so activate it.
	/// Additionally start a 1.0 second repeating timer, for when the
	/// checkpoint should reverse its bobbing direction.
	/// </summary>
	void Start()
	{
		anim = this.GetComponent<Animator>();
		// Only an object named exactly StartCheckPoint begins in the open state.
		if(transform.name == "StartCheckPoint")
		{
			activated = true;
			anim.Play("CheckPoint_Open");
			audio.PlayOneShot(audio.clip);
		}
		// Flipping direction every second with a step of 0.01 per fixed step moves the checkpoint
		// 0.5 units each way at the default 50 Hz.
		InvokeRepeating("Reverse", 0f, 1f);
	}

	void FixedUpdate()
	{
		Vector2 pos = transform.position;
		if(!goingDown)
		{
			// Scaling by timeScale stops the bobbing when the game is paused at timeScale 0.
			pos.y += 0.01F * Time.timeScale;
		}
		else
		{
			pos.y -= 0.01F * Time.timeScale;
		}
		transform.position = pos;
	}

	/// <summary>
	/// Reverse the bobbing direction of the checkpoint.
	/// </summary>
	void Reverse()
	{
		goingDown = !goingDown;
	}

	/// <summary>
	/// Activate the checkpoint if it has not already been activated.
	/// </summary>
	/// <param name="obj">Object that collided with the checkpoint.</param>
	void OnTriggerEnter2D(Collider2D obj)
	{
		// The name is matched by substring, so any object whose name contains "player" triggers
		// it.
		if(!activated && obj.gameObject.name.Contains("player"))
		{
			activated = true;
			anim.Play("CheckPoint_Open");
			audio.PlayOneShot(audio.clip);
		}
	}

	public bool GetRight()
	{
		return right;
	}
}
