/*
 * Backs the level-complete screen: it fills in the level name, souls and currency, and handles the
 * next, map and retry buttons. Each button plays the parent AudioSource's clip; a coroutine then
 * fades to black over half a second, waits the same time and loads a scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class LevelEnd : MonoBehaviour {
	public RectTransform fade;

	public Text souls;
	public Text currency;
	public Text name;

    public GameObject thumbsUpShot;
	
	private AudioSource audio;

	// Use this for initialization
	void Awake () {
		audio = GetComponentInParent<AudioSource>();
	}
	
	public void setLevelStats(int souls, int currency) {
		name.text = GameManager.Instance.CurrentLevel.LevelName;
		// Shown as collected over the level's maximum, e.g. "3/5"; the parameters shadow the
		// fields, so the fields are reached through this.
		this.souls.text = souls.ToString() + "/" + GameManager.Instance.CurrentLevel.MaxSouls;
		this.currency.text = currency.ToString();
    }

	public void LoadNextScene() {
        audio.PlayOneShot (audio.clip);
		if (GameManager.Instance.GetLives() > 0) {
			StartCoroutine("LoadNextSeq");
		}
		else {
			// With no lives left, the next button falls back to the map sequence.
			StartCoroutine("LoadMapSeq");
		}
	}

	public void LoadMapScene() {
		audio.PlayOneShot (audio.clip);
		StartCoroutine("LoadMapSeq");
	}

	public void Retry() {
		audio.PlayOneShot (audio.clip);
		StartCoroutine("RetrySeq");
	}
	
	IEnumerator RetrySeq() {
        StartCoroutine(AnimationUtils.FadeToBlack(0.5f, fade, this));
        yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(0.5f));
		Application.LoadLevel("LoadingScreen");
	} 
	
	IEnumerator LoadMapSeq() {
		StartCoroutine(AnimationUtils.FadeToBlack(0.5f, fade, this));
		yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(0.5f));
		Application.LoadLevel("MainMenu");
	}

	IEnumerator LoadNextSeq() {
		StartCoroutine(AnimationUtils.FadeToBlack(0.5f, fade, this));
		yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(0.5f));



		// When there is no next level, the final level shows thumbsUpShot and stays in this scene,
		// and any other level goes to the main menu.
		if (GameManager.Instance.NextLevel == null) {
			if(GameManager.Instance.CurrentLevel.ID == "1_40_Final_Delusion") {
                thumbsUpShot.SetActive(true);
            }
			else {
				Application.LoadLevel("MainMenu");
			}
		}
		else {
			GameManager.Instance.SetCurrentLevel(GameManager.Instance.NextLevel.World, GameManager.Instance.NextLevel.Level);
        	Application.LoadLevel("LoadingScreen");
		}
        
	}
}
