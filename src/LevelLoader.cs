/*
 * Fades in from black, then loads the current level asynchronously with activation held back. Once
 * progress reaches 0.9, where Unity pauses such a load, it fades to black and lets the scene
 * activate.
 */
using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour {

	private AsyncOperation async;
	public RectTransform fade;

	// Use this for initialization
	void Start () {
		StartCoroutine ("LoadLevel");
	}

	IEnumerator LoadLevel() {
		StartCoroutine (AnimationUtils.FadeFromBlack (0.5f, fade, this));
		yield return StartCoroutine (CoroutineUtilities.WaitForRealTime (0.5f));
		async = Application.LoadLevelAsync (GameManager.Instance.CurrentLevel.ID);
		async.allowSceneActivation = false;
		StartCoroutine ("WaitForLoad");
		yield return async;

	}
	IEnumerator WaitForLoad() {
		bool loaded = false;
		//If ready to switch scene early
		while (!loaded) {
			if (async.progress >= 0.9f) {
				loaded = true;
			} 
			else {
				yield return StartCoroutine (CoroutineUtilities.WaitForRealTime (0.1f));
			}
		}

		StartCoroutine (AnimationUtils.FadeToBlack (0.5f, fade, this));
		// The 0.9 wait outlasts the 0.5 fade, so the scene switches behind a fully black panel.
		yield return StartCoroutine (CoroutineUtilities.WaitForRealTime (0.9f));

		//Activate level
		async.allowSceneActivation = true;
	}
}
