/*
 * Gives a set of buttons radio-style sprites: Activate shows sprite 0 on this button and sprite 1
 * on every listed other button, so buttonSprites needs two entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlipButtonSprite : MonoBehaviour {

	public Sprite[] buttonSprites;
	public FlipButtonSprite[] otherButtons;

	private Image buttonImg;

	// Use this for initialization
	void Start () {
		buttonImg = GetComponent<Image> ();
	}
	
	public void Activate () {
		buttonImg.sprite = buttonSprites [0];
		foreach (FlipButtonSprite other in otherButtons) {
			other.Deactivate ();
		}
	}

	public void Deactivate () {
		buttonImg.sprite = buttonSprites [1];
	}
}
