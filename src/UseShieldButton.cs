/*
 * Drives a dialog that spends a stored shield scroll or, when none is left, opens a purchase
 * window. Counts and currency are read from GameManager each time the dialog is enabled and again
 * on each button press.
 */
using UnityEngine;

public class UseShieldButton : MonoBehaviour {

	public GameObject buyShieldWindow;
	public UnityEngine.UI.Text title;
	private AudioSource audio;

	void Awake()
	{
		audio = GetComponentInParent<AudioSource> ();
	}

	void OnEnable()
	{
		// With no scroll and less than 10000 currency, the dialog switches itself off as soon as
		// it is enabled.
		if (GameManager.Instance.GetCurrency () < 10000 && GameManager.Instance.ShieldCount<=0) {
			this.gameObject.SetActive(false);		
		}

		// The title is still set after a self-deactivation, so it is already correct the next time
		// the dialog opens.
		if (GameManager.Instance.ShieldCount > 0) {
			title.text = "Use Divine Shield scroll?";
		} else {
			title.text = "Buy Divine Shield scroll?";
		}
	}

	public void UseShield()
	{
		// The click sound plays on both branches, before the count is checked.
		audio.PlayOneShot (audio.clip);
		if (GameManager.Instance.ShieldCount > 0) {
			GameManager.Instance.ReduceShieldCount();
			// The count is reduced before the shield flag is set, and the dialog closes only on
			// this branch.
			GameManager.Instance.ShieldOn = true;
			this.gameObject.SetActive(false);
		} else {
			buyShieldWindow.SetActive(true);
		}
	}

	public void Close()
	{
		audio.PlayOneShot (audio.clip);
		this.gameObject.SetActive(false);
	}
}
