/*
 * Destroys its own object one second after it starts.
 */
using UnityEngine;

public class Collectible_Soul_DeathEffect : MonoBehaviour {

	void Start () {
		Destroy (this.gameObject, 1f);
	}
}
