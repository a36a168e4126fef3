using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Script controlling the ending cut scene animations.
/// </summary>
public class EndingSequence : MonoBehaviour {

	/// <summary>
	/// The frames shown during the scene sequence.
	/// 0 - Frame 1.
	/// 1 - Frame 2 and Frame 3.
	/// 2 - Frame 4.
	/// 3 - Frame 5.
	/// 4 - Frame 6.
	/// 5 - Frame 7.
	/// </summary>
	public GameObject[] 	frames;

	/// <summary> The background fade out and in panel. </summary>
	public Image 			background;

	/// <summary>The fade out and in panel. </summary>
	public RectTransform 	fade;

	/// <summary>The eye particles. </summary>
	public ParticleSystem 	eyeParticles;

	/// <summary>The hand particles. </summary>
	public ParticleSystem 	handParticles;

	/// <summary>The frame 2 background. </summary>
	public RectTransform	sky2;

	/// <summary>The frame 3 chain panel window. </summary>
	public RectTransform 	chainWindow;
	
	/// <summary>The frame 3 chain panel. </summary>
	public RectTransform 	chainPanel;

	/// <summary>The jacks hand arm grabbing the chain. </summary>
	public RectTransform	jdHand;
	
	/// <summary>The frame 4 background. </summary>
	public RectTransform	sky4;

	/// <summary>The frame 4 fall dust. </summary>
	public ParticleSystem	cliff4Dust;
	
	/// <summary>The frame 5 background. </summary>
	public RectTransform	sky5;
	
	/// <summary>The frame 6 background. </summary>
	public RectTransform	sky6;

	/// <summary>The frame 6 door particles. </summary>
	public ParticleSystem 	doorParticles;

	/// <summary> The TBC text at the end. </summary>
	public RectTransform	tbcText;

	/// <summary>Skip animation button. </summary>
	public GameObject 		skipText;

	/// <summary>How many times the user has touched the screen.</summary>
	private int 			timesTouched;

	/// <summary>
	/// This unpauses the game so that the timed waits below run.
	/// </summary>
	void Start()
	{
		GameManager.Instance.Pause (false);
		StartCoroutine ("Ending");
	}

	void Update()
	{
		// The first tap shows the skip hint for 2 seconds. A second tap inside that window stops
		// every sequence coroutine and skips.
		if(Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began && timesTouched == 0)
			{
				timesTouched = 1;
				StartCoroutine("ShowSkipText");
			}
			else if (Input.GetTouch(0).phase == TouchPhase.Began && timesTouched == 1)
			{
				// StopAllCoroutines also stops the ShowSkipText timer.
				StopAllCoroutines();
				StartCoroutine("SkipAnim");
			}
		}
	}

	IEnumerator ShowSkipText()
	{
		skipText.SetActive(true);
		yield return new WaitForSeconds(2f);
		timesTouched = 0;
		skipText.SetActive(false);
	}

	IEnumerator SkipAnim()
	{
		skipText.SetActive(false);
		StartCoroutine(AnimationUtils.FadeToBlack(0.5f, fade, null));
		yield return new WaitForSeconds(0.5f);
		
		//Return to main menu
		Application.LoadLevel("MainMenu");
	}
	
	IEnumerator Ending()
	{
		eyeParticles.Play ();
		handParticles.Play ();
		
		StartCoroutine (AnimationUtils.FadeFromBlack (3f, fade, null));
		yield return new WaitForSeconds (3f);
		// Each frame coroutine starts the next one by name, so StopAllCoroutines ends the whole
		// chain.
		StartCoroutine ("Frame1");
	}

	IEnumerator Frame1()
	{
		eyeParticles.Stop ();
		handParticles.Stop ();

		yield return new WaitForSeconds (3.5f);
		StartCoroutine (AnimationUtils.FadeOutIn (1f, fade, null));
		// This waits half of the 1-second fade, so the frames swap while the screen is covered.
		yield return new WaitForSeconds (0.5f);
		
		eyeParticles.Clear ();
		handParticles.Clear ();
		
		frames [0].SetActive (false);
		frames [1].SetActive (true);
		yield return new WaitForSeconds (0.5f);
		
		StartCoroutine ("Frame23");
	}

	IEnumerator Frame23()
	{
		LeanTween.rotateAround(sky2, Vector3.forward, 12.5f, 4.5f);

		yield return new WaitForSeconds (1.5f);
		// FadeBatchIn is called without StartCoroutine.
		AnimationUtils.FadeBatchIn (chainWindow, 0.5f);
		LeanTween.move (jdHand, jdHand.anchoredPosition + new Vector2(0, 150), 0.5f);

		yield return new WaitForSeconds (0.2f);
		StartCoroutine(AnimationUtils.Shake(chainPanel, 2f, 0.6f, 0.6f));
		LeanTween.move (chainPanel, chainPanel.anchoredPosition + new Vector2(0, 551), 0.5f);

		yield return new WaitForSeconds (2f);
		StartCoroutine (AnimationUtils.FadeOutIn (1f, fade, null));
		yield return new WaitForSeconds (0.5f);
		
		frames [1].SetActive (false);
		frames [2].SetActive (true);
		yield return new WaitForSeconds (0.5f);
		
		StartCoroutine ("Frame4");
	}

	IEnumerator Frame4()
	{
		LeanTween.rotateAround(sky4, Vector3.forward, 7.5f, 3f);
		cliff4Dust.Play();
		
		yield return new WaitForSeconds (2f);
		
		cliff4Dust.Stop();
		StartCoroutine (AnimationUtils.FadeOutIn (1f, fade, null));
		yield return new WaitForSeconds (0.5f);
		
		cliff4Dust.Clear();
		frames [2].SetActive (false);
		frames [3].SetActive (true);
		yield return new WaitForSeconds (0.5f);
		
		StartCoroutine ("Frame5");
	}

	IEnumerator Frame5()
	{
		LeanTween.rotateAround(sky5, Vector3.back, 6f, 3.5f);
		yield return new WaitForSeconds (2.5f);
		
		StartCoroutine (AnimationUtils.FadeOutIn (1f, fade, null));
		yield return new WaitForSeconds (0.5f);
		
		frames [3].SetActive (false);
		frames [4].SetActive (true);
		yield return new WaitForSeconds (0.5f);
		
		StartCoroutine ("Frame6");
	}

	IEnumerator Frame6()
	{
		LeanTween.rotateAround(sky6, Vector3.forward, 25f, 6f);
		doorParticles.Play();
		yield return new WaitForSeconds (2.5f);
		
		StartCoroutine (AnimationUtils.FadeToBlack (1f, fade, null));
		yield return new WaitForSeconds (1f);
		
		frames [4].SetActive (false);
		frames [5].SetActive (true);
		StartCoroutine ("Frame7");
	}

	IEnumerator Frame7()
	{
		LeanTween.textAlpha (tbcText, 1f, 1f).setEase (LeanTweenType.easeInCirc);
		yield return new WaitForSeconds (3.5f);

		//Store progress
		int world = GameManager.Instance.CurrentLevel.World;
		int level = GameManager.Instance.CurrentLevel.Level;
		GameManager.Instance.LevelCleared(world, level, 0, 0, 0);
		
		StartCoroutine (AnimationUtils.FadeToBlack (0.5f, fade, null));
		yield return new WaitForSeconds (0.5f);
		
		//Return to main menu
		Application.LoadLevel("MainMenu");
	}
}
