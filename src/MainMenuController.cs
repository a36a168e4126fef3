/*
 * Controls the main menu. It reveals the level map with a mask-and-burn animation, slides the info
 * and settings panels, shows tutorials, credits and a quit prompt, and keeps an out-of-lives
 * effect in step with GameManager's life count. The sequencePlaying flag blocks ShowMap and the
 * Escape key while the map reveal runs, and mapVisible decides whether Escape returns from the map
 * or asks to quit. Prompts and panels are dimmed with the shared fade, started by FadeOut and
 * undone by FadeIn.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    public RectTransform fade;

    public GameObject maskObject;
    public GameObject burnObject;
    public GameObject mapCanvas;
    public GameObject buttonPanel;
    public GameObject bottomPanel;
    public GameObject mapImage;
    public GameObject playButton;
    public GameObject logo;
    public GameObject creditsPanel;
    public GameObject levelInfo;
    public GameObject tutorialPanel;
    public GameObject tutorialUI;

    public RawImage bgImage;

    /// <summary>
    /// settingsVisible and infoVisible record whether each panel is open, and they pick the
    /// rotation and slide direction on the next tap.
    /// </summary>
    public bool settingsVisible;
    public bool infoVisible;
    public RectTransform infoMask;
    public RectTransform settingsMask;

    public GameObject miscButton;
    public GameObject backButton;
    public GameObject quitConfirmation;
    public GameObject fireballSelection;

    public Sprite defaultMask;
    public Sprite defaultBurn;

    private bool sequencePlaying;
    public BatchTweener buttonPanelTweener;
	
	private AudioSource audio;
	public AudioClip burnClip;

    public Image attackBackground;
    public Image attackHero;
    public Text attackText;

    public GameObject outOfLivesText;
    public GameObject outOfLivesEffect;

    bool mapVisible;

    private void outOfLivesCheck()
    {
        if (GameManager.Instance.GetLives() <= 0) 
            outOfLivesEffect.SetActive(true);
        else
            outOfLivesEffect.SetActive(false);

        // Re-schedules itself, so after the first call from Start the effect is refreshed once per
        // second.
        Invoke("outOfLivesCheck", 1f);
    }

    public void Reset()
    {
        // Reloads the scene at build index 0.
        Application.LoadLevel(0);
    }

    void Awake()
    {
        audio = GetComponent<AudioSource>();
    }

    void Start()
    {
        GameManager.Instance.Pause(false);
        // The intro flags are turned back on every time the menu starts.
        GameManager.Instance.PlayFrogIntro = true;
        GameManager.Instance.PlayHandIntro = true;
        GameManager.Instance.PlayGolemIntro = true;

        outOfLivesCheck();
    }

    void Update()
    {
        // Back is ignored while the shop is open or the map is being revealed; otherwise it leaves the
        // map, or asks to quit.
        if (Input.GetKeyDown(KeyCode.Escape) && !GameManager.Instance.Shop && !sequencePlaying)
        {
            if (mapVisible)
            {
                BackToMenu();
            }
            else
            {
                ShowQuitConfirmation();
            }
        }
    }

    private void ShowQuitConfirmation()
    {
        FadeOut();
        quitConfirmation.SetActive(true);
    }

    public void HideQuitConfirmation()
    {
        quitConfirmation.SetActive(false);
        FadeIn();
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void ResetData()
    {
        GameManager.Instance.ResetUserData();
    }

    public void ShowMap()
    {
        if (!sequencePlaying)
        {
            StartCoroutine("MaskSequence");
            mapVisible = true;
        }
    }

    public void RotateInfoButton(RectTransform rt)
    {
        audio.PlayOneShot (audio.clip);
        if (!infoVisible)
        {
            // A tap while the button is still rotating is ignored, which leaves the flag
            // unchanged.
            if (!LeanTween.isTweening(rt.gameObject))
            {
                LeanTween.rotate(rt, 180, 0.5f);
                // ShowMask receives the state from before the toggle: closed slides the mask up
                // 382 units, and open slides it back down.
                ShowMask(infoMask, infoVisible);
                infoVisible = true;
            }
        }
        else
        {
            if (!LeanTween.isTweening(rt.gameObject))
            {
                LeanTween.rotate(rt, -180, 0.5f);
                ShowMask(infoMask, infoVisible);
                infoVisible = false;
            }
        }
    }

    public void RotateSettingsButton(RectTransform rt)
    {
        if (!settingsVisible)
        {
            if (!LeanTween.isTweening(rt.gameObject))
            {
                LeanTween.rotate(rt, 180, 0.5f);
                ShowMask(settingsMask, settingsVisible);
                settingsVisible = true;
            }
        }
        else
        {
            if (!LeanTween.isTweening(rt.gameObject))
            {
                LeanTween.rotate(rt, -180, 0.5f);
                ShowMask(settingsMask, settingsVisible);
                settingsVisible = false;
            }
        }
    }

    private void ShowMask(RectTransform rt, bool visible)
    {
        if (visible)
        {
            if (!LeanTween.isTweening(rt.gameObject))
            {
                // Each move is exactly 382 units from the current position, so opening and closing
                // cancel out.
                LeanTween.move(rt, rt.anchoredPosition + new Vector2(0, -382), 0.5f);
            }
        }
        else
        {
            if (!LeanTween.isTweening(rt.gameObject))
            {
                LeanTween.move(rt, rt.anchoredPosition + new Vector2(0, 382), 0.5f);
            }
        }
    }
    /// <summary>
    /// Undoes MaskSequence's changes and restores the default mask and burn sprites; the images of
    /// buttonPanelTweener's tweens get full opacity again.
    /// </summary>
    public void BackToMenu()
    {
        maskObject.GetComponent<Image>().sprite = defaultMask;
        burnObject.GetComponent<Image>().sprite = defaultBurn;
        maskObject.SetActive(false);
        bottomPanel.SetActive(false);
        playButton.SetActive(true);
        logo.SetActive(true);
        miscButton.SetActive(true);
        backButton.SetActive(false);
        fireballSelection.SetActive(false);
        levelInfo.SetActive(false);
		audio.PlayOneShot (audio.clip);

        foreach (TweenOnPlay tween in buttonPanelTweener.tweens)
        {
            Image image = tween.GetComponent<Image>();
            Color color = image.color;
            color.a = 1f;
            image.color = color;
        }

        mapVisible = false;
    }

    IEnumerator MaskSequence()
    {
        // Held true for the one-second reveal, so ShowMap and Escape are ignored until it ends.
        sequencePlaying = true;
        maskObject.SetActive(true);
        burnObject.SetActive(true);
        maskObject.GetComponent<Animator>().SetTrigger("Play");
        burnObject.GetComponent<Animator>().SetTrigger("Play");
		audio.PlayOneShot (burnClip);

        yield return new WaitForSeconds(1f);
        burnObject.SetActive(false);
        bottomPanel.SetActive(true);
        playButton.SetActive(false);
        miscButton.SetActive(false);
        backButton.SetActive(true);
        logo.SetActive(false);

        // The fireball choice is only offered once the special weapon is unlocked.
        if (GameManager.Instance.SpecialWeaponUnlocked)
        {
            fireballSelection.SetActive(true);
        }

        sequencePlaying = false;
    }

    public void ToggleCredits(bool state)
    {
		audio.PlayOneShot (audio.clip);
        creditsPanel.SetActive(state);
    }

    public void ShowTutorials()
    {
		audio.PlayOneShot (audio.clip);
        FadeOut();
        tutorialPanel.SetActive(true);
        // The attack entry is drawn dimmed unless the player has fireballs.
        ShowAttackTutorial(GameManager.Instance.PlayerHasFireBalls);
    }

    public void ShowAttackTutorial(bool show)
    {
        if (show)
        {
            attackBackground.color = new Color(1f, 1f, 1f, 1f);
            attackHero.color = new Color(1f, 1f, 1f, 1f);
            attackText.color = new Color(attackText.color.r, attackText.color.g, attackText.color.b, 1f);
        }
        else
        {
            // Half alpha dims the attack entry; in this case ShowTutorial(1) also returns without
            // doing anything.
            attackBackground.color = new Color(1f, 1f, 1f, 0.5f);
            attackHero.color = new Color(1f, 1f, 1f, 0.5f);
            attackText.color = new Color(attackText.color.r, attackText.color.g, attackText.color.b, 0.5f);
        }
    }

    public void HideTutorials()
    {	
		audio.PlayOneShot (audio.clip);
        FadeIn();
        tutorialPanel.SetActive(false);
    }
 
    public void FadeOut() {
        // FadeOut takes 0.5 s to reach black; FadeIn clears it over 0.3 s.
        StartCoroutine(AnimationUtils.FadeToBlack(0.5f, fade, this));
    }

	void FadeIn() {
        StartCoroutine(AnimationUtils.FadeFromBlack(0.3f, fade, this));
    }

    public void ShowTutorial(int tutorialNumber)
    {
        TutorialType type;
        // 1 is Attack and needs fireballs, 2 is Dash, 3 is Float and 4 is Jump; any other number,
        // including 0, opens Slow.
        switch (tutorialNumber)
        {
            case 1:
                if (!GameManager.Instance.PlayerHasFireBalls) return;
                else type = TutorialType.Attack;
                break;
            case 2:
                type = TutorialType.Dash;
                break;
            case 3:
                type = TutorialType.Float;
                break;
            case 4:
                type = TutorialType.Jump;
                break;
            default:
                type = TutorialType.Slow;
                break;
        }

        // Each call instantiates a new copy of tutorialUI and hands it the chosen type, with null
        // as the second argument.
        GameObject uiClone = Instantiate(tutorialUI) as GameObject;
        TutorialController ui = uiClone.GetComponent<TutorialController>();
        ui.ShowTutorial(type, null);
    }
}
