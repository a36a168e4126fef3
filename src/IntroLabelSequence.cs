/*
 * Animates a level-name label: it grows to full scale while moving to moveTarget over two seconds,
 * holds for two seconds, fades its text out over two seconds, then deactivates.
 */
using UnityEngine;
using System.Collections;

public class IntroLabelSequence : MonoBehaviour {
	private RectTransform rt;
    public Vector2 moveTarget;

	void Start () {
		rt = GetComponent<RectTransform>();
		StartCoroutine("ShowLevelName");
	}
	
	IEnumerator ShowLevelName() {
        LeanTween.scale(rt, Vector3.one, 2).setEase(LeanTweenType.easeInCirc);
        LeanTween.move(rt, moveTarget, 2).setEase(LeanTweenType.easeInCirc);
        yield return new WaitForSeconds(4f);
        LeanTween.textAlpha(rt, 0f, 2).setEase(LeanTweenType.easeOutCirc);
		yield return new WaitForSeconds(2f);
        gameObject.SetActive(false);
    }
}
