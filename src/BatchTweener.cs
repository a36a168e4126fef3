/*
 * Starts every assigned TweenOnPlay at once when TweenBatch is called.
 */
using UnityEngine;

public class BatchTweener : MonoBehaviour {

	public TweenOnPlay[] tweens;

	public void TweenBatch(){
		foreach (TweenOnPlay tween in tweens) {
			tween.StartTween ();
		}
	}
}
