/*
 * Fills a purchase confirmation window from its item each time it is enabled, and runs the
 * purchase when confirmed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmationWindow : MonoBehaviour {

	public GameItem item;
	public Text itemTitle;
	public Text itemPrice;
	
	void OnEnable () 
	{
		if (item.Id.Equals ("ads"))
		{
			itemTitle.text = "Watch video ad";
			itemPrice.text = "Get 10000";
		}
		else
		{
			itemTitle.text = item.Title;
			itemPrice.text = item.Price.ToString();
		}
	}

	public void BuyItem()
	{
		if (item.Id.Equals("ads"))
		{
			GameManager.Instance.BuyCurrency (item);
		}
		else if (GameManager.Instance.BuyItem(item))
		{
			// The purchase event, hiding the window and the currency tween follow only a
			// successful BuyItem; the ads path does none of these.
			GameManager.Instance.FirePurchaseEvent(item.Id, GameManager.Instance.GetLives(), GameManager.Instance.ShieldCount, GameManager.Instance.GetCurrency());
			ShopUIController.instance.HideConfirmationWindow ();
			ShopUIController.instance.TweenCurrencyPanel();
		}
	}
}
