/*
 * Swings the material's texture offset along x between defaultOffset plus min and defaultOffset
 * plus max. A self-restarting coroutine flips the target after a random wait, and Update eases the
 * offset toward whichever target is current.
 */
using UnityEngine;
using System.Collections;

public class UVScrollingTest : MonoBehaviour {

	public float speed; //Water Wave Speed
	public float max; //Wave Max
	public float min; //Wave Min

	private Vector2 lerpTarget;

	private Vector2 defaultOffset;
	private float step;
	private bool goingRight = true;

	void Start () {
		step = 0;
		defaultOffset = GetComponent<Renderer> ().material.mainTextureOffset;
		lerpTarget = defaultOffset;
		// The first target is the max side, so the first switch in the coroutine goes to min.
		lerpTarget.x += max;
		StartCoroutine ("CheckWaterDirection");
	}

	IEnumerator CheckWaterDirection()
	{
		// The int overload of Random.Range excludes its upper bound, so each wait is a whole 1 to
		// 4 seconds.
		yield return new WaitForSeconds(Random.Range(1,5));
		if (goingRight) {
			lerpTarget = defaultOffset;
			lerpTarget.x += min;
			goingRight = false;		
		} else {
			lerpTarget = defaultOffset;
			lerpTarget.x += max;
			goingRight = true;		
		}

		// The coroutine starts a fresh copy of itself, so the direction keeps alternating for as
		// long as the object runs.
		StartCoroutine ("CheckWaterDirection");
	}

	void Update () {
		Vector2 curOffset = GetComponent<Renderer> ().material.mainTextureOffset;
		GetComponent<Renderer> ().material.mainTextureOffset = Vector2.Lerp(curOffset, lerpTarget, step);
		// Step is set after the Lerp, so the first frame moves nothing; afterwards each frame
		// covers speed times deltaTime of the remaining gap, e.g. 0.1 of it at speed 6 and
		// deltaTime 1/60.
		step = speed * Time.deltaTime;
	}
}
