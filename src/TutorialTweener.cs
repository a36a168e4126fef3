/*
 * Runs one looping animation on this UI element: alpha, move, scale, a path of positions or a path
 * of scales, chosen by tweenType. Init captures the element's starting anchored position, scale
 * and alpha once. Init must run before StartTween, because the coroutines read the cached
 * RectTransform and Image. Each coroutine resets to the start values, waits, then repeats
 * tween-and-wait cycles; oneShot stops it after one cycle. All waits use real time and every
 * LeanTween call ignores time scale, so the animations keep running while the game is paused.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TutorialTweener : MonoBehaviour
{
    // TWEEN TYPES

    // general
    public TweenType tweenType;
    public LeanTweenType easeType;
    /// <summary>
    /// Duration in seconds of each tween leg. The coroutine waits this same time before its next
    /// step, so each wait ends as its tween ends.
    /// </summary>
    public float speed;
    /// <summary>
    /// Real-time wait before the first tween, after resetting to the start values. TweenScalePath
    /// repeats it at the start of every loop.
    /// </summary>
    public float startDelay;
    /// <summary>
    /// Pause after each full cycle, before the next cycle begins or a oneShot run ends.
    /// </summary>
    public float loopDelay;

    // variations
    public float pingPongDelay;
    /// <summary>
    /// Pause after each path step when variableStepDelays is empty. TweenScalePath always uses it.
    /// </summary>
    public float stepDelay;
    /// <summary>
    /// Read only by ReturnAlpha: the time after a non-ping-pong alpha leg before alpha snaps back
    /// to startAlpha.
    /// </summary>
    public float returnDelay;
    /// <summary>
    /// With pingPong, the alpha, move and scale tweens go to the target and back each cycle instead
    /// of jumping back to the start. The path types do not read it.
    /// </summary>
    public bool pingPong;
    public bool returnAlpha;

    /// <summary>
    /// Ends the coroutine after one cycle and sets tweening to false. Without it, the while loops
    /// have no other exit.
    /// </summary>
    public bool oneShot;

    // variables
    public float[] variableStepSpeeds;
    /// <summary>
    /// When non-empty, this array and variableStepSpeeds are indexed by step number. Each then
    /// needs at least as many entries as targetPath.
    /// </summary>
    public float[] variableStepDelays;

    // tween variables
    public Vector3 targetPosition;
    /// <summary>
    /// Anchored positions for PathMove, or scales for PathScale, visited in array order.
    /// </summary>
    public Vector3[] targetPath;
    public Vector3 targetScale;
    public float targetAlpha;

    /// <summary>
    /// Captured once in Init. The ping-pong branches swap these with the targets after each leg, so
    /// after an odd number of legs they hold the former targets.
    /// </summary>
    private Vector3 startPosition;
    private Vector3 startScale;
    private float startAlpha;

    // components
    private Image img;
    private RectTransform rt;

    // state
    public bool tweening;
    /// <summary>
    /// Makes Init run once, so later StartTutorial calls keep the first captured values instead of
    /// a mid-tween state.
    /// </summary>
    private bool inited;

    // call once for this panel select
    public void Init()
    {
        if (!inited)
        {
            rt = GetComponent<RectTransform>();
            img = GetComponent<Image>();
            // anchoredPosition is a Vector2, so the stored z is 0.
            startPosition = rt.anchoredPosition;
            startScale = rt.localScale;
            // Needs an Image on this object; startAlpha is its alpha at the moment of capture.
            startAlpha = img.color.a;
            inited = true;
        }
    }


    /// <summary>
    /// Each call starts one more coroutine. A call made while one is still running adds a second
    /// coroutine on the same element.
    /// </summary>
    public void StartTween()
    {
    
        // Any TweenType not listed here, such as Color, starts nothing, and tweening stays
        // unchanged.
        switch (tweenType)
        {
            case TweenType.Alpha:
                // Started by name, so StopCoroutine with the same string can halt it.
                StartCoroutine("TweenAlpha");
                break;
            case TweenType.Move:
                StartCoroutine("TweenMove");
                break;
            case TweenType.PathMove:
                StartCoroutine("TweenPath");
                break;
            case TweenType.Scale:
                StartCoroutine("TweenScale");
                break;
            case TweenType.PathScale:
                StartCoroutine("TweenScalePath");
                break;
        }
    }

    #region TWEEN
    // ALPHA
    private IEnumerator TweenAlpha()
    {
        // optional tutorial flag
        tweening = true;

        // set to start alpha 
        Color startColor = img.color;
        // Alpha is forced back to the captured start before the delay, so every restart begins
        // from the same value.
        startColor.a = startAlpha;
        img.color = startColor;

        // wait for tween start
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(startDelay));

        LTDescr tween;

        if (pingPong)
        {
            while(true) 
            {

                // Fades the element's UI graphic toward targetAlpha over speed seconds.
                tween = LeanTween.alpha(rt, targetAlpha, speed).setIgnoreTimeScale(true);
                tween.setEase(easeType);
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(speed));
                // The swap makes the next leg run backwards. With start 1 and target 0: leg one
                // fades to 0, then a swap; leg two fades to 1, then a second swap, which restores
                // the original pair for the next cycle.
                float temp = targetAlpha;
                targetAlpha = startAlpha;
                startAlpha = temp;
                // pingPongDelay is the hold at the far end, between the outbound and return legs.
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(pingPongDelay));
                tween = LeanTween.alpha(rt, targetAlpha, speed).setIgnoreTimeScale(true);
                tween.setEase(easeType);
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(speed));
                temp = targetAlpha;
                targetAlpha = startAlpha;
                startAlpha = temp;
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(loopDelay));

                // oneShot for in Tutorial Object only
                if(oneShot)
                {
                    tweening = false;
                    break;
                }
            }
            // Reached only after a oneShot cycle breaks out of the ping-pong loop.
            yield break;
        }
        else
        {
            while (true)
            {

                // reset to start alpha
                Color temp = img.color;
                // Without pingPong, alpha jumps back to startAlpha at the top of every cycle,
                // which gives a repeating one-way fade.
                temp.a = startAlpha;
                img.color = temp;

                // tween to end
                tween = LeanTween.alpha(rt, targetAlpha, speed).setIgnoreTimeScale(true);
                tween.setEase(easeType);
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(speed));

                // snap back after a delay
                if (returnAlpha)
                {
                    // ReturnAlpha runs alongside this loop. If returnDelay is shorter than
                    // loopDelay, its snap back lands inside the loopDelay pause.
                    StartCoroutine("ReturnAlpha");
                }

                // loop until ?
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(loopDelay));

                // optional tutorial flag
                if (oneShot)
                {
                    tweening = false;
                    break;
                }
            }
        }
    }

    // delayed temp return alpha
    private IEnumerator ReturnAlpha()
    {
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(returnDelay));

        // reset alpha
        Color temp = img.color;
        temp.a = startAlpha;
        img.color = temp;
    }

    // SCALE
    private IEnumerator TweenScale()
    {
        // optional tutorial flag
        tweening = true;

        // start at start scale
        rt.localScale = startScale;

        // wait for tween start
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(startDelay));

        LTDescr tween;

        if (pingPong)
        {
            while (true)
            {
                // Same leg-and-swap pattern as the alpha ping-pong. For example, startScale
                // (1,1,1) and targetScale (1.2,1.2,1) pulse up, then back down.
                tween = LeanTween.scale(rt, targetScale, speed).setIgnoreTimeScale(true);
                tween.setEase(easeType);
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(speed));
                Vector3 temp = targetScale;
                targetScale = startScale;
                startScale = temp;
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(pingPongDelay));
                tween = LeanTween.scale(rt, targetScale, speed).setIgnoreTimeScale(true);
                tween.setEase(easeType);
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(speed));
                temp = targetScale;
                targetScale = startScale;
                startScale = temp;
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(loopDelay));

                // optional tutorial flag
                if (oneShot)
                {
                    tweening = false;
                    break;
                }
            }
        }
        else
        {
            // Without pingPong, the scale snaps to startScale each cycle, then grows toward
            // targetScale.
            while (true)
            {
                // reset to start scale
                rt.localScale = startScale;

                // tween to end
                tween = LeanTween.scale(rt, targetScale, speed).setIgnoreTimeScale(true);
                tween.setEase(easeType);
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(speed));

                // loop until ?
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(loopDelay));

                // optional tutorial flag
                if (oneShot)
                {
                    tweening = false;
                    break;
                }
            }
        }
    }

    // MOVE
    private IEnumerator TweenMove()
    {
        // optional tutorial flag
        tweening = true;

        // start at start position
        rt.anchoredPosition = startPosition;

        // wait for tween start
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(startDelay));

        LTDescr tween;

        if (pingPong)
        {
            while (true)
            {
                // On a RectTransform this moves its anchored position, the same space
                // startPosition was captured in.
                tween = LeanTween.move(rt, targetPosition , speed).setIgnoreTimeScale(true);
                tween.setEase(easeType);
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(speed));
                Vector3 temp = targetPosition;
                targetPosition = startPosition;
                startPosition = temp;
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(pingPongDelay));
                tween = LeanTween.move(rt, targetPosition, speed).setIgnoreTimeScale(true);
                tween.setEase(easeType);
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(speed));
                temp = targetPosition;
                targetPosition = startPosition;
                startPosition = temp;
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(loopDelay));

                // optional tutorial flag
                if (oneShot)
                {
                    tweening = false;
                    break;
                }
            }
        }
        else
        {
            // Without pingPong, the element jumps back to startPosition each cycle, then travels
            // to targetPosition.
            while (true)
            {
                // reset to start position
                rt.anchoredPosition = startPosition;

                // tween to end
                tween = LeanTween.move(rt, targetPosition, speed).setIgnoreTimeScale(true);
                tween.setEase(easeType);
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(speed));

                // loop until ?
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(loopDelay));

                // optional tutorial flag
                if (oneShot)
                {
                    tweening = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Moves through targetPath in order, from each step to the next, and snaps back to
    /// startPosition at the top of each loop. With three steps, speed 0.5 and stepDelay 0.2, one
    /// pass takes 3 × 0.7 = 2.1 s plus loopDelay.
    /// </summary>
    private IEnumerator TweenPath()
    {
        // optional tutorial flag
        tweening = true;

        // start at start position
        rt.anchoredPosition = startPosition;

        // wait for tween start
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(startDelay));

        while (true)
        {

            // Indexes the optional per-step speed and delay arrays. It restarts at 0 on each pass.
            int stepCount = 0;
            // reset to start position
            rt.anchoredPosition = startPosition;

            // step through tween path
            foreach (Vector3 step in targetPath)
            {
                // optional spped per step
                float stepSpeed;

                // An empty array means every step uses speed; a non-empty one is read at stepCount
                // for each step.
                if (variableStepSpeeds.Length > 0)
                {
                    // should equal variableStepSpeedsLength
                    stepSpeed = variableStepSpeeds[stepCount];
                }
                else
                {
                    stepSpeed = speed;
                }

                // tween to current step
                LTDescr tween = LeanTween.move(rt, step, stepSpeed).setIgnoreTimeScale(true);
                tween.setEase(easeType);
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(stepSpeed));

                // optional delay per step
                if (variableStepDelays.Length > 0)
                {
                    // The per-step delay replaces stepDelay for this step only.
                    yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(variableStepDelays[stepCount]));
                }
                else
                {
                    yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(stepDelay));
                }

                // iterate step count
                stepCount++;
            }

            // hang before start next loop, wait for designated time
            yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(loopDelay));

            // optional tutorial flag
            if (oneShot)
            {
                tweening = false;
                break;
            }
        }
        
    }

    /// <summary>
    /// Unlike TweenPath, every step starts again from startScale, so each entry is a separate grow
    /// from the start rather than a chain. startDelay is repeated on each loop, and the per-step
    /// arrays are not read.
    /// </summary>
    private IEnumerator TweenScalePath()
    {
        // optional tutorial flag
        tweening = true;

        // start at start scale
        rt.localScale = startScale;

        while (true)
        {
            // wait for tween start
            yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(startDelay));

            // step through tween path
            foreach (Vector3 step in targetPath)
            {
                // reset to start scale
                rt.localScale = startScale;

                // tween to current step
                LTDescr tween = LeanTween.scale(rt, step, speed).setIgnoreTimeScale(true);
                tween.setEase(easeType);
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(speed));

                // optional delay per step
                yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(stepDelay));
            }

            // hang before start next loop, wait for designated time
            yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(loopDelay));

            // optional tutorial flag
            if (oneShot)
            {
                tweening = false;
                break;
            }
        }
    }
    #endregion
}
