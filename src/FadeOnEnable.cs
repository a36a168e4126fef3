/*
 * Runs a one-shot half-second fade when the object is enabled with trigger set, then clears
 * trigger; FadeOut fades to black on demand.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeOnEnable : MonoBehaviour {

	public enum InOrOut { In, Out }
	public InOrOut fadeDirection;
	public bool trigger;

	void OnEnable () {
		if (trigger) {
			if (fadeDirection == InOrOut.In) StartCoroutine (AnimationUtils.FadeFromBlack(0.5f, GetComponent<RectTransform>(), this));
			else StartCoroutine (AnimationUtils.FadeToBlack(0.5f, GetComponent<RectTransform>(), this));
			trigger = false;
		}
	}

	public void FadeOut () {
		// The object is activated first because a coroutine cannot start on an inactive
		// GameObject.
		gameObject.SetActive (true);
		StartCoroutine (AnimationUtils.FadeToBlack (0.5f, GetComponent<RectTransform> (), this));
	}
}
