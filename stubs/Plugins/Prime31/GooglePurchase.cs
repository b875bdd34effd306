// Stand-in for Prime31's GooglePurchase and GoogleSkuInfo: a purchase and a product as the store reports them.
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded,
	}

	public string productId;
	public string developerPayload;
	public GooglePurchaseState purchaseState;
	public string purchaseToken;
	public string signature;
	public string originalJson;

	/// <summary>
	/// Every purchase here is Purchased, with an empty signature and a token made from the sku, not
	/// store data.
	/// </summary>
	public GooglePurchase(string sku, string payload)
	{
		productId = sku;
		developerPayload = payload;
		purchaseState = GooglePurchaseState.Purchased;
		purchaseToken = "token." + sku;
		signature = string.Empty;
		originalJson = "{\"productId\":\"" + sku + "\",\"purchaseState\":0}";
	}

	public override string ToString()
	{
		return "<GooglePurchase> productId: " + productId + ", developerPayload: " + developerPayload
			+ ", purchaseToken: " + purchaseToken + ", purchaseState: " + purchaseState;
	}
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
	public string description;

	public GoogleSkuInfo(string sku)
	{
		productId = sku;
		title = sku;
		price = "$0.99";
		description = sku;
	}

	public override string ToString()
	{
		return "<GoogleSkuInfo> title: " + title + ", price: " + price + ", description: " + description + ", productId: " + productId;
	}
}
