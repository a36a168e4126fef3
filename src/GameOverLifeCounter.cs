using UnityEngine;
using UnityEngine.UI;

//used to display life count on screen when game over is active
public class GameOverLifeCounter : MonoBehaviour {

	private Text txt;

	void OnEnable () {
		// A Text component on the same object is required. It is looked up on each enable.
		txt = GetComponent<Text> ();
	}
	
	void Update () {
		// Polled every frame, so the display follows changes to lives or to the unlimited-lives
		// flag.
		if (GameManager.Instance.UnlimitedLives) {
				txt.text = "Unlimited";
		} else {
			txt.text = GameManager.Instance.GetLives().ToString();
		}
	}
}
