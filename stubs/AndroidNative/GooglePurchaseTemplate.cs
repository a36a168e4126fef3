// Stands in for the Android Native plugin's GooglePurchaseTemplate: one purchase of a product.
public class GooglePurchaseTemplate
{
    public string SKU;
}
