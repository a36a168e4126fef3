/*
 * Raises a spike 2.8 units above where it starts and lowers it back each time StartChanging runs,
 * and Disable turns off its collider and sends it downward. Both limits come from the position in
 * Start.
 */
using UnityEngine;
using System.Collections;
// Spike behaviour
public class BolemGossSpike : MonoBehaviour {
	AudioSource audio;
	Collider2D collider;
	Transform transform;
	Vector3 defaultPosition,endPosition;
	// Sets the objects related to the spike
	void Awake()
	{
		transform = GetComponent<Transform> ();
		collider = GetComponent<Collider2D> ();
		audio = GetComponent<AudioSource> ();
	}
	// Initializes the values of attributes
	void Start () {
		defaultPosition = transform.position;
		endPosition = new Vector3 (transform.position.x, transform.position.y + 2.8f, transform.position.z);
	}
	// Starts rising and sinking
	public void StartChanging()
	{
		StartCoroutine ("ChangePosition");
	}
	// Coroutine
	// Rises/Sinks
	IEnumerator ChangePosition()
	{
		audio.PlayOneShot (audio.clip);
		while (transform.position.y < endPosition.y) {
			// Moves 0.1 units per frame times timeScale, so the full 2.8-unit rise takes 28 frames
			// at timeScale 1.
			transform.position = Vector3.MoveTowards (transform.position, endPosition, 1f * 0.1f * Time.timeScale);
			yield return null;
		}
		while (transform.position.y > defaultPosition.y) {
			transform.position = Vector3.MoveTowards (transform.position, defaultPosition, 1f*0.1f* Time.timeScale);
			yield return null;
		}
	}
	// Disables spike on death
	public IEnumerator Disable()
	{
		// Disable is an iterator, so it does nothing unless it is run as a coroutine. Its loop
		// runs only while the spike is above its rest height: a resting spike just loses its
		// collider, and a raised one drops 0.1 per frame back to rest.
		Vector3 endPosition = new Vector3(defaultPosition.x,defaultPosition.y-10f,defaultPosition.z);
		collider.enabled = false;
		while (transform.position.y > defaultPosition.y) {
			transform.position = Vector3.MoveTowards (transform.position, endPosition, 10f * 0.01f * Time.timeScale);
			yield return null;
		}
	}
}
