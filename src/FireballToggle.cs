/*
 * Keeps a Fire or Frost toggle in step with GameManager's PlayerHasFrostBalls: Fire shows the flag
 * inverted, and ToggleBalls sets the flag by type, not by value.
 */
using UnityEngine;
using UnityEngine.UI;

public class FireballToggle : MonoBehaviour {

	private Toggle toggle;

	public FireballType type;

	void Start () {
		toggle = GetComponent<Toggle> ();
		if (type == FireballType.Fire) toggle.isOn = !GameManager.Instance.PlayerHasFrostBalls;
		else toggle.isOn = GameManager.Instance.PlayerHasFrostBalls;
	}

	public void ToggleBalls (bool value) {
		if (type == FireballType.Fire) GameManager.Instance.PlayerHasFrostBalls = false;
		else GameManager.Instance.PlayerHasFrostBalls = true;
	}

}
