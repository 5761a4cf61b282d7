/*
 * Drives a store card for one in-app product. OnEnable fills in the name, amount and price from
 * IapManager's product table, or shows a store-unavailable text when the table is empty. OnClick
 * opens a confirmation box unless the item is owned. BoughtTheThing grants the purchase, sends
 * analytics and refreshes the header bar. Cards with silverToAdd above zero are repeatable silver
 * packs; all others are one-time items recorded in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("MetroUI/IAP Card")]
public class MetroIapCard : MonoBehaviour
{
	/// <summary>
	/// This flag decides whether the card is a repeatable silver pack or a one-time item.
	/// </summary>
	public bool IsSilver  { get { return silverToAdd > 0; }}
	public string iapId;
	public int silverToAdd       = 0;
	public TextMesh iapName      = null;
	public TextMesh iacAmount    = null;
	public TextMesh price        = null;
	public UISprite silverIcon   = null;
	public string iapDesc        = "IAP DESCRIPTION!!! FILL ME IN";
	
	void OnEnable()
	{
		// Defaults are set first so that an empty product table leaves the store-unavailable text.
		iapName.text = LocStrings.strings["storeNotAvailable"];
		iacAmount.text = string.Empty;
		price.text = string.Empty;
		if ( IapManager.iapProducts != null && IapManager.iapProducts.Count > 0 ) {	// shows products according to the products IDs
			// The table key is iapId with underscores removed, lowercased; for example,
			// "Silver_Pack" becomes "silverpack".
			GoogleSkuInfo sku = IapManager.iapProducts[ iapId.Replace("_","").ToLower() ];	// finding the matching product to our IDs
			iapName.text = sku.title.ToString().Replace (" (Breach & Clear)", string.Empty);
			// The store suffix is stripped, and the known long titles are split over two lines.
			if(iapName.text == "Permanent Silver Doubler")
				iapName.text = "Permanent\nSilver Doubler";
			if(iapName.text == "Permanent XP Doubler")
				iapName.text = "Permanent\nXP Doubler";
			if(iapName.text == "Operation Ward 57 Custom Patch")
				iapName.text = "Operation Ward 57\nCustom Patch";
			if(iapName.text == "Yellow Ribbon Fund Custom Patch")
				iapName.text = "Yellow Ribbon Fund\nCustom Patch";
			
			
			// The format adds grouping separators, so 12500 shows as "12,500" in cultures that use
			// commas. Non-silver cards get an empty grey color tag.
			iacAmount.text = IsSilver ? string.Format("{0:#,###0}", silverToAdd) : string.Empty;
			iacAmount.text = ( IsSilver ? "<color=#ffff00>" : "<color=#cccccc>" ) + iacAmount.text + "</color>";
			price.text = sku.price;
		} else {
			iapName.text   = LocStrings.strings["storeNotAvailable"];
			iacAmount.text = string.Empty;
			price.text     = string.Empty;
		}

		// For owned one-time items, this replaces the price text just written.
		setBoughtText();
		silverIcon.enabled = IsSilver;
	}

	void OnClick()
	{
		// Clicks are ignored while the panels are scrolling, when the card is disabled, or when
		// the item is already owned. In the editor with no products, a box with a placeholder
		// price is shown instead.
		if ( MetroUISlider.Instance.NotScrolling() && base.enabled ) {
			if ( isOwned() ) return;
			if ( IapManager.iapProducts != null && IapManager.iapProducts.Count > 0 ) {	// shows products according to the products IDs
				Apsalar.SendEvent("clk_IAP_" + IapManager.iapProducts[iapId.Replace("_","").ToLower()].title );
				string key = LocStrings.strings[ iapId ];
				string body = LocStrings.strings[ "buyItem" ];
				body = body.Replace("{itemName}", IapManager.iapProducts[iapId.Replace("_", "").ToLower()].title.Replace(" (Breach & Clear)", string.Empty));
				string prc = LocStrings.strings[ "buyPrice" ];
				prc = prc.Replace("{price}", "" + IapManager.iapProducts[iapId.Replace("_", "").ToLower()].price);
				MetroMessageBox.Show(body, key, MetroMsg.OKCancel, null, prc, null, "Cancel", null, 0, this);
			} else if( Application.isEditor ) {
				string key = LocStrings.strings[ iapId ];
				MetroMessageBox.Show("Buy " + iapId + "?", key, MetroMsg.OKCancel, null, "Buy\n$6.66", null, "Cancel", null, 0, this );
			}
		}
	}
	
	/// <summary>
	/// Silver packs add silver and consume the product so it can be bought again. One-time items
	/// set their own PlayerPrefs key to 1, and some also set a feature flag or grant guns.
	/// </summary>
	public void BoughtTheThing()
	{
		Dictionary<string, object> attributes = new Dictionary<string, object>();
		string type = "silver";
		if ( IsSilver ) {
			MetroData.Instance.Silver += silverToAdd;
			Dictionary<string, object> coins = new Dictionary<string, object>();
			coins.Add("received_from", "purchased");
			coins.Add("amount", "" + silverToAdd); 
			coins.Add("was_doubled", "no");
			Apsalar.SendEvent(coins, "virtual_currency_received");
			IapManager.Instance.ConsumeSKU(iapId.Replace("_", "").ToLower());	
		} else {
			PlayerPrefs.SetInt(iapId, 1);
			if ( iapId == "PermanentSilverDouble" ) {
				type = "doubler";
				PlayerPrefs.SetInt("SilverDoubler", 1);
			} else if ( iapId == "PermanentXPDouble" ) {
				type = "doubler";
				PlayerPrefs.SetInt("XPDoubler", 1);	
			} else if ( iapId == "JTFBundle" ) {
				type = "squad";
				PlayerPrefs.SetInt("JTFBundle", 1);	
			} else if ( iapId == "GoldGuns" ) {
				type = "guns";
				IapManager.GetGoldM4();
			}
		}
	
		//Apsalar
		attributes.Add("type", type);
		attributes.Add("item", this.iapId);
		attributes.Add("stars_before_purchase", PlayerValues.totalStars);
		attributes.Add("virtual_money_before_purchase", PlayerValues.silver);
		int totalVirtPurchases = PlayerValues.totalVirtPurchases;
		int totalRealPurchases = PlayerValues.totalRealPurchases;
		
		attributes.Add("num_prev_virtual_purchases", totalVirtPurchases);
		attributes.Add("num_prev_real_purchases", totalRealPurchases);
		attributes.Add("num_completed_missions", PlayerValues.totalCompletedMissions);
		attributes.Add("num_squads", PlayerValues.numTotalTeams);
		attributes.Add("num_sessions_total", PlayerValues.totalLaunches);
		Apsalar.SendEvent(attributes, "purchase_real_all");
		
		attributes.Remove("type");
		Apsalar.SendEvent(attributes, "purchase_real_" + type);
		

		// The count is increased only after sending, so the events report purchases made before
		// this one.
		PlayerValues.totalRealPurchases++;
		setBoughtText();
		MetroHeaderBar.Instance.UpdateBar();
	}
	
	public void setBoughtText() {
		// Only one-time items can show the bought text, since silver packs never set their key in
		// this class.
		if ( !IsSilver && PlayerPrefs.GetInt(iapId) == 1 ) {
			price.text = LocStrings.strings["bought"].ToUpper();
		}
	}
	
	/// <summary>
	/// Reads the same PlayerPrefs key that BoughtTheThing sets for one-time items.
	/// </summary>
	public bool isOwned() {
		return (PlayerPrefs.GetInt(iapId) == 1);
	}
}
