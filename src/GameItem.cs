using UnityEngine;

/// <summary>
/// A store entry. Only Price can change after construction.
/// </summary>
public class GameItem
{
    /// <summary>
    /// item for sale in store -
    /// title = item label, count = currency or lives, productId is package id (SKU in Google Terms)
    /// </summary>
    /// <param name="title"></param>
    /// <param name="count"></param>
    /// <param name="productId"></param>
    private string title;
    private int count;
    private string id;
    private string price; 

    // should always have a count of products > 0
    public GameItem(string title, int count, string id, string price)
    {
        // Values are stored without checks; PaymentManager builds its entries with a count of 0.
        this.title = title;
        this.count = count;
        this.id = id;
        this.price = price;
    }

    public string Title
    {
        get { return title; }
    }

    public int Count
    {
        get { return count; }
    }

    public string Id
    {
        get { return id; }
    }

    public string Price
    {
        get { return price; }
        // Price is the only settable field, so a newer store price can replace it in place.
        set { price = value; }
    }

}
