/*
 * Fills a UI panel for one list item with a title, description, stat bars, a preview and purchase
 * or equip controls. SetData registers the panel with the item's refresh links, so changes to the
 * item call Refresh. Refresh rebuilds the stats and visuals and then calls RefreshPurchaseData. A
 * prefab preview is loaded lazily from Update only while the panel sits near the screen centre.
 * Once loaded, its Gun's modified values replace the list data's stats.
 */
using UnityEngine;
using System.Collections.Generic;

public class MetroDetailPanel : MonoBehaviour, IRefreshable {
	
	public GameObject statPrefab;
	public GameObject colorPrefab;
	
	/// <summary>
	/// Looked up again on every Refresh, so RecalcStats and AddStat depend on Refresh having run
	/// first.
	/// </summary>
	private GameObject statBox;
	
	/// <summary>
	/// Holds either an instantiated prefab or a generated sprite object. previewObjName records
	/// which resource the prefab came from.
	/// </summary>
	private GameObject previewObj;
	private string previewObjName;
	
	public MetroListDataItem data;

	/// <summary>
	/// When set with a non-zero gunIndex, the title and the attached parts come from this saved
	/// configuration instead of the list data.
	/// </summary>
	public MetroGunSaveInfo customGun;
	public MetroEquipTab equipTab;
	/// <summary>
	/// Soldier id that has this item equipped, where 0 means none.
	/// </summary>
	public int equippedBy;
	public int selectedColor { get; set; }

	
	// Use this for initialization
	void Start () {
		// Only runs SetData for data assigned before Start.
		if (data) {
			SetData (data);
		}
	}
	
	void OnDestroy() {
		if (data) {
			// Unlinks the panel so the item no longer calls Refresh on a destroyed panel.
			data.RemoveRefreshLink (this);
		}
	}
	
	public void SetData (MetroListDataItem aData) {
		// The old item is unlinked before the new one is linked. aData must not be null, because
		// AddRefreshLink is called on it directly.
		if (data) {
			data.RemoveRefreshLink (this);	
		}
		data = aData;
		data.AddRefreshLink (this);
		Refresh ();
	}
	
	void Update() {
		// For some reason, you can't seem to instantiate a cloned prefab in Start, hence this situation here
		if (!previewObj && data.previewResourceString != string.Empty) {
			// Loading only happens while the panel's world x lies strictly between -4 and 3, so
			// panels scrolled far off screen stay without a model.
			if (transform.position.x < 3.0f && transform.position.x > -4.0f) {
				LoadPreviewResource();
			}
		}
		// For atlas items this keeps calling Refresh every frame in range until Refresh has
		// created the sprite preview.
		if (!previewObj && data.hasIconAtlas()) {
			if (transform.position.x < 3.0f && transform.position.x > -4.0f) {
				Refresh ();
			}
		}
	}
	
	void OnDisable() {
		// Destruction is skipped during the first 3 seconds after a level load. The current frame
		// is then handed to GarbageDay.
		if (previewObj && Time.timeSinceLevelLoad > 3.0f) {
			Destroy(previewObj);
			previewObj = null;
			GarbageDay.Instance.frameToGarbageCollect = Time.frameCount;
		}
	}
	
	public void RecalcStats() {
		// Reset the position and hide all stats
		for (int i = 0; i < statBox.transform.GetChildCount(); i++) {
			statBox.transform.GetChild(i).gameObject.SetActive (false);	
		}
		
		// With a Gun preview, base values come from the gun's raw fields and current values from
		// its Modified properties, so attached parts show in the bars. The temporary weapon exists
		// only to format these stats.
		Gun gun = (previewObj == null)?null:(previewObj.GetComponent<Gun>());
		if (gun != null) {
			MetroListDataWeapon tempWeapon = new MetroListDataWeapon();
			tempWeapon.usesBaseStats = true;
			tempWeapon.baseAccuracy = gun.accuracy;
			tempWeapon.baseDamage = gun.power;
			tempWeapon.baseFireDelay = gun.timeBetweenShots;
			tempWeapon.baseNoise = gun.noise;
			tempWeapon.baseWeight = gun.weight;
			
			tempWeapon.accuracy = gun.ModifiedAccuracy;
			tempWeapon.damage = gun.ModifiedPower;
			tempWeapon.fireDelay = gun.ModifiedTimeBetweenShots;
			tempWeapon.noise = gun.ModifiedNoiseUnmultiplied;
			tempWeapon.weight = gun.ModifiedWeight;
			
			tempWeapon.range = gun.range;
			// Add all of the new stats
			for (int i = 0; i < tempWeapon.GetStatCount(); i++) {
				AddStat (i, tempWeapon.GetStatName(i), tempWeapon.GetStatValue (i), tempWeapon.GetStatDesc(i));	
			}
			Object.Destroy (tempWeapon);
		} else {
			// Add all of the new stats
			for (int i = 0; i < data.GetStatCount(); i++) {
				AddStat (i, data.GetStatName(i), data.GetStatValue (i), data.GetStatDesc(i));	
			}
			
		}
	}
	
	public void Refresh() {
		statBox = MetroHelper.GetChild (transform, "StatItems").gameObject;
		RecalcStats();
		
		if (LocStrings.strings.ContainsKey(data.gameObject.name)) {
			// The title is localized when a key matching the item's object name exists. A custom
			// gun with a non-zero gunIndex shows its customName instead.
			MetroHelper.GetComponent<TextMesh>(transform, "Title").text = (customGun == null || customGun.gunIndex == 0)?(LocStrings.strings[data.gameObject.name]):(customGun.customName);
		} else {
			MetroHelper.GetComponent<TextMesh>(transform, "Title").text = (customGun == null || customGun.gunIndex == 0)?(data.gameObject.name):(customGun.customName);
		}
		MetroHelper.GetComponent<TextMesh>(transform, "Description").text = data.description;
		
		MetroHelper.GetComponent<MetroFullScreenButton>(transform, "FullScreenDownIcon").gameObject.SetActive(false);

		// Prefab previews are deliberately not loaded here. Update calls LoadPreviewResource once
		// the panel is in range.
		if (data.previewResourceString != string.Empty) {
			// Load the resource data (only once, there is also a timer function at the top to do it once visible for a while
			// needed this way as it is in a MetroScrollListWidget of which the object spawns <20 units away
		} else {	
			if (data.hasIconAtlas()) {
				// Any earlier preview is destroyed so that only one sprite object exists at a
				// time.
				if (previewObj != null) {
					Destroy (previewObj);
				}
				previewObj = new GameObject("PreviewObj");
				previewObj.transform.parent = transform.FindChild ("ItemDescription").gameObject.transform;
				previewObj.transform.localPosition = new Vector3 (463, -212, -40);
				UISprite sprite = previewObj.AddComponent<UISprite>();
				sprite.atlas = data.getIconAtlas();
				sprite.spriteName = data.icon;
				sprite.depth = 100;
				// Scale is the sprite's inner size times 2 times iconScaleMultiplier, so a 64×32
				// sprite with multiplier 1 becomes 128×64.
				previewObj.transform.localScale = new Vector3 (sprite.sprite.inner.width, sprite.sprite.inner.height, 1) * 2 * data.iconScaleMultiplier;
				
				MetroHelper.GetComponent<MetroFullscreenView>(transform, "White").SetFocus (previewObj);
				MetroHelper.GetComponent<MetroFullscreenView>(transform, "White").rotate = false;

				// The full-screen button is shown only when the preview carries a Gun.
				if (previewObj.GetComponent<Gun>() == null) {
					MetroHelper.GetComponent<MetroFullScreenButton>(transform, "FullScreenIcon").gameObject.SetActive(false);
				} else {
					MetroHelper.GetComponent<MetroFullScreenButton>(transform, "FullScreenIcon").gameObject.SetActive(true);
				}
			}
		}
		// A squad image overrides the other previews by hiding the full-screen view and its button
		// and loading a material from "SquadImages/". uvRect crops it to a fixed fraction of the
		// texture.
		if (data.previewSquadImage != null && data.previewSquadImage != string.Empty) {
			MetroHelper.GetComponent<MetroFullscreenView>(transform, "White").gameObject.SetActive (false);
			MetroHelper.GetComponent<MetroFullScreenButton>(transform, "FullScreenIcon").gameObject.SetActive (false);
			UITexture tex = MetroHelper.GetComponent<UITexture>(transform, "SquadPortrait");
			tex.material = Resources.Load ("SquadImages/" + data.previewSquadImage, typeof(Material)) as Material;
			tex.uvRect = new Rect (0, 0, 0.8398438f, 0.703125f);
		}
		
		
		Transform colorList = MetroHelper.GetChild (transform, "Colors");
		MetroSaveDataInventory inv = (MetroSaveDataInventory)MetroData.Instance.GetSave("Inventory");

		// Destroy existing color swatches
		for (int i = colorList.childCount-1; i >=0; i--) {
			Object.Destroy (colorList.GetChild (i).gameObject);
		}
		
		RefreshPurchaseData();
	}
	/// <summary>
	/// Instantiates the item's prefab only when there is none or the resource name changed. It then
	/// parents and positions it, strips the gun's default parts and reattaches parts from the
	/// custom gun or the weapon's included parts.
	/// </summary>
	private void LoadPreviewResource() {
		if (previewObj == null) {
			previewObj = (GameObject)GameObject.Instantiate (Resources.Load(data.previewResourceString) as GameObject);
		} else if (previewObjName != data.previewResourceString) {
			Object.Destroy (previewObj);
			previewObj = (GameObject)GameObject.Instantiate (Resources.Load(data.previewResourceString) as GameObject);
		}
		previewObjName = data.previewResourceString;
		previewObj.name = "PreviewObj";
		previewObj.transform.parent = transform.FindChild ("ItemDescription").gameObject.transform;
		previewObj.transform.localPosition = data.previewPosition;
		MetroListDataWeapon weaponData = (data as MetroListDataWeapon);
		Gun gunObj = previewObj.GetComponent<Gun>();
		
		// Strip all default parts from the gun for reconfiguring later
		if (gunObj != null) {
			gunObj.DetachPart (EquipmentPiece.EquipmentType.Barrel);
			gunObj.DetachPart (EquipmentPiece.EquipmentType.GasSystem);
			gunObj.DetachPart (EquipmentPiece.EquipmentType.Grip);
			gunObj.DetachPart (EquipmentPiece.EquipmentType.Magazine);
			gunObj.DetachPart (EquipmentPiece.EquipmentType.RailSystem);
			gunObj.DetachPart (EquipmentPiece.EquipmentType.SideRail);
			gunObj.DetachPart (EquipmentPiece.EquipmentType.SightsOptics);
			gunObj.DetachPart (EquipmentPiece.EquipmentType.Stock);
			gunObj.DetachPart (EquipmentPiece.EquipmentType.Trigger);
			gunObj.DetachPart (EquipmentPiece.EquipmentType.UpperRail);
		}

		
		if (customGun != null && customGun.gunIndex != 0) {
			// Make sure to attach all relevent parts
			gunObj.SetColor (EquipmentPiece.EquipmentType.Gun, customGun.baseGunColor);
			if(customGun.gripId != string.Empty) {
				gunObj.AttachPart ("MK_" + customGun.gripId, customGun.gripColor);
			}
			if (customGun.suppId != string.Empty) {
				gunObj.AttachPart ("MK_" + customGun.suppId, customGun.suppColor);
			}
			if (customGun.sightsId != string.Empty) {
				gunObj.AttachPart ("MK_" + customGun.sightsId, customGun.sightsColor);
			}
			if (customGun.irId != string.Empty) {
				gunObj.AttachPart ("MK_" + customGun.irId, customGun.irColor);
			}
			if (customGun.lightId != string.Empty) {
				gunObj.AttachPart ("MK_" + customGun.lightId, customGun.lightColor);
			}
			if (customGun.triggerId != string.Empty) {
				gunObj.AttachPart (customGun.triggerId, -1);
			}
			if (customGun.gasId != string.Empty) {
				gunObj.AttachPart (customGun.gasId, -1);
			}
		} else if (weaponData != null) {
			// Weapon list items don't actually have configurations attached to them, defaults come from the category bundles
			gunObj.SetColor (EquipmentPiece.EquipmentType.Gun, weaponData.includedParts.baseGunColor);
			if(weaponData.includedParts.gripId != string.Empty) {
				gunObj.AttachPart ("MK_" + weaponData.includedParts.gripId, weaponData.includedParts.gripColor);
			}
			if (weaponData.includedParts.suppId != string.Empty) {
				gunObj.AttachPart ("MK_" + weaponData.includedParts.suppId, weaponData.includedParts.suppColor);
			}
			if (weaponData.includedParts.sightsId != string.Empty) {
				gunObj.AttachPart ("MK_" + weaponData.includedParts.sightsId, weaponData.includedParts.sightsColor);
			}
			if (weaponData.includedParts.irId != string.Empty) {
				gunObj.AttachPart ("MK_" + weaponData.includedParts.irId, weaponData.includedParts.irColor);
			}
			if (weaponData.includedParts.lightId != string.Empty) {
				gunObj.AttachPart ("MK_" + weaponData.includedParts.lightId, weaponData.includedParts.lightColor);
			}
			if (weaponData.includedParts.triggerId != string.Empty) {
				gunObj.AttachPart (weaponData.includedParts.triggerId, -1);
			}
			if (weaponData.includedParts.gasId != string.Empty) {
				gunObj.AttachPart (weaponData.includedParts.gasId, -1);
			}
		}

		Bounds prefabSize = MetroHelper.GetChildBounds(previewObj.transform);
		Bounds containerSize = MetroHelper.GetChildBounds(transform);
		float newscale = containerSize.size.x / prefabSize.size.x;
		newscale = data.previewScale;
		// The applied scale is data.previewScale, used uniformly on all three axes.
		previewObj.transform.localScale = new Vector3(newscale, newscale, newscale);
		// Puts the whole preview hierarchy on layer 0.
		MetroHelper.SetChildLayers(previewObj.transform, 0);
		
		MetroHelper.GetComponent<MetroFullscreenView>(transform, "White").SetFocus (previewObj);
		MetroHelper.GetComponent<MetroFullscreenView>(transform, "White").rotate = true;

		if (previewObj.GetComponent<Gun>() == null) {
			MetroHelper.GetComponent<MetroFullScreenButton>(transform, "FullScreenIcon").gameObject.SetActive(false);
		} else {
			MetroHelper.GetComponent<MetroFullScreenButton>(transform, "FullScreenIcon").gameObject.SetActive(true);
		}


		// Stats are recalculated only after the parts are attached, so the Modified values include
		// them.
		RecalcStats();


	}
	
	/// <summary>
	/// Reuses an existing "Stat{index}" child or instantiates statPrefab. Stats sit in a
	/// three-column grid at x = 30 + (i%3)*236 and y = -20 - (i/3)*70, so index 4 lands at (266,
	/// -90). Slider values are rounded to 2 decimals.
	/// </summary>
	private void AddStat (int aIndex, string aName, float aValue, string desc) {
		GameObject newStat;
		Transform oldStat = MetroHelper.GetChild(statBox.transform, "Stat" + aIndex);
		if (oldStat != null) {
			newStat = oldStat.gameObject;
		} else {
			newStat = (GameObject)GameObject.Instantiate(statPrefab);
		}
		newStat.name = "Stat" + aIndex;
		newStat.transform.parent = statBox.transform;
		newStat.transform.localPosition = new Vector3 (30 + (aIndex % 3) * 236, -20 - (aIndex / 3) * 70, 0);
		newStat.transform.localScale = new Vector3(1, 1, 1);
		
		MetroHelper.GetComponent<TextMesh>(newStat.transform, "Name").text = aName;
		MetroHelper.GetComponent<TextMesh>(newStat.transform, "Description").text = desc;
		MetroHelper.GetComponent<UISlider>(newStat.transform, "Value").sliderValue = (float)System.Math.Round(aValue, 2);
		newStat.SetActive(true);
	}
	
	/// <summary>
	/// Chooses one button state in order of priority: equipped via equippedBy, a custom gun in use
	/// by a soldier, a plain equip tab, owned single-purchase, star-locked, and purchasable.
	/// Ownership means an inventory count above 0, or no silver cost and no IAP id.
	/// </summary>
	public void RefreshPurchaseData ()
	{
		MetroSaveDataInventory inv = (MetroSaveDataInventory)MetroData.Instance.GetSave("Inventory");
		GameObject purchaseLocked = MetroHelper.GetChild (transform, "Locked").gameObject;
		GameObject purchased = MetroHelper.GetChild (transform, "Owned").gameObject;
		GameObject purchasable = MetroHelper.GetChild (transform, "Purchasable").gameObject;
		GameObject purchaseableButton = MetroHelper.GetChild (transform, "PurchasableButton").gameObject;
		GameObject workbenchShortcut = MetroHelper.GetChild (transform, "WorkbenchShortcut").gameObject;
		int numStarsEarned = PlayerValues.totalStars;
		purchaseLocked.SetActive (false);
		purchased.SetActive (false);
		purchasable.SetActive (false);
		int numInInventory = inv.HasItem(data.gameObject.name);
		// Determine if the item has been purchased
		bool owned = numInInventory > 0;
		if (data.silverCost <= 0 && data.iapId == string.Empty) {
			owned = true; // all prizes awarded on day 1 should automatically be owned, as currently all free awards are defined this way
		}
		
		int soldierId, squadId;
		bool equipUi = false;
		// The workbench shortcut appears only when both an equip tab and a custom gun are set.
		if (equipTab != null && customGun != null) {
			workbenchShortcut.SetActive (true);
		} else {
			workbenchShortcut.SetActive (false);
		}
		
		MetroHelper.GetComponent<TextMesh>(transform, "EquippedLabel").gameObject.SetActive (false) ;
		// Count shows the equipping soldier's name. If that soldier is the one this equip tab is
		// showing, only the equipped label appears. Otherwise the button becomes a swap action
		// using MetroEquipTabEvent, with the unlock event removed and the purchase event disabled.
		if (equipTab != null && equippedBy != 0) {
			MetroHelper.GetComponent<UILabel>(transform, "Count").text = MetroData.Instance.GetSquaddieName(equippedBy);
			equipUi = true;
			if (equipTab.soldierID == equippedBy) {
				MetroHelper.GetComponent<TextMesh>(transform, "EquippedLabel").gameObject.SetActive (true) ;
			} else {
				purchasable.SetActive (true);		
				GameObject button = MetroHelper.GetChild (transform, "PurchasableButton").gameObject;
				MetroHelper.GetComponent<TextMesh>(button.transform, "Label").text = "<color='black'>" + LocStrings.strings["swap"].ToUpper() + "</color>";
				if (button.GetComponent<MetroUnlockEvent>() != null) {
					Object.Destroy (button.GetComponent<MetroUnlockEvent>());
				}
				MetroEquipTabEvent metroE = button.GetComponent<MetroEquipTabEvent>();
				if (!metroE) {
					metroE = button.AddComponent<MetroEquipTabEvent>();
				}
				if (button.GetComponent<MetroPurchaseItemEvent>() != null) {
					button.GetComponent<MetroPurchaseItemEvent>().enabled = false;
				}
			}
		} else if (equipTab != null && customGun != null && MetroOwnedWeaponList.GunIdInUse(customGun.gunIndex, out soldierId, out squadId)) {
			MetroHelper.GetComponent<UILabel>(transform, "Count").text = MetroData.Instance.GetSquaddieName(soldierId);
			equipUi = true;
			if (equipTab.soldierID == soldierId) {
				MetroHelper.GetComponent<TextMesh>(transform, "EquippedLabel").gameObject.SetActive (true) ;
			} else {
				purchasable.SetActive (true);		
				GameObject button = MetroHelper.GetChild (transform, "PurchasableButton").gameObject;
				MetroHelper.GetComponent<TextMesh>(transform, "Label").text = "<color='black'>" + LocStrings.strings["swap"].ToUpper() + "</color>";
				if (button.GetComponent<MetroUnlockEvent>() != null) {
					Object.Destroy (button.GetComponent<MetroUnlockEvent>());
				}
				MetroEquipTabEvent metroE = button.GetComponent<MetroEquipTabEvent>();
				if (!metroE) {
					metroE = button.AddComponent<MetroEquipTabEvent>();
				}
				if (button.GetComponent<MetroPurchaseItemEvent>() != null) {
					button.GetComponent<MetroPurchaseItemEvent>().enabled = false;
				}
			}
		} else if (equipTab != null) {
			// The equip tab with the item not equipped turns the same button into an "equip"
			// action.
			purchasable.SetActive (true);		
			GameObject button = MetroHelper.GetChild (transform, "PurchasableButton").gameObject;
			MetroHelper.GetComponent<TextMesh>(transform, "Label").text = "<color='black'>" + LocStrings.strings["equip"].ToUpper() + "</color>";
			if (button.GetComponent<MetroUnlockEvent>() != null) {
				Object.Destroy (button.GetComponent<MetroUnlockEvent>());
			}
			MetroEquipTabEvent metroE = button.GetComponent<MetroEquipTabEvent>();
			if (!metroE) {
				metroE = button.AddComponent<MetroEquipTabEvent>();
			}
			if (button.GetComponent<MetroPurchaseItemEvent>() != null) {
				button.GetComponent<MetroPurchaseItemEvent>().enabled = false;
			}
		} else if (owned && !data.multiPurchase) {
			purchased.SetActive (true);
			// The currently selected item shows a label and loses its select event. Otherwise the
			// owned button gets a MetroSelectItemEvent bound to this item.
			if (data.IsSelected()) {
				MetroHelper.GetChild (transform, "OwnedButton").gameObject.SetActive (false);
				MetroHelper.GetChild (transform, "OwnedLabel").gameObject.SetActive (true);
				MetroSelectItemEvent metroE = MetroHelper.GetChild (transform, "OwnedButton").gameObject.GetComponent<MetroSelectItemEvent>();
				if (metroE) {
					Object.Destroy (metroE);
				}
			} else {
				MetroHelper.GetChild (transform, "OwnedLabel").gameObject.SetActive (false);
				MetroHelper.GetChild (transform, "OwnedButton").gameObject.SetActive (true);
				MetroSelectItemEvent metroE = MetroHelper.GetChild (transform, "OwnedButton").gameObject.GetComponent<MetroSelectItemEvent>();
				if (metroE == null) {
					metroE = MetroHelper.GetChild (transform, "OwnedButton").gameObject.AddComponent<MetroSelectItemEvent>();
				}
				metroE.dataItem = data;
			}
		} else if (numStarsEarned < data.starsRequired) {
			// Shows how many stars are needed, as in "12" when starsRequired is 12.
			purchaseLocked.SetActive (true);
			UILabel lbl = MetroHelper.GetComponent<UILabel>(purchaseLocked.transform, "NumStarsText");
			lbl.text = "" + data.starsRequired;
		} else {
			purchasable.SetActive (true);
			MetroHelper.GetComponent<TextMesh>(purchasable.transform, "Label").text = "<color='black'>" + LocStrings.strings["purchase"].ToUpper() + "</color>";
			if (purchaseableButton.GetComponent<MetroUnlockEvent>() != null) {
				Object.Destroy (purchaseableButton.GetComponent<MetroUnlockEvent>());
			}
			MetroPurchaseItemEvent metroP = purchaseableButton.GetComponent<MetroPurchaseItemEvent>();
			if (!metroP) {
				metroP = purchaseableButton.AddComponent<MetroPurchaseItemEvent>();
			}
			// The purchase event is bound to both this item and this panel.
			metroP.dataItem = data;
			metroP.panel = this;
		}
		
		// Cost and star info are blanked for owned single-purchase items and for every equip-tab
		// panel.
		if ((owned && !data.multiPurchase) || equipTab != null) {
			MetroHelper.GetComponent<UILabel>(transform, "StarText").text = string.Empty;
			MetroHelper.GetChild (transform, "SilverIcon").gameObject.SetActive (false);
			MetroHelper.GetChild (transform, "StarIcon").gameObject.SetActive (false);
			MetroHelper.GetComponent<UILabel>(transform, "Cost").text = string.Empty;
		} else {
			if (data.iapId != string.Empty) {
				MetroHelper.GetChild (transform, "SilverIcon").gameObject.SetActive (false);
				if (IapManager.iapProducts != null && IapManager.iapProducts.Count > 0) {
					// The product key is the IAP id with underscores removed and lowercased, so
					// "gold_pack" becomes "goldpack".
					GoogleSkuInfo product = IapManager.iapProducts[data.iapId.Replace("_","").ToLower()];
					MetroHelper.GetComponent<UILabel>(transform, "Cost").text = product.price;	
				} else {
					MetroHelper.GetComponent<UILabel>(transform, "Cost").text = LocStrings.strings["storeNotAvailable"];
				}
			} else if (data.silverCost > 0) {
				MetroHelper.GetChild (transform, "SilverIcon").gameObject.SetActive (true);
				MetroHelper.GetComponent<UILabel>(transform, "Cost").text = string.Empty + data.silverCost;
			} else {
				MetroHelper.GetChild (transform, "SilverIcon").gameObject.SetActive (false);
				MetroHelper.GetComponent<UILabel>(transform, "Cost").text = string.Empty;
			}
			
			// The star requirement is shown only while the player still has fewer stars than
			// needed.
			if (data.starsRequired > 0 && numStarsEarned < data.starsRequired) {
				MetroHelper.GetComponent<UILabel>(transform, "StarText").text = string.Empty + data.starsRequired;
				MetroHelper.GetChild (transform, "StarIcon").gameObject.SetActive (true);
			} else {
				MetroHelper.GetComponent<UILabel>(transform, "StarText").text = string.Empty;
				MetroHelper.GetChild (transform, "StarIcon").gameObject.SetActive (false);
			}
			
		}
		// Equip states have already written a soldier name into Count. Otherwise Count shows the
		// quantity owned, but only for multi-purchase items.
		if (!equipUi) {
			if (numInInventory > 0 && data.multiPurchase) {
				MetroHelper.GetComponent<UILabel>(transform, "Count").text = numInInventory + string.Empty;
			}
			else {
				MetroHelper.GetComponent<UILabel>(transform, "Count").text = string.Empty;
			}
		}
	}
	
	public void goToWorkbench() {
		// Scrolls to the workbench panel, finds it by name and hands it the weapon and custom gun.
		// data must be a MetroListDataWeapon, or the cast throws.
		if (customGun != null && equipTab != null) {
			MetroUISlider.Instance.ScrollTo ("WorkbenchDetailsPanel");
			MetroWorkbenchDetailsPanel wbp = GameObject.Find ("WorkbenchDetailsPanel").GetComponent<MetroWorkbenchDetailsPanel>();
			wbp.SetData ((MetroListDataWeapon)data, customGun);
		}
	}
	
}
