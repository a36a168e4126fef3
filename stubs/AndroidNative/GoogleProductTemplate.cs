// Stands in for the Android Native plugin's GoogleProductTemplate: a product's store details.
public class GoogleProductTemplate
{
    public string SKU;
    public string title;
    public string price; // as the store shows it, e.g. "$0.99"
}
