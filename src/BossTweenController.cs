/*
 * Starts the path movement of every listed tweener when the scene starts.
 */
using UnityEngine;

public class BossTweenController : MonoBehaviour
{
	public BossIntroTweener[] tweens;

	void Start()
	{
		foreach (BossIntroTweener tween in tweens) {
			tween.Play ();
		}
	}
}
