/*
 * Coroutines that tween a fade panel's alpha with LeanTween, ignoring time scale, then wait for
 * the tween to finish. With a caller, the wait runs on it as a nested
 * CoroutineUtilities.WaitForRealTime coroutine; without one, WaitForSeconds follows
 * Time.timeScale. The returned enumerators must be started with StartCoroutine.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AnimationUtils {
	public static IEnumerator FadeOutIn(float time, RectTransform fade, MonoBehaviour caller = null)
	{
		fade.gameObject.SetActive(true);
		// Each half takes time/2, so time 1.0 darkens for 0.5 s, clears for 0.5 s, then
		// deactivates the panel.
		LeanTween.alpha(fade, 1.0f, time/2.0f).setIgnoreTimeScale(true);
		if(caller)
			yield return caller.StartCoroutine(CoroutineUtilities.WaitForRealTime(time/2.0f));
		else
			yield return new WaitForSeconds(time/2.0f);
		
		//Fade in
		LeanTween.alpha(fade, 0.0f, time/2.0f).setIgnoreTimeScale(true);
		if(caller)
			yield return caller.StartCoroutine(CoroutineUtilities.WaitForRealTime(time/2.0f));
		else
			yield return new WaitForSeconds(time/2.0f);
		fade.gameObject.SetActive(false);
	}

	public static IEnumerator FadeFromBlack(float time, RectTransform fade, MonoBehaviour caller = null)
	{
		// Setting opaque black first makes the tween always start from full black.
		fade.GetComponent<UnityEngine.UI.Image> ().color = Color.black;
		fade.gameObject.SetActive(true);
		LeanTween.alpha(fade, 0.0f, time).setIgnoreTimeScale(true);
		if(caller)
			yield return caller.StartCoroutine(CoroutineUtilities.WaitForRealTime(time));
		else
			yield return new WaitForSeconds(time);

		fade.gameObject.SetActive(false);
	}

	public static IEnumerator FadeToBlack(float time, RectTransform fade, MonoBehaviour caller = null) {
		Color temp = Color.black;
		temp.a = 0;
		fade.GetComponent<UnityEngine.UI.Image> ().color = temp;
		fade.gameObject.SetActive(true);
		// The panel is left active and black, so it keeps covering the view.
		LeanTween.alpha(fade, 1.0f, time).setIgnoreTimeScale(true);
		if(caller)
			yield return caller.StartCoroutine(CoroutineUtilities.WaitForRealTime(time));
		else
			yield return new WaitForSeconds(time);
	}

	public static void FadeBatchIn(RectTransform rt, float time) {
		UnityEngine.UI.Image[] images = rt.GetComponentsInChildren<UnityEngine.UI.Image> ();
		foreach (UnityEngine.UI.Image image in images) {
			LeanTween.alpha (image.rectTransform, 1.0f, time).setIgnoreTimeScale(true);
		}
	}

	public static IEnumerator Shake(RectTransform rt, float time, float intensityX = 0.2f, float intensityY = 0.5f) {
		float currentTime = 0.0f;
		do {
			// Each target is a random offset from the position at that 0.02 s step, and the
			// do-while runs once even for time 0.
			LeanTween.move (rt,rt.anchoredPosition+new Vector2 (Random.Range(-intensityX, intensityX), Random.Range(-intensityY, intensityY)), 0.02f);
			currentTime += 0.02f;
			yield return new WaitForSeconds (0.02f);
		} while (currentTime < time);
	}
}
