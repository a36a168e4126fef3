/*
 * Exposes a single public method that loads the MainMenu scene.
 */
using UnityEngine;

public class LoadMainMenu : MonoBehaviour {
	public void GotoMain() {
		Application.LoadLevel ("MainMenu");
	}
}
