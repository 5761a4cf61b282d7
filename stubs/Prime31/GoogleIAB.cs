// Stand-in for Prime31's GoogleIAB on a machine that takes no payment: every purchase is answered as cancelled, unpaid, unless a test's own call (TestApproveNextPurchase) lets one succeed; no key is checked or made.
using System.Collections.Generic;

// The service binds; the store holds the game's products.
public class GoogleIAB
{
	static List<GoogleSkuInfo> catalogue = new List<GoogleSkuInfo>
	{
		new GoogleSkuInfo("silver4000", "4,000 Silver (Breach & Clear)", "A pouch of silver", "$0.99"),
		new GoogleSkuInfo("silver8000", "8,000 Silver (Breach & Clear)", "A bag of silver", "$1.99"),
		new GoogleSkuInfo("silver18000", "18,000 Silver (Breach & Clear)", "A sack of silver", "$3.99"),
		new GoogleSkuInfo("silver48000", "48,000 Silver (Breach & Clear)", "A chest of silver", "$9.99"),
		new GoogleSkuInfo("silver100000", "100,000 Silver (Breach & Clear)", "A vault of silver", "$19.99"),
		new GoogleSkuInfo("jtfbundle", "JTF2 Squad (Breach & Clear)", "Unlocks the JTF2 squad", "$1.99"),
		new GoogleSkuInfo("goldguns", "Gold Guns (Breach & Clear)", "Three gold-plated rifles", "$2.99"),
		new GoogleSkuInfo("permanentsilverdouble", "Permanent Silver Doubler (Breach & Clear)", "Double silver", "$4.99"),
		new GoogleSkuInfo("permanentxpdouble", "Permanent XP Doubler (Breach & Clear)", "Double XP", "$2.99"),
		new GoogleSkuInfo("charitypatch", "Operation Ward 57 Custom Patch (Breach & Clear)", "A custom patch", "$0.99"),
		new GoogleSkuInfo("charitypatch2", "Yellow Ribbon Fund Custom Patch (Breach & Clear)", "A custom patch", "$0.99")
	};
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

	// Test hook: the next purchaseProduct succeeds (answered with purchaseSucceededEvent on a later frame) instead of being cancelled.
	public static void TestApproveNextPurchase()
	{
		approveNextPurchase = true;
	}
}
