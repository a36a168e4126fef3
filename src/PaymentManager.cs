/*
 * Wraps the Android in-app billing plugin in static calls. init subscribes the handlers and loads
 * the store. When setup succeeds, product details are requested. When they arrive, GameManager
 * gets a GameItem list, and any product still owned is consumed. Each successful purchase is
 * consumed right away. Currency is credited only when a consume succeeds: from GameManager's
 * pending Item if one is set, otherwise by matching the SKU in CurrencyItemList. Both paths also
 * set AdsRemoved.
 */
using UnityEngine;

public class PaymentManager : MonoBehaviour
{
    private static bool _isInited = false;

    public static void init()
    {
        // GameManager.ResetUserData runs init again, so the handlers are not added twice.
        AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed -= OnProductConsumed;
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        // The setup handler is added without a prior removal because OnBillingConnected
        // unsubscribes itself when it fires.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        AndroidInAppPurchaseManager.instance.loadStore();
    }

    public static void purchase(string SKU)
    {
        AndroidInAppPurchaseManager.instance.purchase(SKU);
    }

    public static void consume(string SKU)
    {
        AndroidInAppPurchaseManager.instance.consume(SKU);
    }

    public static bool isInited
    {
        get { return _isInited; }
    }

    /// <summary>
    /// The purchase is not credited here. The reward is granted in OnProcessingConsumeProduct,
    /// after this consume succeeds.
    /// </summary>
    static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
    {
        consume(purchase.SKU);
    }

    static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase)
    {
        // When no Item is pending, the consumed SKU is matched against CurrencyItemList. The first
        // match's Count is credited, and a SKU with no match credits nothing.
        if(GameManager.Instance.Item == null)
        {
            GameItem[] GPItems = GameManager.Instance.CurrencyItemList;
            foreach (GameItem item in GPItems)
            {
                if (purchase.SKU == item.Id)
                {
                    GameManager.Instance.AddCurrency(item.Count);

                    // when player purchases currency, they should also remove ads
                    GameManager.Instance.AdsRemoved = true;
                    break;
                }
            }
        }
        else
        {
            // A pending Item is credited whatever SKU was consumed. It is then cleared, so the
            // next consume falls back to SKU matching.
            GameManager.Instance.AddCurrency(GameManager.Instance.Item.Count);

            // when player purchases currency, they should also remove ads
            GameManager.Instance.AdsRemoved = true;

            // The shop UI is refreshed only if a ShopUIController instance exists; the currency is
            // credited either way.
            if (ShopUIController.instance)
            {
                ShopUIController.instance.fade.SetActive(false);
                ShopUIController.instance.TweenCurrencyPanel();
            }
            GameManager.Instance.Item = null;
        }
    }

    static void OnProductPurchased(BillingResult result)
    {
        if (result.isSuccess)
        {
            OnProcessingPurchasedProduct(result.purchase);
        }
        else
        {
            // On a failed purchase, nothing is consumed or credited; only the shop's progress
            // indicator is hidden.
            if (ShopUIController.instance)
            {
                ShopUIController.instance.HideCurrencyTransactionProgress();
            }
        }
    }

    static void OnProductConsumed(BillingResult result)
    {
        // A failed consume is ignored, so nothing is credited.
        if (result.isSuccess)
        {
            OnProcessingConsumeProduct(result.purchase);
        }
    }

    static void OnBillingConnected(BillingResult result)
    {
        // This is a one-time handler; it removes itself whether setup succeeded or not.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.isSuccess)
        {
            //billing connected good
            AndroidInAppPurchaseManager.instance.retrieveProducDetails();
            // Product details are requested only after setup succeeds, and the finish handler also
            // removes itself when it runs.
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
        }
    }


    static void OnRetrieveProductsFinised(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;

        if (result.isSuccess)
        {
            // isInited becomes true only here, after product details arrive successfully. A failed
            // setup or retrieval leaves it false.
            _isInited = true;
            int numGPItems = AndroidInAppPurchaseManager.instance.inventory.products.Count;
            GameItem[] GPItems = new GameItem[numGPItems];

            int i = 0;

            foreach (GoogleProductTemplate item in AndroidInAppPurchaseManager.instance.inventory.products)
            {

                // Products still owned are consumed now, which routes them through
                // OnProductConsumed for crediting.
                if (AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased(item.SKU))
                {
                    PaymentManager.consume(item.SKU);
                    
                }

                // These items carry Count 0; the amounts credited come from GameManager's Item or
                // CurrencyItemList.
                GPItems[i] = new GameItem(item.title, 0, item.SKU, item.price);

                i++;

            }

            // Replaces the whole list, in the same order as the plugin's inventory.
            GameManager.Instance.GooglePlayItems = GPItems;
            
        }

    }

}
