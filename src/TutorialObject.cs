using UnityEngine;
using System.Collections;

public class TutorialObject : MonoBehaviour
{
    // rect / animation panels
    public RectTransform characterImagePanel;
    public RectTransform titlePanel;
    public RectTransform fingerPanel;
    public RectTransform characterSpritePanel;

    // targets
    public Vector3 titleTarget;
    public Vector3 characterImageTarget;

    // state
    public bool tweening;
    public float duration;

    // childrens tweens
    private TutorialTweener[] tweens;

    // debug
    public bool debug;

    void OnEnable()
    {
        // Only tweeners active at enable time are collected. StartTutorial also skips any that are
        // disabled by then.
        tweens = GetComponentsInChildren<TutorialTweener>();
    }

    void Start()
    {
        if (debug)
        {
            StartTutorial();
        }
    }

    // re-init tweens and animate
    public void StartTutorial()
    {
        // A call made while tweening is true does nothing.
        if(tweening == false)
        {
            foreach (TutorialTweener tween in tweens)
            {
                if (tween.isActiveAndEnabled)
                {
                    // Init records start values on the first call only, so a replay restarts from
                    // the first captured state.
                    tween.Init();
                    tween.StartTween();

                }
            }

            // tweening clears after duration seconds of real time, whatever the children are
            // doing. duration sets how long replay stays locked.
            tweening = true;

            // start checking for tween state
            StartCoroutine("CheckTweenStatus");
        }
    }


    // if true, tweens are fireing, when false all tweens are complete
    private IEnumerator CheckTweenStatus()
    {
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(duration));
        tweening = false;
    }
}
