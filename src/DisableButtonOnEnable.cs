/*
 * Each time it is enabled, the button is made non-interactable while lives are unlimited.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisableButtonOnEnable : MonoBehaviour {

	void OnEnable()
	{
		GetComponent<Button>().interactable = !GameManager.Instance.UnlimitedLives;
	}
}
