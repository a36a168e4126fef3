/*
 * Moves a UI RectTransform through the points in targetPath with LeanTween on real time, so the
 * moves run even when the time scale is 0. After startDelay, each step waits for its own duration
 * plus stepDelay before the next step begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BossIntroTweener : MonoBehaviour {
	public LeanTweenType easeType;
	/// <summary>
	/// When not empty, it is indexed once per path step, so it needs at least as many entries as
	/// targetPath.
	/// </summary>
	public LeanTweenType[] variableEaseTypes;
	public float speed;
	public float startDelay;
	public float stepDelay;
	RectTransform rt;
	public Vector3[] targetPath;
	/// <summary>
	/// When not empty, it replaces speed for each step and must be at least as long as targetPath.
	/// </summary>
	public float[] variableStepSpeeds;
	void Awake()
	{
		rt = GetComponent<RectTransform> ();
	}
	public void Play()
	{
		StartCoroutine ("TweenPath");
	}
	IEnumerator Tween()
	{
		yield return StartCoroutine (CoroutineUtilities.WaitForRealTime (startDelay));
		LeanTween.move(rt,targetPath[0],speed).setIgnoreTimeScale(true).setEase (easeType);
	}
	IEnumerator TweenPath()
	{
		yield return StartCoroutine (CoroutineUtilities.WaitForRealTime (startDelay));
		int stepCount = 0;
		foreach (Vector3 step in targetPath) {
			float stepSpeed;
			if (variableStepSpeeds.Length > 0) {
				stepSpeed = variableStepSpeeds[stepCount];
			} else {
				stepSpeed = speed;
			}
			LTDescr temp = LeanTween.move (rt, step, stepSpeed).setIgnoreTimeScale(true);
			if (variableEaseTypes.Length > 0) {
				temp.setEase (variableEaseTypes [stepCount]);
			} else {
				temp.setEase (easeType);
			}
			// Waiting out the step's duration lets each move finish before the next begins. With
			// speed 0.5 and stepDelay 0.2, steps start 0.7 seconds apart.
			yield return StartCoroutine (CoroutineUtilities.WaitForRealTime (stepSpeed));
			yield return StartCoroutine (CoroutineUtilities.WaitForRealTime (stepDelay));
			stepCount++;
		}
	}
}
