/*
 * Connects the menu's purchase cards to Google Play billing through the GoogleIAB plugin. Start
 * subscribes to the billing support events and initialises billing; when billing is supported, the
 * remaining handlers are added, the product list is queried into iapProducts, and IAPRestoreRoot
 * is toggled so the cards reread it. BuyTheThing records which card, list item or message box
 * started a purchase, and the success handler uses that record to grant the item; RestorePurchases
 * replays success for every owned product that matches a card. The class also sets up menu music,
 * grants gold guns in the save data, and word-wraps text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IapManager : MonoBehaviour
{
	// Don't store the public key directly in your code. For maximum security, your application
	// should retrieve it from your server.

	private const string GooglePlayPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    /// <summary>
    /// Product ids are normalised before querying by removing underscores and lowercasing, so
    /// "_silver4000" becomes "silver4000" and "JTFBundle" becomes "jtfbundle".
    /// </summary>
    private const string skus = "_silver100000,_silver18000,_silver4000,_silver48000,_silver8000,JTFBundle,GoldGuns,PermanentSilverDouble,PermanentXPDouble,CharityPatch,CharityPatch2";
    /// <summary>
    /// WordWrap searches for this separator and ends every output line with it.
    /// </summary>
    protected const string _newline = "\n";

    public static IapManager Instance;

    /// <summary>
    /// Keyed by the store's productId and replaced as a whole on each successful first query.
    /// </summary>
    public static Dictionary<String, GoogleSkuInfo> iapProducts = new Dictionary<String, GoogleSkuInfo>();
    private string printMe = string.Empty;
    private string pList = string.Empty;

    public bool storeAvailable;
    private static bool requestedData = false;

    public GameObject waitForIap;
    public GameObject iapContinueButton;
    public TextMesh pleaseWait;
    public GameObject IAPRestoreRoot;


    /// <summary>
    /// Only one pending purchase is tracked; each BuyTheThing call overwrites it, and the success
    /// handler reads it.
    /// </summary>
    bool isMessageBox;
    MetroIapCard lastIapCard;
    MetroListDataItem lastDataItem;
    MetroDetailPanel detailPanel;

	// Use this for initialization
	void Start()
	{
        // Assigned on Start, so the most recent instance to start wins.
        Instance = this;
		printMe += "attempting to request data";
        pList += "product list:\n";

        // Only the support and failure events are subscribed here; the other handlers are added in
        // GoogleIAB_Supported, so only once billing is available.
        GoogleIABManager.billingSupportedEvent += GoogleIAB_Supported;
        GoogleIABManager.billingNotSupportedEvent += GoogleIAB_NotSupported;
        GoogleIABManager.purchaseFailedEvent += StoreKitManager_purchaseFailedEvent;
        GoogleIAB.init(GooglePlayPublicKey);

		// Resets time to normal speed whatever the previous scene left it at.
		Time.timeScale = 1f;
		// Creates the audio manager from Resources when none exists and resets both category
		// pitches to 1.
		if(AudioController.Instance == null)
		{
			Instantiate(Resources.Load("AudioManager", typeof(UnityEngine.GameObject)), Vector3.zero, Quaternion.identity);
			AudioController.SetCategoryPitch("SFX", 1.0f);
			AudioController.SetCategoryPitch("Music", 1.0f);
		}
		// Music restarts only when the first playlist entry is not "MainMenu", so returning to the
		// menu keeps the current track.
		if (AudioController.GetMusicPlaylist()[0] != "MainMenu")
		{
			AudioController.StopMusic();
			AudioController.SetMusicPlaylist(new string[] { "MainMenu", "MainMenu2" });
			AudioController.PlayMusicPlaylist();
        }
    }

    void GoogleIAB_Supported()
    {
        GoogleIABManager.purchaseSucceededEvent += GoogleIAB_purchaseSuccessfulEvent;
        GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += GoogleIABManager_queryInventoryFailedEvent;
        GoogleIABManager.consumePurchaseFailedEvent += GoogleIABManager_consumePurchaseFailedEvent;

        GoogleIAB.queryInventory(skus.Replace("_", string.Empty).ToLower().Split(','));

        storeAvailable = true;
    }

    /// <summary>
    /// The id is passed as given, without the normalisation used for queries and purchases.
    /// </summary>
    public void ConsumeSKU(string aSKUID){
    	GoogleIAB.consumeProduct(aSKUID);
    }

    void GoogleIABManager_queryInventorySucceededEvent(List<GooglePurchase> arg1, List<GoogleSkuInfo> arg2)
    {
        // Unsubscribes itself, so only the first query result fills iapProducts; restore queries
        // are routed to the refresh handler.
        GoogleIABManager.queryInventorySucceededEvent -= GoogleIABManager_queryInventorySucceededEvent;

        Debug.Log("product list recieved!!!");
        printMe += "product list recieved!!!\n";
        
        iapProducts = new Dictionary<string, GoogleSkuInfo>();
        printMe += iapProducts.Count + " things in the thing\n";

        foreach (GoogleSkuInfo product in arg2)
        {
            // Dictionary.Add throws if the list contains the same productId twice.
            iapProducts.Add(product.productId, product);
           
            pList += product.productId + " " + product.description + " " + product.price + "\n";

        }
        // the cards read the products when enabled
        IAPRestoreRoot.SetActive(false);
        // Toggling the root off and on makes the cards beneath it run their enable logic again.
        IAPRestoreRoot.SetActive(true);
    }

	/// <summary>
	/// Handles the query started by RestorePurchases: each owned purchase whose id equals a card's
	/// normalised iapId is replayed through the success handler with that card as lastIapCard.
	/// isMessageBox is not reset here, so the branch taken depends on the last BuyTheThing call.
	/// </summary>
	void GoogleIABManager_refreshInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> arg2)
    {
        GoogleIABManager.queryInventorySucceededEvent -= GoogleIABManager_refreshInventorySucceededEvent;
        
        Debug.Log("product list recieved!!!");
        
        //send out the purchases to the individual card IDs
        GameObject root = IAPRestoreRoot;
        List<MetroIapCard> cards = MetroHelper.GetComponents<MetroIapCard>(root.transform);

        for(int i = 0; i < purchases.Count; i++)
        {

            for(int j = 0; j < cards.Count; j++)
            {
                // Example: card iapId "_silver8000" matches purchase id "silver8000".
                if(purchases[i].productId == cards[j].iapId.Replace("_",string.Empty).ToLower())
                {
                    lastIapCard = cards[j];
                    GoogleIAB_purchaseSuccessfulEvent(purchases[i]);
                }
            }
        }

        // The restored message is shown even when no purchase matched a card.
        MetroMessageBox.Show(string.Empty, LocStrings.strings["purchasesRestored"], MetroMsg.OKOnly, null, LocStrings.strings["ok"], null, string.Empty, null, 0, null);
    }

    void GoogleIABManager_queryInventoryFailedEvent(string obj)
    {
        Debug.Log("Query purchase inventory failed! --> " + obj);
    }

    void GoogleIAB_NotSupported(string aInfo)
    {
        Debug.Log("Google IAB Not supported: " + aInfo);
    }

    void GoogleIABManager_consumePurchaseFailedEvent(string obj)
    {
        Debug.Log("Consume purchase failed! --> " + obj);
    }


    // Update is called once per frame
    void Update()
    {

        // Editor-only shortcut: pressing X refreshes the header bar.
        if (Application.isEditor && Input.GetKeyDown(KeyCode.X))
        {
            MetroHeaderBar.Instance.UpdateBar();
        }

    }

    /// <summary>
    /// Removing a handler that was never added is a no-op in C#, so all of them can be removed here
    /// unconditionally.
    /// </summary>
    void OnDisable()
    {
        GoogleIAB.unbindService();
        GoogleIABManager.billingSupportedEvent -= GoogleIAB_Supported;
        GoogleIABManager.billingNotSupportedEvent -= GoogleIAB_NotSupported;
        GoogleIABManager.purchaseFailedEvent -= StoreKitManager_purchaseFailedEvent;
        GoogleIABManager.purchaseSucceededEvent -= GoogleIAB_purchaseSuccessfulEvent;
        GoogleIABManager.queryInventorySucceededEvent -= GoogleIABManager_queryInventorySucceededEvent;
        GoogleIABManager.queryInventorySucceededEvent -= GoogleIABManager_refreshInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= GoogleIABManager_queryInventoryFailedEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= GoogleIABManager_consumePurchaseFailedEvent;
    }

    /// <summary>
    /// In the editor no store call is made, but the pending card is still recorded. lastDataItem is
    /// cleared so success goes to the card branch.
    /// </summary>
    public void BuyTheThing(MetroIapCard theThing)
    {
        if (!Application.isEditor)
        {
            GoogleIAB.purchaseProduct(theThing.iapId.Replace("_", string.Empty).ToLower());
        }

        lastIapCard = theThing;
        lastDataItem = null;
        isMessageBox = false;

    }

    /// <summary>
    /// The success handler checks isMessageBox first, so it uses lastIapCard and then shows the
    /// message box's success state.
    /// </summary>
    public void BuyTheThing(MetroIapCard theThing, bool _isMessageBox)
    {
        if (!Application.isEditor)
        {
            GoogleIAB.purchaseProduct(theThing.iapId.Replace("_", string.Empty).ToLower());
        }

        lastIapCard = theThing;
        isMessageBox = true;

    }

    /// <summary>
    /// lastIapCard is cleared so success reaches the list-item branch, which also refreshes the
    /// panel.
    /// </summary>
    public void BuyTheThing(MetroListDataItem theThing, MetroDetailPanel panel)
    {
        if (!Application.isEditor)
        {
            GoogleIAB.purchaseProduct(theThing.iapId.Replace("_", string.Empty).ToLower());
        }

        lastIapCard = null;
        lastDataItem = theThing;
        detailPanel = panel;
        isMessageBox = false;

    }


    /// <summary>
    /// Adds the refresh handler, which removes itself after one result.
    /// </summary>
    public void RestorePurchases()
    {
        GoogleIABManager.queryInventorySucceededEvent += GoogleIABManager_refreshInventorySucceededEvent;
        GoogleIAB.queryInventory(skus.Split(','));
    }

    public void CloseOverlay()
    {
    }

    public void StoreKitManager_purchaseSuccessfulEvent(StoreKitTransaction obj)
    {

        if (isMessageBox)
        {
            lastIapCard.BoughtTheThing();
            MetroMessageBox.PurchaseSuccessful();

        }
        else if (lastIapCard)
        {

            lastIapCard.BoughtTheThing();
        }

        else if (lastDataItem)
        {
            lastDataItem.BoughtTheThing();

            detailPanel.RefreshPurchaseData();
        }

    }


    /// <summary>
    /// Routes success by the recorded state: message box first, then card, then list item. The
    /// purchase argument is not read, and a destroyed Unity object counts as false in the checks.
    /// </summary>
    public void GoogleIAB_purchaseSuccessfulEvent(GooglePurchase obj)
    {

        if (isMessageBox)
        {
            lastIapCard.BoughtTheThing();
            MetroMessageBox.PurchaseSuccessful();

        }
        else if (lastIapCard)
        {

            lastIapCard.BoughtTheThing();
        }

        else if (lastDataItem)
        {
            lastDataItem.BoughtTheThing();

            detailPanel.RefreshPurchaseData();
        }


    }

    void StoreKitManager_productListReceivedEvent(List<StoreKitProduct> obj)
    {
    }

    void StoreKitManager_productListRequestFailedEvent(string obj)
    {
    }

    /// <summary>
    /// Shows the store's failure text in the message box; the cancel handler does the same.
    /// </summary>
    void StoreKitManager_purchaseFailedEvent(string obj)
    {
        MetroMessageBox.PurchaseFailed(obj);
    }

    void StoreKitManager_purchaseCancelledEvent(string obj)
    {
        MetroMessageBox.PurchaseFailed(obj);
    }

    /// <summary>
    /// Reports an analytics event named "purchases_restored".
    /// </summary>
    public void StoreKitManager_restoreTransactionsFinishedEvent()
    {
        Apsalar.SendEvent("purchases_restored");
    }

    /// <summary>
    /// Failure is shown only when the message box currently holds an IAP card.
    /// </summary>
    public void StoreKitManager_restoreTransactionsFailedEvent(string obj)
    {
        if (MetroMessageBox.instance.iapCard)
        {
            MetroMessageBox.PurchaseFailed(obj);
        }


    }

    public static void GetGoldM4()
    {
        PlayerPrefs.SetInt("GoldM4", 1);
        MetroSaveDataGuns guns = (MetroSaveDataGuns)MetroData.Instance.GetSave("GunDatabase");
    }


    /// <summary>
    /// Adds three gold guns to the "GunDatabase" save, copying accuracy, weight, noise, damage and
    /// fire delay from each catalogue entry, then saves everything. If Get returns something other
    /// than MetroListDataWeapon, `as` yields null and the stat copy throws.
    /// </summary>
    public static void GetGoldGuns()
    {
        MetroSaveDataGuns guns = (MetroSaveDataGuns)MetroData.Instance.GetSave("GunDatabase");

        MetroGunSaveInfo AR15 = new MetroGunSaveInfo();
        MetroListDataWeapon AR15red = MetroData.Instance.Get("Guns", "Prefab_AR15_Base_Gold") as MetroListDataWeapon;
        AR15.accuracy = AR15red.accuracy;
        AR15.weight = AR15red.weight;
        AR15.noise = AR15red.noise;
        AR15.damage = AR15red.damage;
        AR15.fireDelay = AR15red.fireDelay;
        AR15.baseGunId = "Prefab_AR15_Base_Gold";
        guns.Add(AR15, string.Empty);

        MetroGunSaveInfo Mk26 = new MetroGunSaveInfo();
        MetroListDataWeapon Mk26red = MetroData.Instance.Get("Guns", "Prefab_BlockII_Gold") as MetroListDataWeapon;
        Mk26.accuracy = Mk26red.accuracy;
        Mk26.weight = Mk26red.weight;
        Mk26.noise = Mk26red.noise;
        Mk26.damage = Mk26red.damage;
        Mk26.fireDelay = Mk26red.fireDelay;
        Mk26.baseGunId = "Prefab_BlockII_Gold";
        guns.Add(Mk26, string.Empty);

        MetroGunSaveInfo Mk17 = new MetroGunSaveInfo();
        MetroListDataWeapon Mk17red = MetroData.Instance.Get("Guns", "Prefab_Mk17_Gold") as MetroListDataWeapon;
        Mk17.accuracy = Mk17red.accuracy;
        Mk17.weight = Mk17red.weight;
        Mk17.noise = Mk17red.noise;
        Mk17.damage = Mk17red.damage;
        Mk17.fireDelay = Mk17red.fireDelay;
        Mk17.baseGunId = "Prefab_Mk17_Gold";
        guns.Add(Mk17, string.Empty);

        MetroData.Instance.SaveAll();
    }

    /// <summary>
    /// Splits text at _newline and breaks every longer line with BreakLine, dropping whitespace at
    /// the break; each output line ends with _newline. A width below 1 returns the text unchanged.
    /// Example: "aaa bbb ccc" at width 7 gives "aaa\nbbb ccc\n", because BreakLine only looks at
    /// the first 7 characters.
    /// </summary>
    public static string WordWrap(string text, int width)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        int start, next, eol, offset;

        if (width < 1) return text;

        for (start = 0; start < text.Length; start = next)
        {
            eol = text.IndexOf(_newline, start);
            if (eol == -1)
            {
                next = eol = text.Length;
            }
            else
            {
                next = eol + _newline.Length;
            }

            // A line with no characters (eol == start) becomes a lone newline.
            if (eol > start)
            {
                do
                {
                    int len = eol - start;
                    if (len > width)
                        len = BreakLine(text, start, width);
                    sb.Append(text, start, len);
                    sb.Append(_newline);

                    // Trim whitespace following break
                    start += len;
                    // Skips whitespace after a break so the next line does not start with a space.
                    for (; start < eol && Char.IsWhiteSpace(text[start]); start++);
                }
                while (eol > start);
            }
            else sb.Append(_newline); // Empty line
        }
        return sb.ToString();
    }

    /// <summary>
    /// Searches back from pos + max - 1 for whitespace, then returns the length up to the last
    /// non-space before that run. Example: "aaa bbb ccc" with max 7 finds the space at 3 and
    /// returns 3.
    /// </summary>
    public static int BreakLine(string text, int pos, int max)
    {
        // Find last whitespace in line
        int i = max - 1;
        while (i >= 0 && !Char.IsWhiteSpace(text[pos + i]))
            i--;
        if (i < 0)
            return max; // No whitespace found; break at maximum length
        // Find start of whitespace
        while (i >= 0 && Char.IsWhiteSpace(text[pos + i]))
            i--;
        // Return length of text before whitespace
        return i + 1;
    }
}
