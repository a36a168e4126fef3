using System.Collections;
using UnityEngine;
using UnityEngine.UI;
// Behaviour of the map level buttons
public class ButtonClick : MonoBehaviour {
	AudioSource audio;
	bool status;
	public RectTransform fade;
	// Sets the parent audio object
	void Awake()
	{
		// The click sound comes from the nearest AudioSource on this object or its parents.
		audio = GetComponentInParent<AudioSource> ();
	}
	// Behaviour of the click on the level button
	public void Play()
	{
		audio.PlayOneShot (audio.clip);
		// Intro and ending scenes load even with no lives left; other levels need at least one
		// life.
		if (GameManager.Instance.GetLives () > 0 || GameManager.Instance.CurrentLevel.ID.Contains("Intro")
			|| GameManager.Instance.CurrentLevel.ID.Contains("Ending")) {
			StartCoroutine (AnimationUtils.FadeToBlack (0.5f, fade, null));
			StartCoroutine ("LoadLevel");
		}
	}
	// Delay for the load of level with new GM instance
	IEnumerator LoadLevel()
	{
		// Waits out the 0.5-second fade so the loading screen comes up on a black screen.
		yield return new WaitForSeconds (0.5f);
		Application.LoadLevel ("LoadingScreen");
	}

	// Sets the enabling/disabling of the button
	public bool Status {
		get {
			return status;
		}
		set {
			status = value;
			if (!status) {
				GetComponent<Image> ().color = Color.gray;
			} else {
				GetComponent<Image> ().color = Color.green;
			}
		}
	}
}
