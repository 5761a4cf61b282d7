// The start's builder of the menu scene "MetroUI": the objects that the Metro menu's code looks up by name or
// dereferences, with the inspector values its scene and prefabs would hold.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MenuScene
{
	// panels side by side, far enough apart that only the panel shown sits at x = 0 (MetroDetailPanel loads its preview there)
	const float PanelGap = 10000f;

	/// <summary>
	/// Each category gets a button on the market panel that jumps to its name plus Panel0, and a
	/// list tab of the same name whose data string is that category.
	/// </summary>
	static readonly string[] marketTabs = { "Guns", "Attachments", "Consumables", "GearHelmets", "GearUniforms", "GearVests" };
	/// <summary>
	/// Each name is used three ways in Build: as a campaign button, as a tab panel, and as that
	/// tab's data string. The button's jump target is the name plus Panel0.
	/// </summary>
	static readonly string[] missionTabs = { "ZMissionsKabul", "ZMissionsTurkey", "ZMissionsChina", "ZMissionsGermany",
		"ZMissionsKabulBomb", "ZMissionsTurkeyBomb", "ZMissionsChinaBomb", "ZMissionsGermanyBomb" };
	static readonly string[] gearTabs = { "GearHelmets", "GearUniforms", "GearVests" };
	/// <summary>
	/// Ids starting with _silver carry their silver amount in the rest of the id; the other ids add
	/// no silver.
	/// </summary>
	static readonly string[] iapIds = { "_silver4000", "_silver8000", "_silver18000", "_silver48000", "_silver100000",
		"JTFBundle", "GoldGuns", "PermanentSilverDouble", "PermanentXPDouble", "CharityPatch", "CharityPatch2" };
	/// <summary>
	/// Each name becomes an NGUI_GenericButton on the workbench panel, aimed at that panel.
	/// </summary>
	static readonly string[] workbenchButtons = { "ColorGun", "ColorGrip", "ColorSuppressor", "ColorOptic", "ColorIRDevice", "ColorLight",
		"EquipGrip", "EquipOptic", "EquipSuppressor", "EquipIRDevice", "EquipTrigger", "EquipLight", "EquipGasSystem" };

	/// <summary>
	/// The count of panels placed so far on the slider. Panel takes it as the next column and then
	/// increments it.
	/// </summary>
	static int column;

	/// <summary>
	/// Builds every root inactive, fills in the cross-references between them, and switches them on
	/// only at the end in a set order. The Prefabs root is never switched on.
	/// </summary>
	public static void Build()
	{
		// Reset so that a second Build lays its panels out again from x = 0, instead of continuing
		// past the last panel of the first.
		column = 0;
		// prefabs: templates kept under an inactive holder, so that they never wake and their clones come out active
		Transform prefabs = Root("Prefabs").transform;
		// The stat template holds a name text, a description text and a UISlider for the value. It
		// is given to both detail panels as statPrefab.
		GameObject stat = Make("Stat", prefabs);
		Make("Name", stat.transform, typeof(TextMesh));
		Make("Description", stat.transform, typeof(TextMesh));
		Make("Value", stat.transform, typeof(UISlider));
		GameObject card = Make("ItemCard", prefabs, typeof(MetroItemCard));
		Make("Name", card.transform, typeof(TextMesh));
		Make("Icon", card.transform, typeof(UISprite));
		Make("Count", card.transform, typeof(UILabel));
		// These are the jump cards for paging a gun list: the one with up set goes back, the other
		// forward. Both stay plain templates under Prefabs.
		GameObject prevCard = Make("PrevCard", prefabs, typeof(MetroListJump));
		prevCard.GetComponent<MetroListJump>().up = true;
		GameObject nextCard = Make("NextCard", prefabs, typeof(MetroListJump));

		GameObject soldierMeshes = Root("SoldierMeshes", typeof(MetroSoldierMeshes));
		// One built soldier model is given to all five prefab fields, so every one of them shows
		// the same body.
		PlayerCharacter soldier = Soldier(prefabs);
		MetroSoldierMeshes meshes = soldierMeshes.GetComponent<MetroSoldierMeshes>();
		meshes.prefabSeal = meshes.prefabSf = meshes.prefabRangers = meshes.prefabJtf2 = meshes.prefabSAS = soldier;

		GameObject header = Root("HeaderBar", typeof(MetroHeaderBar));
		Make("SilverLabel", header.transform, typeof(UILabel));
		Make("StarsLabel", header.transform, typeof(UILabel));
		// Header buttons are numbered from 1, so LabelButton1 jumps to MainPanel and LabelButton4
		// to MarketPanel. Each also carries a UILabel and a MetroColorIfPanel.
		string[] navPanels = { "MainPanel", "SquadPanel", "CampaignPanel", "MarketPanel", "ArmoryPanel", "StorePanel" };
		for (int i = 0; i < navPanels.Length; i++)
		{
			Jump("LabelButton" + (i + 1), header.transform, navPanels[i], typeof(UILabel), typeof(MetroColorIfPanel));
		}

		GameObject box = Root("MessageBox", typeof(MetroMessageBox));
		Make("InvisibleThis", box.transform);
		Make("Header", box.transform, typeof(TextMesh));
		Make("Label", box.transform, typeof(TextMesh));
		// OK is the only message-box event with OK set; both events hold the box itself as msgBox.
		GameObject ok = Make("OKButton", box.transform, typeof(MetroMessageBoxEvent));
		ok.GetComponent<MetroMessageBoxEvent>().OK = true;
		ok.GetComponent<MetroMessageBoxEvent>().msgBox = box.GetComponent<MetroMessageBox>();
		Make("OKLabel", ok.transform, typeof(TextMesh));
		GameObject cancel = Make("CancelButton", box.transform, typeof(MetroMessageBoxEvent));
		cancel.GetComponent<MetroMessageBoxEvent>().msgBox = box.GetComponent<MetroMessageBox>();
		Make("CancelLabel", cancel.transform, typeof(TextMesh));
		// The purchase controls sit under one object, and both arrows report their taps to the
		// message box.
		Transform purchase = Make("PurchaseStuff", box.transform).transform;
		Make("SilverCost", purchase, typeof(UILabel));
		Make("Amount", purchase, typeof(UILabel));
		Make("QTYLabel", purchase);
		Make("LeftArrow", purchase, typeof(NGUI_GenericButton)).GetComponent<NGUI_GenericButton>().target = box;
		Make("RightArrow", purchase, typeof(NGUI_GenericButton)).GetComponent<NGUI_GenericButton>().target = box;

		GameObject colorPicker = Root("ColorPicker", typeof(MetroColorpicker));
		// Six swatches, Swatch0 to Swatch5, each holding one of these colours in this order.
		Color[] swatches = { Color.white, Color.black, Color.red, Color.green, Color.blue, Color.yellow };
		for (int i = 0; i < swatches.Length; i++)
		{
			Make("Swatch" + i, colorPicker.transform, typeof(MetroColorSwatch)).GetComponent<MetroColorSwatch>().color = swatches[i];
		}
		GameObject equipmentPicker = Root("EquipmentPicker", typeof(MetroEquipmentpicker));
		Make("ChoiceName", equipmentPicker.transform, typeof(UILabel));
		// All three picker buttons report their taps to the equipment picker.
		foreach (string button in new[] { "PrevChoice", "NextChoice", "EquipChoice" })
		{
			Make(button, equipmentPicker.transform, typeof(NGUI_GenericButton)).GetComponent<NGUI_GenericButton>().target = equipmentPicker;
		}

		// the slider and its panels; each MetroItemListTab under it lays out its own panels from the catalogue
		GameObject sliderObject = Root("Slider", typeof(MetroUISlider));
		Transform slider = sliderObject.transform;
		MetroUISlider metroSlider = sliderObject.GetComponent<MetroUISlider>();

		// MainPanel is the first panel placed, so it takes column 0 and sits at x = 0.
		GameObject main = Panel("MainPanel", slider);
		Jump("Squads", main.transform, "SquadsPanel0");
		Make("GameCenterButton", main.transform, typeof(MetroGameCenterButton));
		Jump("Settings", main.transform, "SettingsPanel");

		// The workbench panel holds the gun-name field, which is bound back to this panel, plus
		// the fullscreen view and the colour and equip buttons.
		GameObject workbenchObject = Panel("WorkbenchDetailsPanel", slider, typeof(MetroWorkbenchDetailsPanel));
		MetroWorkbenchDetailsPanel workbench = workbenchObject.GetComponent<MetroWorkbenchDetailsPanel>();
		Make("GunName", workbenchObject.transform, typeof(UILabel), typeof(MetroNameGunEvent)).GetComponent<MetroNameGunEvent>().workbench = workbench;
		FullscreenView(workbenchObject.transform);
		foreach (string button in workbenchButtons)
		{
			Make(button, workbenchObject.transform, typeof(NGUI_GenericButton)).GetComponent<NGUI_GenericButton>().target = workbenchObject;
		}

		// This panel carries both a MetroItemListTab and a MetroEquipTab. Its soldierPanels names
		// match the Soldier1Panel to Soldier4Panel made in the loop below.
		GameObject equipTabObject = Panel("EquipTab", slider, typeof(MetroItemListTab), typeof(MetroEquipTab));
		MetroEquipTab equipTab = equipTabObject.GetComponent<MetroEquipTab>();
		equipTab.soldierPanels = new[] { "Soldier1Panel", "Soldier2Panel", "Soldier3Panel", "Soldier4Panel" };
		MetroItemListTab equipList = equipTabObject.GetComponent<MetroItemListTab>();
		// It gets an empty data string and an empty raw list here, whereas Tab sets only
		// dataString.
		equipList.dataString = string.Empty;
		equipList.rawData = new List<MetroListDataItem>();

		// Build uses two detail-panel templates. DetailPanel, with no equip tab, serves the squad,
		// market and equip-list tabs. EquipDetailPanel, bound to the equip tab, serves the
		// soldiers' gear and consumables tabs.
		GameObject detailPanel = DetailPanel("DetailPanel", prefabs, stat, null);
		GameObject equipPanel = DetailPanel("EquipDetailPanel", prefabs, stat, equipTab);
		equipList.detailPanelPrefab = detailPanel;
		GameObject missionPanel = MissionPanel(prefabs);

		// Placement order sets the columns. Squads, then PortraitPanel1 to 4, then the
		// confirmation panel, come right after the workbench and equip panels.
		Tab("Squads", slider, "Squads", detailPanel);
		// Squad creation runs through four portrait panels, indexed 1 to 4 by the soldier each
		// creates. They are stored from index 0 on the slider.
		MetroSquadCreationManager[] creators = new MetroSquadCreationManager[4];
		for (int i = 0; i < 4; i++)
		{
			creators[i] = PortraitPanel(i + 1, slider);
		}
		metroSlider.squadCreationManagers = creators;
		// The confirmation panel's start-over and complete buttons call only the first creator,
		// creators[0].
		metroSlider.squadConfirmationManager = ConfirmationPanel(slider, creators[0]);

		GameObject squadPanel = Panel("SquadPanel", slider);
		Jump("ChangeSquad", squadPanel.transform, "SquadsPanel0");
		MetroSelectToggle[] gunToggles = new MetroSelectToggle[4];
		for (int i = 1; i <= 4; i++)
		{
			// For soldier i, the squad panel gets a button Soldier i that jumps to Soldier i
			// Panel. Both panels get a preview of that squaddie.
			Jump("Soldier" + i, squadPanel.transform, "Soldier" + i + "Panel");
			SoldierPreview(squadPanel.transform, i);
			GameObject soldierPanel = Panel("Soldier" + i + "Panel", slider);
			SoldierPreview(soldierPanel.transform, i);
			foreach (string gear in gearTabs)
			{
				// Gear buttons jump to shared panels such as EquipGearHelmetsPanel0, the same
				// panels for every soldier.
				Jump(gear, soldierPanel.transform, "Equip" + gear + "Panel0");
			}
			for (int slot = 1; slot <= 2; slot++)
			{
				// Both slot buttons open the same consumables panel and differ only in
				// inventorySlot, 1 or 2.
				Jump("Slot" + slot, soldierPanel.transform, "EquipConsumablesPanel0", typeof(MetroSetInventorySlot)).GetComponent<MetroSetInventorySlot>().inventorySlot = slot;
			}
			// the soldier's guns: opening the list hands them to the equip tab for this soldier
			GameObject gunList = Make("GunList", soldierPanel.transform, typeof(MetroOwnedWeaponList));
			GunList(gunList, card, prevCard, nextCard, i, equipTabObject, workbench);
			// The list is hidden once wired; the Guns toggle below lists it in thingsToMakeActive.
			gunList.SetActive(false);
			// The toggle's colorChange is its own sprite, and its only thing to make active is
			// this soldier's gun list.
			gunToggles[i - 1] = Make("Guns", soldierPanel.transform, typeof(UISprite), typeof(MetroSelectToggle)).GetComponent<MetroSelectToggle>();
			gunToggles[i - 1].colorChange = gunToggles[i - 1].GetComponent<UISprite>();
			gunToggles[i - 1].thingsToMakeActive = new[] { gunList };
		}
		for (int i = 0; i < 4; i++)
		{
			// Each gun toggle's group is the other three toggles; for example, toggle 0 gets
			// toggles 1, 2 and 3. FindAll runs at once, so the lambda reads i while it still holds
			// this index.
			gunToggles[i].toggleGroup = Array.FindAll(gunToggles, t => t != gunToggles[i]);
		}
		foreach (string gear in gearTabs)
		{
			// Tabs such as EquipGearHelmets read the same data strings as the market's gear tabs
			// but use the equip detail panel.
			Tab("Equip" + gear, slider, gear, equipPanel);
		}
		// the soldier's own consumables (the market's tab shows the squad-wide ones)
		Tab("EquipConsumables", slider, string.Empty, equipPanel).rawData = MetroData.Instance.GetCategory("Consumables").FindAll(item => !item.globalConsumable);

		// Each mission gets a jump button here and a tab panel of the same name built from the
		// mission panel template.
		GameObject campaign = Panel("CampaignPanel", slider);
		foreach (string missions in missionTabs)
		{
			Jump(missions, campaign.transform, missions + "Panel0");
			Tab(missions, slider, missions, missionPanel);
		}

		// Market tab panels take the bare category names, e.g. Guns, and use the plain detail
		// panel.
		GameObject market = Panel("MarketPanel", slider);
		foreach (string category in marketTabs)
		{
			Jump(category, market.transform, category + "Panel0");
			Tab(category, slider, category, detailPanel);
		}

		GameObject armory = Panel("ArmoryPanel", slider);
		// The armory's list uses soldier id 0 and no detail tab. Unlike the soldiers' lists, it is
		// never hidden here.
		GunList(Make("GunList", armory.transform, typeof(MetroOwnedWeaponList)), card, prevCard, nextCard, 0, null, workbench);
		// Sellback places SellbackPanel in the column right after ArmoryPanel and puts its opening
		// button on the armory.
		Sellback(armory.transform, slider, prefabs);

		GameObject store = Panel("StorePanel", slider);
		foreach (string iapId in iapIds)
		{
			GameObject iapCard = Make(iapId, store.transform, typeof(MetroIapCard));
			MetroIapCard iap = iapCard.GetComponent<MetroIapCard>();
			iap.iapId = iapId;
			// The amount is the id's text after _silver, e.g. _silver18000 gives 18000, while
			// JTFBundle or GoldGuns give 0. int.Parse throws if a _silver id ends in anything but
			// digits.
			iap.silverToAdd = iapId.StartsWith("_silver") ? int.Parse(iapId.Substring("_silver".Length)) : 0;
			iap.iapName = Make("Name", iapCard.transform, typeof(TextMesh)).GetComponent<TextMesh>();
			iap.iacAmount = Make("Amount", iapCard.transform, typeof(TextMesh)).GetComponent<TextMesh>();
			iap.price = Make("Price", iapCard.transform, typeof(TextMesh)).GetComponent<TextMesh>();
			iap.silverIcon = Make("SilverIcon", iapCard.transform, typeof(UISprite)).GetComponent<UISprite>();
		}
		// The restore button names its method here; its target is set once the IapManager exists.
		UIButtonMessage restore = Make("RestoreButton", store.transform, typeof(UIButtonMessage)).GetComponent<UIButtonMessage>();
		restore.functionName = "RestorePurchases";

		// switched on in the order the code needs: the soldier meshes and the header before the panels that call them,
		// the slider (Awake) before the lists under it (OnEnable)
		Root("GarbageDay", typeof(GarbageDay)).SetActive(true);
		GameObject iapManager = Root("IapManager", typeof(IapManager));
		iapManager.GetComponent<IapManager>().IAPRestoreRoot = store;
		// Taps on the restore button go to the IapManager, which also gets the store panel as its
		// restore root.
		restore.target = iapManager;
		// the volume sliders start after the IapManager, which brings the AudioController
		GameObject settings = Panel("SettingsPanel", slider);
		// Music is the only slider with music set; SFX keeps the component's default.
		Make("Music", settings.transform, typeof(UISlider), typeof(MetroSliderSave)).GetComponent<MetroSliderSave>().music = true;
		Make("SFX", settings.transform, typeof(UISlider), typeof(MetroSliderSave));
		// Each cloud button carries PlayerPrefsCloud on its own object, beside the UIButtonMessage
		// naming SendToCloud or LoadFromCloud.
		Make("BackupToCloud", settings.transform, typeof(PlayerPrefsCloud), typeof(UIButtonMessage)).GetComponent<UIButtonMessage>().functionName = "SendToCloud";
		Make("RestoreFromCloud", settings.transform, typeof(PlayerPrefsCloud), typeof(UIButtonMessage)).GetComponent<UIButtonMessage>().functionName = "LoadFromCloud";
		iapManager.SetActive(true);
		soldierMeshes.SetActive(true);
		header.SetActive(true);
		box.SetActive(true);
		colorPicker.SetActive(true);
		equipmentPicker.SetActive(true);
		// The slider goes last, so every panel, tab and list under it wakes together, after the
		// other roots are already on.
		sliderObject.SetActive(true);
	}

	// a scene root, off until the whole scene is built
	static GameObject Root(string name, params Type[] components)
	{
		// The root is off before any component is added, so no component wakes until the caller
		// switches the root on.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	/// <summary>
	/// Creates a child at its parent's local origin and adds the given components in order; the
	/// child stays as active as its parent.
	/// </summary>
	static GameObject Make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		return go;
	}

	// a panel of the slider, beside the one before
	static GameObject Panel(string name, Transform slider, params Type[] components)
	{
		GameObject panel = Make(name, slider, components);
		// Column n sits at x = n times PanelGap; for example, the third panel placed (column 2)
		// sits at x = 20000.
		panel.transform.localPosition = new Vector3(PanelGap * column++, 0f, 0f);
		return panel;
	}

	static GameObject Jump(string name, Transform parent, string panelName, params Type[] components)
	{
		GameObject button = Make(name, parent, components);
		// The jump component is added after the given components and names the panel the button
		// opens.
		button.AddComponent<MetroJumpToEvent>().panelName = panelName;
		return button;
	}

	/// <summary>
	/// Makes a list-tab panel in the next column. dataString names the catalogue category it reads,
	/// and detailPanelPrefab is the template for its items.
	/// </summary>
	static MetroItemListTab Tab(string name, Transform slider, string dataString, GameObject detailPanelPrefab)
	{
		MetroItemListTab tab = Panel(name, slider, typeof(MetroItemListTab)).GetComponent<MetroItemListTab>();
		tab.dataString = dataString;
		tab.detailPanelPrefab = detailPanelPrefab;
		return tab;
	}

	/// <summary>
	/// Wires one owned-gun list with the shared card templates, Guns as the inventory category and
	/// equipped guns included. soldierID is 0 for the armory and 1 to 4 for the soldier panels.
	/// </summary>
	static void GunList(GameObject go, GameObject card, GameObject prevCard, GameObject nextCard, int soldierID, GameObject detailTab, MetroWorkbenchDetailsPanel workbench)
	{
		MetroOwnedWeaponList list = go.GetComponent<MetroOwnedWeaponList>();
		list.cardPrefab = card;
		list.prevPrefab = prevCard;
		list.nextPrefab = nextCard;
		list.useInventoryCategory = "Guns";
		list.soldierID = soldierID;
		list.detailTab = detailTab;
		list.workbench = workbench;
		list.includeEquippedGuns = true;
	}

	// the sell-back screen: its button wires both lists; on the screen, two toggles show one list each, which fills
	// itself when shown
	static void Sellback(Transform armory, Transform slider, Transform prefabs)
	{
		// The sell-back lists use their own card and jump templates, kept under Prefabs like the
		// others.
		GameObject card = Make("SellCard", prefabs, typeof(MetroItemListCustomCard));
		Make("Name", card.transform, typeof(TextMesh));
		Make("Count", card.transform, typeof(UILabel));
		Make("SilverCost", card.transform, typeof(TextMesh));
		Make("Icon", card.transform, typeof(UISprite));
		GameObject prevCard = Make("SellPrevCard", prefabs, typeof(MetroItemListCustomJump));
		prevCard.GetComponent<MetroItemListCustomJump>().up = true;
		GameObject nextCard = Make("SellNextCard", prefabs, typeof(MetroItemListCustomJump));
		GameObject panel = Panel("SellbackPanel", slider);
		MetroItemListCustom[] lists = new MetroItemListCustom[2];
		MetroSelectToggle[] toggles = new MetroSelectToggle[2];
		string[] names = { "Guns", "Items" };
		for (int i = 0; i < 2; i++)
		{
			lists[i] = Make(names[i] + "List", panel.transform, typeof(MetroItemListCustom)).GetComponent<MetroItemListCustom>();
			lists[i].cardPrefab = card;
			lists[i].prevPrefab = prevCard;
			lists[i].nextPrefab = nextCard;
			toggles[i] = Make(names[i], panel.transform, typeof(UISprite), typeof(MetroSelectToggle)).GetComponent<MetroSelectToggle>();
			toggles[i].colorChange = toggles[i].GetComponent<UISprite>();
			toggles[i].thingsToMakeActive = new[] { lists[i].gameObject };
		}
		// The two toggles form a pair, each the only member of the other's group.
		toggles[0].toggleGroup = new[] { toggles[1] };
		toggles[1].toggleGroup = new[] { toggles[0] };
		// The opening button lives on the armory and holds both lists, plus a panel name that
		// matches the panel placed above.
		MetroShowSellback sellback = Make("Sellback", armory, typeof(MetroShowSellback)).GetComponent<MetroShowSellback>();
		sellback.gunList = lists[0];
		sellback.itemList = lists[1];
		sellback.panelName = "SellbackPanel";
	}

	// "ItemDescription" holding the "White" view, "Stats" beside it, and the buttons that open and close it
	static void FullscreenView(Transform panel)
	{
		Transform description = Make("ItemDescription", panel).transform;
		MetroFullscreenView view = Make("White", description, typeof(MetroFullscreenView)).GetComponent<MetroFullscreenView>();
		view.onButton = Make("FullScreenIcon", panel, typeof(MetroFullScreenButton)).GetComponent<MetroFullScreenButton>();
		view.offButton = Make("FullScreenDownIcon", panel, typeof(MetroFullScreenButton)).GetComponent<MetroFullScreenButton>();
		// The off button starts hidden, so only the on button is shown at first.
		view.offButton.gameObject.SetActive(false);
		Make("Stats", panel);
	}

	/// <summary>
	/// Builds a detail-panel template under Prefabs; equipTab is null for the plain panel.
	/// </summary>
	static GameObject DetailPanel(string name, Transform prefabs, GameObject stat, MetroEquipTab equipTab)
	{
		GameObject panel = Make(name, prefabs, typeof(MetroDetailPanel));
		MetroDetailPanel detail = panel.GetComponent<MetroDetailPanel>();
		detail.statPrefab = stat;
		detail.equipTab = equipTab;
		Transform t = panel.transform;
		FullscreenView(t);
		// The title and description go under the ItemDescription that FullscreenView made, so
		// FullscreenView must run first.
		Make("Title", t.Find("ItemDescription"), typeof(TextMesh));
		Make("Description", t.Find("ItemDescription"), typeof(TextMesh));
		// In a detail panel the fullscreen-on button starts hidden as well, unlike on the
		// workbench.
		t.Find("FullScreenIcon").gameObject.SetActive(false);
		Make("StatItems", MetroHelper.GetChild(t, "Stats"));
		Make("SquadPortrait", t, typeof(UITexture));
		Make("Colors", t);
		Make("NumStarsText", Make("Locked", t).transform, typeof(UILabel));
		GameObject owned = Make("Owned", t);
		Make("OwnedButton", owned.transform);
		Make("OwnedLabel", owned.transform);
		GameObject purchasableButton = Make("PurchasableButton", Make("Purchasable", t).transform);
		Make("Label", purchasableButton.transform, typeof(TextMesh));
		// The shortcut sends goToWorkbench to the detail panel itself.
		UIButtonMessage shortcut = Make("WorkbenchShortcut", t, typeof(UIButtonMessage)).GetComponent<UIButtonMessage>();
		shortcut.target = panel;
		shortcut.functionName = "goToWorkbench";
		Make("EquippedLabel", t, typeof(TextMesh));
		Make("Count", t, typeof(UILabel));
		Make("StarText", t, typeof(UILabel));
		Make("Cost", t, typeof(UILabel));
		Make("SilverIcon", t);
		Make("StarIcon", t);
		return panel;
	}

	static GameObject MissionPanel(Transform prefabs)
	{
		GameObject panel = Make("MissionPanel", prefabs, typeof(MetroMissionPanel));
		Transform t = panel.transform;
		Make("OpTitle", t, typeof(TextMesh));
		Make("OpObjective", t, typeof(TextMesh));
		Make("MissionType", t, typeof(TextMesh));
		Make("Art", t, typeof(UITexture));
		Make("Flag", t, typeof(UISprite));
		Make("NumStarsText", Make("Locked", t).transform, typeof(UILabel));
		Make("UseUAVText", t, typeof(TextMesh));
		MetroSelectToggle uav = Make("UseUAV", t, typeof(UISprite), typeof(MetroSelectToggle)).GetComponent<MetroSelectToggle>();
		uav.colorChange = uav.GetComponent<UISprite>();
		uav.isUAV = true;
		// The UAV toggle has an empty group, so switching it touches no other toggle.
		uav.toggleGroup = new MetroSelectToggle[0];
		MetroSelectToggle[] difficulties = new MetroSelectToggle[5];
		for (int i = 1; i <= 5; i++)
		{
			// Five difficulty cards, Difficulty1 to Difficulty5, each holding its number, a locked
			// label and four stars, Star1 to Star4.
			GameObject difficulty = Make("Difficulty" + i, t, typeof(MetroDifficultyCard), typeof(UISprite), typeof(MetroSelectToggle));
			difficulty.GetComponent<MetroDifficultyCard>().difficulty = i;
			difficulties[i - 1] = difficulty.GetComponent<MetroSelectToggle>();
			difficulties[i - 1].colorChange = difficulty.GetComponent<UISprite>();
			// Only the first difficulty starts selected.
			difficulties[i - 1].selected = i == 1;
			Make("NumStarsText", Make("DifficultyLocked", difficulty.transform).transform, typeof(UILabel));
			for (int star = 1; star <= 4; star++)
			{
				Make("Star" + star, difficulty.transform);
			}
		}
		for (int i = 0; i < 5; i++)
		{
			difficulties[i].toggleGroup = Array.FindAll(difficulties, d => d != difficulties[i]);
		}
		// The launch event holds the UAV toggle, all five difficulty toggles and the best-time
		// text.
		MetroSceneEvent launch = Make("Continue", t, typeof(MetroSceneEvent)).GetComponent<MetroSceneEvent>();
		launch.useUAV = uav;
		launch.difficulty = difficulties;
		launch.lblBestTime = Make("BestTime", t, typeof(TextMesh)).GetComponent<TextMesh>();
		return panel;
	}

	/// <summary>
	/// A creation panel for squaddie index 1 to 4, placed in the next column.
	/// </summary>
	static MetroSquadCreationManager PortraitPanel(int index, Transform slider)
	{
		GameObject panel = Panel("PortraitPanel" + index, slider, typeof(MetroSquadCreationManager));
		Transform t = panel.transform;
		MetroSquadCreationManager creator = panel.GetComponent<MetroSquadCreationManager>();
		creator.soldierPreview = Make("SoldierPreview", t, typeof(MetroSoldierPreview)).GetComponent<MetroSoldierPreview>();
		creator.soldierPreview.squaddieIndex = index;
		creator.soldierPreview.creationMode = true;
		creator.soldierPreview.creationGunName = string.Empty;
		creator.portrait = Make("Portrait", t, typeof(UITexture)).GetComponent<UITexture>();
		creator.firstNameText = Make("FirstName", t, typeof(UILabel)).GetComponent<UILabel>();
		creator.lastNameText = Make("LastName", t, typeof(UILabel)).GetComponent<UILabel>();
		creator.classText = Make("Class", t, typeof(TextMesh)).GetComponent<TextMesh>();
		creator.classDetails = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			// One detail object for each class number from 0 to 5, named by
			// CharacterInfo.SpecNameFromInt.
			creator.classDetails[i] = Make(CharacterInfo.SpecNameFromInt(i), t);
		}
		// Each button is named after the creator method it calls.
		foreach (string method in new[] { "prevPortrait", "nextPortrait", "prevSpecialization", "nextSpecialization", "editFirstName", "editLastName", "nextSoldier" })
		{
			CreationButton(method, t, method, creator);
		}
		return creator;
	}

	static void CreationButton(string name, Transform parent, string method, MetroSquadCreationManager creator)
	{
		MetroSquadCreationButton button = Make(name, parent, typeof(MetroSquadCreationButton)).GetComponent<MetroSquadCreationButton>();
		button.methodToCall = method;
		button.squadCreationManager = creator;
	}

	// a soldier of the selected squad: his model (with gear and gun), name, class and level; off until the slider shows
	// its panel
	static void SoldierPreview(Transform panel, int index)
	{
		Transform preview = Make("SoldierPreview" + index, panel, typeof(MetroSoldierPreview)).transform;
		preview.gameObject.SetActive(false);
		preview.GetComponent<MetroSoldierPreview>().squaddieIndex = index;
		// The name label starts with placeholder text.
		Make("Name", preview, typeof(UILabel)).GetComponent<UILabel>().text = "Placeholder Name";
		Make("Class", preview, typeof(TextMesh));
		Make("Level", preview, typeof(UILabel));
	}

	static MetroSquadConfirmationManager ConfirmationPanel(Transform slider, MetroSquadCreationManager creator)
	{
		GameObject panel = Panel("SquadConfirmationPanel", slider, typeof(MetroSquadConfirmationManager));
		Transform t = panel.transform;
		MetroSquadConfirmationManager confirmation = panel.GetComponent<MetroSquadConfirmationManager>();
		confirmation.soldierPortraits = new UITexture[4];
		confirmation.soldierNames = new UILabel[4];
		confirmation.soldierClasses = new TextMesh[4];
		for (int i = 0; i < 4; i++)
		{
			Transform soldier = Make("Soldier" + (i + 1), t, typeof(MetroJumpToCreateSoldier)).transform;
			// The confirmation's soldiers are named Soldier1 to Soldier4 but carry soldierIndex 0
			// to 3.
			soldier.GetComponent<MetroJumpToCreateSoldier>().soldierIndex = i;
			confirmation.soldierPortraits[i] = Make("Portrait", soldier, typeof(UITexture)).GetComponent<UITexture>();
			confirmation.soldierNames[i] = Make("Name", soldier, typeof(UILabel)).GetComponent<UILabel>();
			confirmation.soldierClasses[i] = Make("Class", soldier, typeof(TextMesh)).GetComponent<TextMesh>();
		}
		// The squad name text also carries the button that starts its keyboard.
		confirmation.squadNameText = Make("SquadName", t, typeof(UILabel), typeof(MetroSquadConfirmationButton)).GetComponent<UILabel>();
		confirmation.squadNameText.GetComponent<MetroSquadConfirmationButton>().methodToCall = "startSquadNameKeyboard";
		CreationButton("StartOver", t, "startOver", creator);
		CreationButton("Complete", t, "completeCreation", creator);
		return confirmation;
	}

	// the soldier model MetroSoldierMeshes puts on the squad panels: a PlayerCharacter with the parts it dresses
	static PlayerCharacter Soldier(Transform prefabs)
	{
		GameObject go = Make("Soldier", prefabs, typeof(Animator), typeof(PlayerCharacter));
		PlayerCharacter soldier = go.GetComponent<PlayerCharacter>();
		// The model gets a CharacterInfo built from two empty strings, plus the transforms it
		// dresses, all children of the model.
		soldier.myInfo = new CharacterInfo(string.Empty, string.Empty);
		soldier.gunHandle = Make("GunHandle", go.transform).transform;
		soldier.internalCameraPivot = Make("CameraPivot", go.transform).transform;
		soldier.patchParent = Make("PatchParent", go.transform).transform;
		soldier.headCenter = Make("HeadCenter", go.transform).transform;
		soldier.skinRenderer = Make("Skin", go.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
		soldier.ikLimb = Make("LeftArmIK", go.transform, typeof(IKLimb)).GetComponent<IKLimb>();
		// The IK target and the elbow target are both children of the limb object.
		soldier.ikLimb.target = Make("Target", soldier.ikLimb.transform).transform;
		soldier.ikLimb.elbowTarget = Make("ElbowTarget", soldier.ikLimb.transform).transform;
		return soldier;
	}
}
