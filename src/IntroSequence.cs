/*
 * Plays the intro cutscene as a chain of coroutines, Intro then Frame1, Frame234, Frame56, Frame7,
 * Frame8 and Frame9, each started by the previous one after its tweens, particles and waits.
 * Between scenes a FadeOutIn is started, and half a second later the old entry of frames is hidden
 * and the next one shown, with bg swapped where needed. A first tap shows a skip prompt for two
 * seconds, and a second tap inside that window stops all coroutines and fades out early. Both
 * endings call LoadNextLevel, which clears the current level, unlocks the next and loads it or the
 * main menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class IntroSequence : MonoBehaviour {
    public Sprite[] bgSprites;
    public Sprite[] jd_head_sprites;

    /// <summary>
    /// Indexed 0 to 5 by the scene coroutines, so it needs at least six entries; bgSprites is read
    /// up to index 3 and jd_head_sprites up to index 2.
    /// </summary>
    public GameObject[] frames;

    public Image bg;
    public RectTransform fade;

    /**
     * Frame 1 
     **/

    public RectTransform frame_1_left_pillar;
    public RectTransform frame_1_right_pillar;
    public RectTransform frame_1_jd;
    public RectTransform frame_1_mist;
    public Color jd_targetColor;

    /**
     * Frame 3 
     **/

    public RectTransform frame_3_portrait;

    /**
     * Frame 4 
     **/

    public Image frame_2_head;
    public ParticleSystem lightbeamParticles;

    /**
     * Frame 5
     **/
    public ParticleSystem leParticles;
    public ParticleSystem reParticles;

    /**
     * Frame 6
     **/

    public RectTransform frame_6_jd;
    public RectTransform frame_6_wing_broken;
    public RectTransform frame_6_wing_shoulder;
    public RectTransform frame_6_bone_wing;
    public RectTransform frame_6_bone_shoulder;
    public RectTransform frame_6_portrait;
    public ParticleSystem frame_6_bone_particles;

    /**
     * Frame 7
     **/
    public RectTransform frame_7_shadow;
    public ParticleSystem streakParticles;
 
    /**
     * Frame 9 
     **/
    public Image frame_9_head;
    public RectTransform frame_9_portrait;

    /**
     * Skip
     **/
    public GameObject skipText;

    /// <summary>
    /// This is 0 until a tap shows the skip prompt and 1 while the prompt is visible; ShowSkipText
    /// sets it back to 0 after two seconds.
    /// </summary>
    private int timesTouched;

	// Use this for initialization
	void Start () {
        StartCoroutine("Intro");
    }

    void Update() {
        if(Input.touchCount == 1) { 
            if(Input.GetTouch(0).phase == TouchPhase.Began && timesTouched == 0) {
                timesTouched = 1;

                StartCoroutine("ShowSkipText");
            }
            else if(Input.GetTouch(0).phase == TouchPhase.Began && timesTouched == 1) {
                // Halts whichever frame coroutine is running, along with ShowSkipText, before the
                // skip fade starts.
                StopAllCoroutines();
                StartCoroutine("SkipAnim");
            }
        }

        // Debugging
        if (Input.GetKeyDown(KeyCode.Space)) {
            // Unlike the second tap, this leaves the running frame coroutine going.
            StartCoroutine("SkipAnim");
        }
    }

    IEnumerator ShowSkipText() {
        skipText.SetActive(true);
        yield return new WaitForSeconds(2f);
        timesTouched = 0;
        skipText.SetActive(false);
    }

    IEnumerator SkipAnim() {
        skipText.SetActive(false);

        StartCoroutine(AnimationUtils.FadeToBlack(0.5f, fade));
        // Waits out the 0.5 s fade before leaving the scene.
        yield return new WaitForSeconds(0.5f);

        LoadNextLevel();
    }

    IEnumerator Intro() {
        StartCoroutine(AnimationUtils.FadeFromBlack(1f, fade));
        yield return new WaitForSeconds(0.8f);

        StartCoroutine("Frame1");
    }

    IEnumerator Frame1() {
        LeanTween.scale(frame_1_left_pillar, new Vector3(1.5f, 1.5f, 1.5f), 3);
        // The negative x scale keeps the right pillar mirrored while it grows, and the two pillars
        // slide 350 units apart.
        LeanTween.scale(frame_1_right_pillar, new Vector3(-1.5f, 1.5f, 1.5f), 3);
        LeanTween.move(frame_1_left_pillar, frame_1_left_pillar.anchoredPosition + new Vector2(-350f, 0), 3);
        LeanTween.move(frame_1_right_pillar, frame_1_right_pillar.anchoredPosition + new Vector2(350f, 0), 3);
        LeanTween.color(frame_1_jd, jd_targetColor, 3);
        LeanTween.scale(frame_1_jd, new Vector3(1.5f, 1.5f, 1.5f), 3);
        LeanTween.scale(frame_1_mist, new Vector3(1.5f, 1.5f, 1.5f), 3);
        LeanTween.move(frame_1_jd, frame_1_jd.anchoredPosition + new Vector2(0, -145f), 3);
        LeanTween.move(frame_1_mist, frame_1_mist.anchoredPosition + new Vector2(0, -145f), 3);
        yield return new WaitForSeconds(3f);

        StartCoroutine(AnimationUtils.FadeOutIn(1f, fade));
        // Half of the one-second FadeOutIn passes before the frames are swapped.
        yield return new WaitForSeconds(0.5f);

        frames[0].SetActive(false);
        frames[1].SetActive(true);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("Frame234");
    }

    IEnumerator Frame234() {
        lightbeamParticles.Play();
        yield return new WaitForSeconds(2f);
        AnimationUtils.FadeBatchIn(frame_3_portrait, 1.5f);
        yield return new WaitForSeconds(3f);

        frame_2_head.sprite = jd_head_sprites[1];
        yield return new WaitForSeconds(1.5f);

        StartCoroutine(AnimationUtils.FadeOutIn(1f, fade));
        yield return new WaitForSeconds(0.5f);

        frames[1].SetActive(false);
        frames[2].SetActive(true);

        // These two keep playing through Frame56, where they are stopped and then cleared once the
        // next fade has run for half a second.
        leParticles.Play();
        reParticles.Play();


        yield return new WaitForSeconds(0.5f);
        StartCoroutine("Frame56");
    }


    IEnumerator Frame56() {
        StartCoroutine(AnimationUtils.Shake(frame_6_jd, 4f, 0.2f, 0.5f));
        yield return new WaitForSeconds(1f);
        AnimationUtils.FadeBatchIn(frame_6_portrait, 1.5f);
        yield return new WaitForSeconds(1.5f);
        StartCoroutine(AnimationUtils.Shake(frame_6_wing_broken, 1.5f, 0.2f, 0.5f));
        yield return new WaitForSeconds(1.5f);

        LeanTween.rotate(frame_6_bone_wing, -20, 3);
        LeanTween.move(frame_6_bone_wing, frame_6_bone_wing.anchoredPosition + new Vector2(-25, 50), 3);
        frame_6_bone_particles.Play();

        yield return new WaitForSeconds(3f);
        leParticles.Stop();
        reParticles.Stop();

        StartCoroutine(AnimationUtils.FadeOutIn(1f, fade));
        yield return new WaitForSeconds(0.5f);
        leParticles.Clear();
        reParticles.Clear();

        frames[2].SetActive(false);
        frames[3].SetActive(true);

        bg.sprite = bgSprites[1];
        lightbeamParticles.Stop();
        lightbeamParticles.Clear();
        streakParticles.Play();

        yield return new WaitForSeconds(0.5f);
        StartCoroutine("Frame7");
    }

    IEnumerator Frame7() {
        // Moves the shadow by three times its own y, negated: starting at y 100, it ends at y -200
        // after 0.75 s.
        LeanTween.move(frame_7_shadow, frame_7_shadow.anchoredPosition + new Vector2(0f, -frame_7_shadow.anchoredPosition.y * 3), 0.75f);
        yield return new WaitForSeconds(1.1f);

        StartCoroutine(AnimationUtils.FadeOutIn(1f, fade));
        yield return new WaitForSeconds(0.5f);

        frames[3].SetActive(false);
        frames[4].SetActive(true);

        bg.sprite = bgSprites[2];
        streakParticles.Stop();
        streakParticles.Clear();

        yield return new WaitForSeconds(0.5f);
        StartCoroutine("Frame8");
    }

    IEnumerator Frame8() {
        yield return new WaitForSeconds(1.5f);

        StartCoroutine(AnimationUtils.FadeOutIn(1f, fade));
        yield return new WaitForSeconds(0.5f);

        frames[4].SetActive(false);
        frames[5].SetActive(true);

        bg.sprite = bgSprites[3];

        yield return new WaitForSeconds(0.5f);
        StartCoroutine("Frame9");
    }

    IEnumerator Frame9() {
        yield return new WaitForSeconds(1.5f);
        frame_9_head.sprite = jd_head_sprites[2];
        yield return new WaitForSeconds(1.5f);
        // LoadNextLevel is called straight after the fade starts, without waiting for it to
        // finish.
        StartCoroutine(AnimationUtils.FadeToBlack(1f, fade));
        LoadNextLevel();
    }

    private void LoadNextLevel() {
        int world = GameManager.Instance.CurrentLevel.World;
        int level = GameManager.Instance.CurrentLevel.Level;
        // Records the cutscene as cleared with zero for the last three arguments, then unlocks
        // whatever GameManager reports as the next level.
        GameManager.Instance.LevelCleared(world, level, 0, 0, 0);

        GameManager.Instance.UnlockLevel(GameManager.Instance.NextLevel.World, GameManager.Instance.NextLevel.Level);

        // With lives left, the next level becomes current and loads through the loading screen;
        // otherwise the player goes to the main menu.
        if (GameManager.Instance.GetLives() > 0) {
            GameManager.Instance.SetCurrentLevel(GameManager.Instance.NextLevel.World, GameManager.Instance.NextLevel.Level);
            Application.LoadLevel("LoadingScreen");
        }
        else {
            Application.LoadLevel("MainMenu");
        }   
    }
}
