using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Lean;

public class TutorialController : MonoBehaviour
{
    // built in tutorial panels

    public GameObject attackPanel;
    public GameObject dashPanel;
    public GameObject floatPanel;
    public GameObject jumpPanel;
    public GameObject slowPanel;

    // ui references
    public RectTransform fade;
    public RectTransform vLine;
    public RectTransform hLine;

    public Vector3 vLineTarget;
    public Vector3 hLineTarget;

    public float vLineSpeed;
    public float hLineSpeed;
    public float characterImageSpeed;
    public float fingerPanelSpeed;
    public float characterSpritePanelSpeed;
    public float titlePanelSpeed;


    public GameObject[] buttons;

    // animation references

    private Vector3 characterImageTarget;
    private Vector3 titleTarget;
    public Vector3 fingerPanelTarget;
    public Vector3 characterSpritePanelTarget;

    // button references

    private GameObject advanceButton;
    private GameObject closeButton;

    // ui and bg animation panels
    private RectTransform characterImagePanel;
    private RectTransform titlePanel;
    private RectTransform finger;
    private RectTransform tap;
    private RectTransform arrow;

    // current tutorial
    private TutorialObject tutorial;

    // tutorials that require player control release
    private PlayerController player;

    // debug
    public bool debug;
    public TutorialType testType;

    // replay button
    private Button replay;
    
    /// <summary>
    /// Update reads replay from buttons[0], so buttons needs at least one element and that element
    /// needs a Button.
    /// </summary>
    void Start()
    {
        // debug
        if (debug)
        {
            ShowTutorial(testType);
        }

        // assign replay button
        replay = buttons[0].GetComponent<Button>();

    }

    /// <summary>
    /// The game UI is paused first. player is kept only to decide, on close, whether player control
    /// must be released.
    /// </summary>
    public void ShowTutorial(TutorialType type, PlayerController player = null)
    {
        if (GameUIController.instance)
        {
            GameUIController.instance.Pause();
        }
        
        this.player = player;
        Init(type);
    }

    /// <summary>
    /// Close out this Tutorial and cleanup / release player if necessary
    /// </summary>
    public void CloseTutorial()
    {
        // fade screen back to play
        StartCoroutine(AnimationUtils.FadeToBlack(0.5f, fade, this));

        // Resume pairs with the Pause in ShowTutorial.
        if (GameUIController.instance)
        {
            GameUIController.instance.Resume();
        }

        // toggle stop only on player 
        if(player != null)
        {
            // The toggle goes to PlayerController.instance; the stored player only decides whether
            // it happens.
            PlayerController.instance.ToggleStop();
        }

        // destroy
        Destroy(this.gameObject);
    }

    public void ReplayTutorial()
    {
        // StartTutorial ignores calls while its tweens run, so repeated presses do not stack.
        tutorial.StartTutorial();
    }

    /// <summary>
    /// reposition ui elements for tweens based on selected tutorial
    /// </summary>
    /// <param name="panel"></param>
    private void CopyDataFromPanel(GameObject panel)
    {
        // The panel must carry a TutorialObject. Its panels and targets become this controller's
        // tween targets.
        tutorial = panel.GetComponent<TutorialObject>();
        characterImagePanel = tutorial.characterImagePanel;
        titlePanel = tutorial.titlePanel;
        titleTarget = tutorial.titleTarget;
        characterImageTarget = tutorial.characterImageTarget;
    }

    // selete tutorial panel, copy coords from Editor to Tween Coords
    private void Init(TutorialType type)
    {
        // A type with no case copies nothing, and TweenInitial then uses whatever panels were set
        // before, or none on a first call.
        switch (type)
        {
            case TutorialType.Attack:
                CopyDataFromPanel(attackPanel);
                attackPanel.SetActive(true);
                break;
            case TutorialType.Dash:
                CopyDataFromPanel(dashPanel);
                dashPanel.SetActive(true);
                break;
            case TutorialType.Float:
                CopyDataFromPanel(floatPanel);
                floatPanel.SetActive(true);
                break;
            case TutorialType.Jump:
                CopyDataFromPanel(jumpPanel);
                jumpPanel.SetActive(true);
                break;
            case TutorialType.Slow:
                CopyDataFromPanel(slowPanel);
                slowPanel.SetActive(true);
                break;
            default:
                // nothing
                break;
        }

        // tween to start 
        StartCoroutine(TweenInitial(type));
    }

    // coroutine version
    private IEnumerator TweenInitial(TutorialType type)
    {
        // wait for screen to fade in 
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(0.5f));

        // tween move the lines first
        LeanTween.move(vLine, vLineTarget, vLineSpeed).setIgnoreTimeScale(true);
        // Real-time waits and setIgnoreTimeScale keep this sequence moving whatever Time.timeScale
        // is.
        LeanTween.move(hLine, hLineTarget, hLineSpeed).setIgnoreTimeScale(true);

        // wait for lines to get out of way
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(0.1f));

        // tween move title and character panels
        LeanTween.move(titlePanel, titleTarget, titlePanelSpeed).setIgnoreTimeScale(true);
        LeanTween.move(characterImagePanel, characterImageTarget, characterImageSpeed).setIgnoreTimeScale(true);

        // Timeline: a 0.5 s fade, the lines, a 0.1 s pause, the panels, then 0.5 s more. The
        // tutorial starts about 1.1 s of real time after Init.
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(0.5f));

        // start tutorial
        tutorial.StartTutorial();

        // enable all buttons
        foreach (GameObject btn in buttons)
        {
            // Buttons appear only after tutorial is set, so replay cannot act on a null tutorial.
            btn.SetActive(true);
        }
        
    }

    void Update()
    {
        // tutorial stays null until a panel is chosen. Replay stays disabled while the tutorial's
        // tweens run.
        if (tutorial)
        {
            // turn replay button off when tutorial playing
            replay.interactable = !tutorial.tweening;
        }
   }
}
