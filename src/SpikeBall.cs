using UnityEngine;

/// <summary>
/// The golem's rolling spike ball: once sent on its way it rolls left or right through its
/// Rigidbody2D, never faster than maxSpeed, until Stop; SetLifeTime destroys it after that time.
/// </summary>
public class SpikeBall : MonoBehaviour {

	public float maxSpeed;

	private Rigidbody2D rigidbody;
	private bool rolling, goRight;

	void Awake () {
		rigidbody = GetComponent<Rigidbody2D> ();
	}

	/// <summary>
	/// Each physics step pushes the ball one unit per second further toward its side, capped at
	/// maxSpeed; its fall is left to gravity.
	/// </summary>
	void FixedUpdate () {
		if (rolling) {
			float x = Mathf.Clamp (rigidbody.velocity.x + (goRight ? 1f : -1f), -maxSpeed, maxSpeed);
			rigidbody.velocity = new Vector2 (x, rigidbody.velocity.y);
		}
	}

	public void SetGoRight (bool right) {
		goRight = right;
		rolling = true;
	}

	public void SetLifeTime (float time) {
		Destroy (gameObject, time);
	}

	public void Stop () {
		rolling = false;
		rigidbody.velocity = Vector2.zero;
	}
}
