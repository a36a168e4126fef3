/*
 * On each enable, shows the life timer only while lives are below MaxLivesWithTime.
 */
using UnityEngine;

public class ToggleLifeTimer : MonoBehaviour {

	public GameObject lifeTimer;

	void OnEnable() {
		if (GameManager.Instance.GetLives () < GameManager.Instance.MaxLivesWithTime)
			lifeTimer.SetActive (true);
		else
			lifeTimer.SetActive (false);
	}
}
