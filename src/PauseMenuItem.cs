using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Refreshes one pause-menu label every frame with the current currency, lives or shield count from
/// GameManager, chosen by its type. Lives show as "Unlimited" when that mode is on.
/// </summary>
public class PauseMenuItem : MonoBehaviour {
	public enum Type {
		Curr,
		Lives,
		Shields
	}	
	public Text infoText;
	public Type type;
	void Update () {
		switch(type) {
			case Type.Curr:
				infoText.text = GameManager.Instance.GetCurrency().ToString();
				break;
			case Type.Lives:
                if (GameManager.Instance.UnlimitedLives)
                {
                    infoText.text = "Unlimited";
                }
                else
                {
                    infoText.text = GameManager.Instance.GetLives().ToString();
                }
				break;
			case Type.Shields:
				infoText.text = GameManager.Instance.ShieldCount.ToString();
				break;
		}
	}
}
