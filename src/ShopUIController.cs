using UnityEngine;

/// <summary>
/// The shop screen. It must sit on an object that stays active, since GameManager and
/// PaymentManager reach it through instance; the shop itself is shopPanel.
/// </summary>
public class ShopUIController : MonoBehaviour {

	public static ShopUIController instance;

	public GameObject shopPanel;
	public GameObject fade;
	public ConfirmationWindow confirmationWindow;
	public RectTransform currencyPanel;

	void Awake ()
	{
		instance = this;
	}

	public void OpenShop ()
	{
		shopPanel.SetActive (true);
		GameManager.Instance.Shop = true;
		GameManager.Instance.FireShopOpenEvent (GameManager.Instance.GetLives (), GameManager.Instance.ShieldCount, GameManager.Instance.GetCurrency ());
	}

	public void CloseShop ()
	{
		shopPanel.SetActive (false);
		GameManager.Instance.Shop = false;
	}

	/// <summary>
	/// The item is set before the window is enabled, since its OnEnable shows the item's text.
	/// </summary>
	public void ShowItemConfirmation (int index)
	{
		confirmationWindow.item = GameManager.Instance.GetGameItems (index);
		confirmationWindow.gameObject.SetActive (true);
	}

	public void ShowCurrencyConfirmation (int index)
	{
		confirmationWindow.item = GameManager.Instance.GetCurrencyRewards (index);
		confirmationWindow.gameObject.SetActive (true);
	}

	public void HideConfirmationWindow ()
	{
		confirmationWindow.gameObject.SetActive (false);
	}

	/// <summary>
	/// The fade covers the shop until PaymentManager hears from the store.
	/// </summary>
	public void BuyCurrency (int index)
	{
		fade.SetActive (true);
		GameManager.Instance.BuyCurrency (GameManager.Instance.GetCurrencyRewards (index));
	}

	public void HideCurrencyTransactionProgress ()
	{
		fade.SetActive (false);
	}

	/// <summary>
	/// The currency panel jumps to 1.2 times its size and eases back in real time, to show the new total.
	/// </summary>
	public void TweenCurrencyPanel ()
	{
		currencyPanel.localScale = Vector3.one * 1.2f;
		LeanTween.scale (currencyPanel, Vector3.one, 0.5f).setEase (LeanTweenType.easeOutCirc).setIgnoreTimeScale (true);
	}
}
