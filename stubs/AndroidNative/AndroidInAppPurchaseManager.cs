// Stands in for the Android Native plugin's Google Play billing manager (AndroidInAppPurchaseManager).
// No store is reached: as on a device, every answer comes later, at the first end of a frame
// (UnityEngine.Engine.Later) after the call. Setup always succeeds; product details are the test-set
// StoreProducts; a purchase answers unpaid (user canceled) unless a test sets PayPurchases.
using System;
using System.Collections.Generic;

public class AndroidInAppPurchaseManager
{
    public const int ResponseOk = 0;
    public const int ResponseUserCanceled = 1;
    public const int ResponseItemNotOwned = 8;

    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;

    // Test side: purchases made from now on are paid.
    public static bool PayPurchases;
    // Test side: what the store answers to retrieveProducDetails, as set when the answer comes (empty by default).
    public static readonly List<GoogleProductTemplate> StoreProducts = new List<GoogleProductTemplate>();

    static AndroidInAppPurchaseManager _instance;

    public static AndroidInAppPurchaseManager instance
    {
        get { return _instance ?? (_instance = new AndroidInAppPurchaseManager()); }
    }

    // Test side: a fresh manager and inventory, unpaid purchases, no store products, no answer waiting.
    // Handlers stay subscribed.
    public static void Reset()
    {
        _instance = null;
        PayPurchases = false;
        StoreProducts.Clear();
       
    }

    public AndroidInventory inventory { get; } = new AndroidInventory();

    public void loadStore()
    {
        UnityEngine.Engine.Later(() => ActionBillingSetupFinished?.Invoke(new BillingResult(ResponseOk, "Setup successful.")));
    }

    public void retrieveProducDetails()
    {
        UnityEngine.Engine.Later(() =>
        {
            inventory.products.Clear();
            inventory.products.AddRange(StoreProducts);
            ActionRetrieveProducsFinished?.Invoke(new BillingResult(ResponseOk, "Inventory refreshed."));
        });
    }

    public void purchase(string SKU)
    {
        bool paid = PayPurchases;
        UnityEngine.Engine.Later(() =>
        {
            if (!paid)
            {
                ActionProductPurchased?.Invoke(new BillingResult(ResponseUserCanceled, "User canceled."));
                return;
            }
            var bought = new GooglePurchaseTemplate { SKU = SKU };
            inventory.purchases.Add(bought);
            ActionProductPurchased?.Invoke(new BillingResult(ResponseOk, "Purchase successful.", bought));
        });
    }

    public void consume(string SKU)
    {
        UnityEngine.Engine.Later(() =>
        {
            GooglePurchaseTemplate owned = inventory.purchases.Find(p => p.SKU == SKU);
            if (owned == null)
            {
                ActionProductConsumed?.Invoke(new BillingResult(ResponseItemNotOwned, "Item not owned."));
                return;
            }
            inventory.purchases.Remove(owned);
            ActionProductConsumed?.Invoke(new BillingResult(ResponseOk, "Consume successful.", owned));
        });
    }

}
