/*
 * When StartTween is called with tweenType Color, tweens this Image's color from startColor to
 * targetColor over time seconds with an ease-in curve. The Image is cached in Start, so StartTween
 * must run after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenOnPlay : MonoBehaviour
{
    public TweenType tweenType;

    // color types
    public Color startColor;
    public Color targetColor;
    public float time;
    public bool ignoreTimeScale;

    // alpha types
    public bool useAlpha; // starts tween with alpha off
    public Animator maskAnim;
    public Animator colorAnim;

    // localcache
    private Image img;
  
	void Start () 
	{
        img = GetComponent<Image>();


    }

    public void StartTween()
    {
        switch (tweenType)
        {
            case TweenType.Color:
                TweenColor();
                break;
            case TweenType.Alpha:
                break;
        }
    }

    // TWEEN TYPES
    private void TweenColor()
    {
        // LeanTween.value interpolates between the two colors and passes each step to
        // UpdateImageColor. With ignoreTimeScale set, it keeps running while the game is paused.
        LeanTween.value(this.gameObject, UpdateImageColor, startColor, targetColor, time).setEase(LeanTweenType.easeInCirc).setIgnoreTimeScale(ignoreTimeScale);
    }

    private void UpdateImageColor(Color val)
    {
        img.color = val;
    }
}
