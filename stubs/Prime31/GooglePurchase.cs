// Stand-in for Prime31's GooglePurchase (Google In-App Billing v3): the purchased product's id.
public class GooglePurchase
{
	public string productId { get; private set; }

	public GooglePurchase(string productId)
	{
		this.productId = productId;
	}
}
