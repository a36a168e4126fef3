using UnityEngine;

/// <summary>
/// Script for setting the camera's orthographic size to half the screen height.
/// </summary>
public class CameraSizeController : MonoBehaviour {

	void Awake()
	{
		// With one world unit per pixel, a screen 720 pixels tall gives a size of 360.
		Camera.main.orthographicSize = Screen.height / 2f;
	}
}
