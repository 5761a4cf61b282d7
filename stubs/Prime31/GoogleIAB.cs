// Stand-in for Prime31's GoogleIAB on a machine that takes no payment: every purchase is answered as cancelled, unpaid, unless a test's own call (TestApproveNextPurchase) lets one succeed; no key is checked or made.
using System.Collections.Generic;

// The service binds; the catalogue is empty unless a test adds products (TestAddProduct).
public class GoogleIAB
{
	static List<GoogleSkuInfo> catalogue = new List<GoogleSkuInfo>();
	static List<GooglePurchase> owned = new List<GooglePurchase>();
	static bool approveNextPurchase;

	public static void init(string publicKey)
	{
		GoogleIABManager.answerBillingSupported();
	}

	// Answers with every owned purchase and the catalogue's details of the skus asked for.
	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> details = new List<GoogleSkuInfo>();
		foreach (GoogleSkuInfo info in catalogue)
		{
			if (System.Array.IndexOf(skus, info.productId) >= 0)
			{
				details.Add(info);
			}
		}
		GoogleIABManager.answerQueryInventorySucceeded(new List<GooglePurchase>(owned), details);
	}

	public static void purchaseProduct(string sku)
	{
		if (approveNextPurchase)
		{
			approveNextPurchase = false;
			GooglePurchase purchase = new GooglePurchase(sku);
			owned.Add(purchase);
			GoogleIABManager.answerPurchaseSucceeded(purchase);
		}
		else
		{
			GoogleIABManager.answerPurchaseFailed("User canceled. No payment is taken on this machine. (response: -1005:User cancelled)");
		}
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = owned.Find(p => p.productId == sku);
		if (purchase != null)
		{
			owned.Remove(purchase);
		}
		else
		{
			GoogleIABManager.answerConsumePurchaseFailed("Item not owned: " + sku);
		}
	}

	public static void unbindService()
	{
	}

	// Test hook: the store knows this product (its details come back from queryInventory).
	public static void TestAddProduct(string productId, string title, string description, string price)
	{
		catalogue.Add(new GoogleSkuInfo(productId, title, description, price));
	}

	// Test hook: the next purchaseProduct succeeds (answered with purchaseSucceededEvent on a later frame) instead of being cancelled.
	public static void TestApproveNextPurchase()
	{
		approveNextPurchase = true;
	}
}
