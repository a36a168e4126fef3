/*
 * Starts an animation each time the object is enabled. Move sends the RectTransform to target in
 * one second with an ease-out curve. TextColor endlessly swings the text color between startColor
 * and targetColor, one leg every time seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TweenOnEnable : MonoBehaviour
{
    // cache
    private RectTransform rt;

    // tween type
    public TweenOnEnableType type;

    // target
    public Vector2 target;
    public bool pingPong;

    // for text pingping
    public Color startColor;
    public Color targetColor;
    public float time;
    public bool ignoreTimeScale;

	void OnEnable()
	{

		rt = GetComponent<RectTransform>();

		switch (type)
		{
			case TweenOnEnableType.Move:
				TweenMove();
				break;
			case TweenOnEnableType.TextColor:
				StartCoroutine("TweenColor");
				break;
		}
	}

    private void TweenMove()
    {
        LeanTween.move(rt, target, 1f).setEase(LeanTweenType.easeOutCirc);
    }

    private IEnumerator TweenColor()
    {
        while(true)
        {
            LeanTween.textColor(rt, targetColor, time);
            yield return new WaitForSeconds(time);
            // The swap sends the next leg back the other way, for example white to red, then red
            // to white. WaitForSeconds follows the game's time scale.
            Color temp = targetColor;
            targetColor = startColor;
            startColor = temp;
        }
    }
}
