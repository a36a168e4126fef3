using UnityEngine;

/// <summary>
/// One of the golem's pole enemies; BolemGoss moves them, and the skull removes those left.
/// </summary>
public class PoleEnemy : MonoBehaviour {

	public void Die () {
		Destroy (gameObject);
	}
}
