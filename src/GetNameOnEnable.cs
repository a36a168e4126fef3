/*
 * Each time the object is enabled, shows the current level's name.
 */
using UnityEngine;
using UnityEngine.UI;


public class GetNameOnEnable : MonoBehaviour {
    public Text txt;

	void OnEnable () {
        txt.text = GameManager.Instance.CurrentLevel.LevelName;
    }
}
