// Stands in for the Android Native plugin's BillingResult: the answer to a billing request
// (response 0 is success, as Google Play's codes).
public class BillingResult
{
    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        this.response = response;
        this.message = message;
        this.purchase = purchase;
    }

    public int response { get; }
    public string message { get; }
    public GooglePurchaseTemplate purchase { get; }
    public bool isSuccess { get { return response == 0; } }
}
