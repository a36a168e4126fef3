// Stands in for the Android Native plugin's billing inventory (AndroidInventory): the store's products
// and the paid purchases not yet consumed.
using System.Collections.Generic;

public class AndroidInventory
{
    public List<GoogleProductTemplate> products { get; } = new List<GoogleProductTemplate>();
    public List<GooglePurchaseTemplate> purchases { get; } = new List<GooglePurchaseTemplate>();

    public bool IsProductPurchased(string SKU)
    {
        return purchases.Exists(p => p.SKU == SKU);
    }
}
