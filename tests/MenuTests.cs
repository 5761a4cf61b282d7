/*
 * Drives the Metro menu through its behaviour. The first class builds menu components by hand and
 * steps frames. The second starts the MetroUI scene and acts through Play.Run text commands and
 * the Jump, Tap, Text, Panel and Type helpers. Small helpers chain the usual routes: OpenPurchase
 * reaches a market card's buy button, Buy confirms it, CreateSquad completes squad creation, and
 * GunOnWorkbench opens the one bought gun. Shared state is MetroData.Instance, PlayerPrefs and
 * static player values. Several tests call Play.Start or QuitAndStart twice and check what carried
 * over. The purchase and sell-back numbers assume the 1500 silver the menu shows after a fresh
 * start.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Component tests that create menu objects directly instead of loading the menu scene, advancing
/// time with Frames.
/// </summary>
public class MenuTests : GameTest
{
	[Fact]
	public void WidgetMarkedForAndroidHidesItself()
	{
		// Both objects carry MetroHideOnAndroid but only the second has hideAndroid cleared, so
		// the two asserts isolate that flag.
		GameObject widget = new GameObject("RestoreButton", typeof(MetroHideOnAndroid));
		GameObject kept = new GameObject("OtherButton", typeof(MetroHideOnAndroid));
		kept.GetComponent<MetroHideOnAndroid>().hideAndroid = false;
		// One frame is stepped so the components act before activeSelf is read.
		Frames(1);
		Assert.False(widget.activeSelf);
		Assert.True(kept.activeSelf);
	}
	[Fact]
	public void CardListOffersANextPageOnlyWhileItemsAreLeft()
	{
		GameObject listObject = new GameObject("List");
		// The object stays inactive while the component, prefabs and callback are wired up, so
		// nothing on it is enabled until everything it needs is set.
		listObject.SetActive(false);
		MetroItemListCustom list = listObject.AddComponent<MetroItemListCustom>();
		list.cardPrefab = new GameObject("Card", typeof(MetroItemListCustomCard));
		// A single jump prefab serves as both the previous-page and next-page card.
		list.prevPrefab = list.nextPrefab = new GameObject("Jump", typeof(MetroItemListCustomJump));
		// The delegate captures this local, so changing it later changes what the next refresh
		// returns.
		int count = 15;
		// The callback fills two parallel lists, one item and one display entry per index, from 0
		// up to count minus one.
		list.onRefreshData = delegate(out System.Collections.Generic.List<object> items, out System.Collections.Generic.List<MetroCardDisplayData> displays)
		{
			items = new System.Collections.Generic.List<object>();
			displays = new System.Collections.Generic.List<MetroCardDisplayData>();
			for (int i = 0; i < count; i++)
			{
				items.Add(i);
				displays.Add(new MetroCardDisplayData("Item" + i, null, "Icon"));
			}
		};
		// a full first page holds 15 cards; after the 16 cards come the previous-page and the next-page card
		listObject.SetActive(true);
		Frames(1);
		// With 16 card slots at children 0 to 15 and the previous-page card at 16, child 17 is the
		// next-page card. With 15 items nothing is left over, so it stays hidden.
		Assert.False(listObject.transform.Find("CurrPage").GetChild(17).gameObject.activeSelf);

		// Sixteen items leave one beyond the first page, so the next-page card must now show.
		count = 16;
		// Deactivating and reactivating the list makes it refresh again through onRefreshData with
		// the new count.
		listObject.SetActive(false);
		listObject.SetActive(true);
		Frames(1);
		Assert.True(listObject.transform.Find("CurrPage").GetChild(17).gameObject.activeSelf);
	}
}

// The Metro menu's jobs that the menu scene tests leave out, played through the start's typed commands.
public class MenuJobTests : GameTest
{
	/// <summary>
	/// Returns the text form of a component member as the field command reports it. Callers
	/// therefore compare strings such as "0.5" or "True" rather than typed values.
	/// </summary>
	static string Field(string path, string component, string member)
	{
		return Play.Run("field " + path + " " + component + " " + member);
	}

	// opens the market tab and taps the purchase button of one of its panels
	static void OpenPurchase(string tab, int panel)
	{
		// LabelButton4 is the market tab, which the main-panel test confirms by reading
		// MarketPanel after it.
		Jump("HeaderBar/LabelButton4");
		Jump("Slider/MarketPanel/" + tab);
		// The path is built from tab and panel. For example, ("Consumables", 3) taps
		// Slider/Consumables/ConsumablesPanel3/Purchasable/PurchasableButton.
		Tap("Slider/" + tab + "/" + tab + "Panel" + panel + "/Purchasable/PurchasableButton");
	}

	/// <summary>
	/// Confirms the purchase at the default amount of 1, which the quantity test shows the box
	/// starts at. The buy only goes through if silver covers the price.
	/// </summary>
	static void Buy(string tab, int panel)
	{
		OpenPurchase(tab, panel);
		Tap("MessageBox/OKButton");
	}

	/// <summary>
	/// Walks squad creation: opens the squad tab, picks the owned first squad and steps each of the
	/// four portrait panels once before completing. The main panel stays shut until this has run.
	/// </summary>
	static void CreateSquad()
	{
		Jump("HeaderBar/LabelButton2");
		Jump("Slider/SquadPanel/ChangeSquad");
		Jump("Slider/Squads/SquadsPanel0/Owned/OwnedButton");
		for (int i = 1; i <= 4; i++)
		{
			Jump("Slider/PortraitPanel" + i + "/nextSoldier");
		}
		Jump("Slider/SquadConfirmationPanel/Complete");
	}

	// the only gun bought, from the armory onto the workbench
	static MetroGunSaveInfo GunOnWorkbench()
	{
		Jump("HeaderBar/LabelButton5");
		// Opens the first card of the armory's current page, which is the bought gun when only one
		// gun has been bought.
		Jump("Slider/ArmoryPanel/GunList/CurrPage/ItemCard(Clone)");
		Assert.Equal("WorkbenchDetailsPanel", Panel());
		// Returns the live save entry, so edits made on the workbench panel afterwards can be read
		// straight off the returned object.
		return MetroSaveDataGuns.GunSave[1];
	}

	static void Restore()
	{
		// Two frames follow so the store's restore result is handled before the callers assert on
		// it.
		Tap("Slider/StorePanel/RestoreButton");
		Play.Run("frames 2");
	}

	[Fact]
	public void DetailPanelShowsTheStatsOfItsItem()
	{
		Play.Start("MetroUI");
		Jump("HeaderBar/LabelButton4");
		Jump("Slider/MarketPanel/Guns");
		string gun = "Slider/Guns/GunsPanel0/";
		Assert.Equal("AR-15 Carbine", Text(gun + "ItemDescription/Title"));
		string stat = gun + "Stats/StatItems/Stat";
		Assert.Equal("Damage", Text(stat + "3/Name"));
		// A damage of 100 is shown as a bar at 0.5.
		Assert.Equal("100", Text(stat + "3/Description"));
		Assert.Equal("0.5", Field(stat + "3/Value", "UISlider", "sliderValue"));
		Assert.Equal("Rate of fire", Text(stat + "4/Name"));
		Assert.Equal("0.3 sec/shot", Text(stat + "4/Description"));
		Assert.Equal("0.85", Field(stat + "4/Value", "UISlider", "sliderValue"));
		// The gun panel has a fifth stat row; the helmet panel below has only one.
		Assert.Equal("active", Play.Run("active " + stat + "5"));

		string helmet = "Slider/GearHelmets/GearHelmetsPanel1/Stats/StatItems/Stat";
		Assert.Equal("Health", Text(helmet + "1/Name"));
		Assert.Equal("+12", Text(helmet + "1/Description"));
		Assert.Equal("0.62", Field(helmet + "1/Value", "UISlider", "sliderValue"));
		// The helmet's second stat row is never created, so the active command answers with an
		// error rather than "inactive".
		Assert.StartsWith("error: no object", Play.Run("active " + helmet + "2"));
		// Helmet panels hide the full-screen icon that the gun panels use.
		Assert.Equal("inactive", Play.Run("active Slider/GearHelmets/GearHelmetsPanel1/FullScreenIcon"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void AttachmentStatBarsShowTheStatsTheirNamesSay()
	{
		Play.Start("MetroUI");
		// suppressor: accuracy, mobility, noise, damage
		string suppressor = "Slider/Attachments/AttachmentsPanel2/Stats/StatItems/Stat";
		Assert.Equal("Noise", Text(suppressor + "2/Name"));
		Assert.Equal("0", Field(suppressor + "2/Value", "UISlider", "sliderValue"));
		// The suppressor's third bar is checked only for its value.
		Assert.Equal("0.42", Field(suppressor + "3/Value", "UISlider", "sliderValue"));
		// trigger: accuracy, noise, rate of fire (fire delay -0.05)
		string trigger = "Slider/Attachments/AttachmentsPanel4/Stats/StatItems/Stat";
		Assert.Equal("Noise", Text(trigger + "1/Name"));
		Assert.Equal("0.5", Field(trigger + "1/Value", "UISlider", "sliderValue"));
		Assert.Equal("Rate of fire", Text(trigger + "2/Name"));
		// The 0.05 cut in fire delay shows as a rate-of-fire bar at 0.58.
		Assert.Equal("0.58", Field(trigger + "2/Value", "UISlider", "sliderValue"));
	}

	[Fact]
	public void PurchaseQuantityArrowsPriceTheAmountAndSilverLimitsTheBuy()
	{
		Play.Start("MetroUI");
		// ConsumablesPanel3 holds the defibrillator, as the inventory check at the end confirms.
		OpenPurchase("Consumables", 3);
		Assert.Equal("1", Play.Run("label MessageBox/PurchaseStuff/Amount"));
		for (int i = 0; i < 3; i++)
		{
			Tap("MessageBox/PurchaseStuff/RightArrow");
		}
		// Starting from 1, three right-arrow taps give 4, and 4 at 400 each gives the 1600 cost.
		Assert.Equal("4", Play.Run("label MessageBox/PurchaseStuff/Amount"));
		Assert.Equal("1600", Play.Run("label MessageBox/PurchaseStuff/SilverCost"));
		// 1600 is more than the 1500 silver, so OK leaves the box open and takes nothing.
		Tap("MessageBox/OKButton");
		Assert.Equal("active", Play.Run("active MessageBox"));
		Assert.Equal(1500, MetroData.Instance.Silver);

		// One left-arrow tap brings the amount to 3, and 3 × 400 gives the 1200 cost.
		Tap("MessageBox/PurchaseStuff/LeftArrow");
		Assert.Equal("1200", Play.Run("label MessageBox/PurchaseStuff/SilverCost"));
		Tap("MessageBox/OKButton");
		Assert.Equal("inactive", Play.Run("active MessageBox"));
		// 1500 − 1200 leaves 300, which must reach both the header label and the saved data.
		Assert.Equal("300", Play.Run("label HeaderBar/SilverLabel"));
		Assert.Equal(3, MetroData.Instance.CreateInventoryObject().HasItem("conDefibrillator"));
		// The card's count label is updated along with the inventory.
		Assert.Equal("3", Play.Run("label Slider/Consumables/ConsumablesPanel3/Count"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void PurchaseQuantityStaysBetweenOneAndNinetyEightAndSingleItemsHaveNoArrows()
	{
		Play.Start("MetroUI");
		OpenPurchase("Consumables", 0);
		// The left arrow at 1 does not go below 1.
		Tap("MessageBox/PurchaseStuff/LeftArrow");
		Assert.Equal("1", Play.Run("label MessageBox/PurchaseStuff/Amount"));
		// A hundred right-arrow taps would reach 101, but the amount stops at 98. At 100 silver
		// each, that gives the 9800 cost.
		for (int i = 0; i < 100; i++)
		{
			Tap("MessageBox/PurchaseStuff/RightArrow");
		}
		Assert.Equal("98", Play.Run("label MessageBox/PurchaseStuff/Amount"));
		Assert.Equal("9800", Play.Run("label MessageBox/PurchaseStuff/SilverCost"));
		// The unaffordable total shows on the OK label as grey text.
		Assert.Contains("grey", Text("MessageBox/OKButton/OKLabel"));
		Tap("MessageBox/CancelButton");

		// a second squad costs 2000: one of it is already more than the 1500 silver
		Jump("HeaderBar/LabelButton2");
		Jump("Slider/SquadPanel/ChangeSquad");
		Tap("Slider/Squads/SquadsPanel1/Purchasable/PurchasableButton");
		// A squad is bought singly, so the quantity arrows are hidden.
		Assert.Equal("inactive", Play.Run("active MessageBox/PurchaseStuff/RightArrow"));
		Assert.Equal("2000", Play.Run("label MessageBox/PurchaseStuff/SilverCost"));
		Tap("MessageBox/OKButton");
		Assert.Equal("active", Play.Run("active MessageBox"));
		// The failed buy leaves both the silver and the inventory unchanged.
		Assert.Equal(1500, MetroData.Instance.Silver);
		Assert.Equal(0, MetroData.Instance.CreateInventoryObject().HasItem("Squad2"));
	}

	[Fact]
	public void FirstVisitToTheCampaignOffersTheTutorial()
	{
		Play.Start("MetroUI");
		// The first tap on the campaign tab shows the prompt instead of switching panels.
		Tap("HeaderBar/LabelButton3");
		Assert.Equal("active", Play.Run("active MessageBox"));
		Assert.Equal("Tutorial?", Text("MessageBox/Header"));
		Assert.Equal("MainPanel", Panel());
		// Accepting goes to the loading scene with the tutorial level queued and tutorial mode
		// set. MetroTab.lastPanel remembers the panel the player left from.
		Tap("MessageBox/OKButton");
		Assert.Equal("LoadingLand", Play.Run("scene"));
		Assert.Equal("TutorialLand2", LoadScreen.levelToLoad);
		Assert.True(PlayerValues.tutorialMode);
		Assert.Equal("MainPanel", MetroTab.lastPanel);
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void TutorialDeclinedOpensTheCampaignAndIsNotOfferedAgain()
	{
		Play.Start("MetroUI");
		Tap("HeaderBar/LabelButton3");
		// Declining opens the campaign panel directly.
		Jump("MessageBox/CancelButton");
		Assert.Equal("CampaignPanel", Panel());
		Assert.Equal("inactive", Play.Run("active MessageBox"));

		// A second start of the scene keeps the declined choice, so the campaign tab opens with no
		// prompt.
		Play.Start("MetroUI");
		Jump("HeaderBar/LabelButton3");
		Assert.Equal("inactive", Play.Run("active MessageBox"));
		Assert.Equal("CampaignPanel", Panel());
	}

	[Fact]
	public void MainPanelStaysShutUntilASquadIsCreated()
	{
		Play.Start("MetroUI");
		Jump("HeaderBar/LabelButton4");
		// Without a squad the main tab does nothing, and the market panel stays.
		Jump("HeaderBar/LabelButton1");
		Assert.Equal("MarketPanel", Panel());

		CreateSquad();
		Jump("HeaderBar/LabelButton1");
		Assert.Equal("MainPanel", Panel());
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void MissionTakesOneDifficultyAndTheUavOnlyWithAUavBought()
	{
		Play.Start("MetroUI");
		Jump("HeaderBar/LabelButton3");
		Jump("MessageBox/CancelButton");
		Jump("Slider/CampaignPanel/ZMissionsKabul");
		string mission = "Slider/ZMissionsKabul/ZMissionsKabulPanel0/";
		// Tapping the same difficulty twice leaves it selected rather than toggling it off.
		// Choosing it clears Difficulty1.
		Tap(mission + "Difficulty4");
		Tap(mission + "Difficulty4");
		Assert.Equal("True", Field(mission + "Difficulty4", "MetroSelectToggle", "selected"));
		Assert.Equal("False", Field(mission + "Difficulty1", "MetroSelectToggle", "selected"));
		// With no UAV owned, the UAV toggle refuses to select.
		Tap(mission + "UseUAV");
		Assert.Equal("False", Field(mission + "UseUAV", "MetroSelectToggle", "selected"));
		Assert.Equal("No UAVs available", Text(mission + "UseUAVText"));

		// Consumables panel 2 sells the UAV, after which the mission panel counts one.
		Buy("Consumables", 2);
		Jump("HeaderBar/LabelButton3");
		Jump("Slider/CampaignPanel/ZMissionsKabul");
		Assert.Equal("UAVs available: 1", Text(mission + "UseUAVText"));
		Tap(mission + "UseUAV");
		Assert.Equal("True", Field(mission + "UseUAV", "MetroSelectToggle", "selected"));
		// Continue copies the choices into GameManager's static useUav and difficulty.
		Tap(mission + "Continue");
		Assert.True(GameManager.useUav);
		Assert.Equal(4, GameManager.difficulty);
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void MissionsAndDifficultiesNeedTheirStars()
	{
		// The rating is saved to the mission progress before the scene starts, so the menu reads
		// it when building its panels.
		MetroSaveDataMissions progression = MetroData.Instance.CreateMissionObject();
		progression.SetRating("ZMissionsKabul", "Mission1", 0, 2, 30f, 0f);
		progression.Save();
		Play.Start("MetroUI");
		string kabul1 = "Slider/ZMissionsKabul/ZMissionsKabulPanel0/Difficulty1/";
		// Kabul mission one shows its second star but not its third.
		Assert.Equal("active", Play.Run("active " + kabul1 + "Star2"));
		Assert.Equal("inactive", Play.Run("active " + kabul1 + "Star3"));
		string kabul2 = "Slider/ZMissionsKabul/ZMissionsKabulPanel1/";
		// The saved stars open Kabul's second mission and its third difficulty. Its fourth
		// difficulty stays locked, and the label shows 3 stars needed.
		Assert.Equal("inactive", Play.Run("active " + kabul2 + "Locked"));
		Assert.Equal("inactive", Play.Run("active " + kabul2 + "Difficulty3/DifficultyLocked"));
		Assert.Equal("active", Play.Run("active " + kabul2 + "Difficulty4/DifficultyLocked"));
		Assert.Equal("3", Play.Run("label " + kabul2 + "Difficulty4/DifficultyLocked/NumStarsText"));
		string china = "Slider/ZMissionsChina/ZMissionsChinaPanel0/";
		Assert.Equal("active", Play.Run("active " + china + "Locked"));
		// The first China mission stays locked, with 4 stars needed and no Continue button.
		Assert.Equal("4", Play.Run("label " + china + "Locked/NumStarsText"));
		Assert.Equal("inactive", Play.Run("active " + china + "Continue"));

		// the same panel given a mission the stars unlock shows it whole
		Play.Find(china).GetComponent<MetroMissionPanel>().SetData(MetroData.Instance.Get("ZMissionsKabul", "Mission1"));
		Assert.Equal("inactive", Play.Run("active " + china + "Locked"));
		Assert.Equal("active", Play.Run("active " + china + "Continue"));
	}

	[Fact]
	public void GunNamedOnTheWorkbenchKeepsTheNameAndTheCheatPhraseUnlocks()
	{
		Play.Start("MetroUI");
		Buy("Guns", 0);
		MetroGunSaveInfo gun = GunOnWorkbench();
		Tap("Slider/WorkbenchDetailsPanel/GunName");
		// The typed text is capitalised at the start and loses the trailing "!", so it no longer
		// matches the phrase exactly and the cheat flag stays 0.
		Play.Run("type i love pluto nash!");
		Assert.Equal("I love pluto nash", Play.Run("label Slider/WorkbenchDetailsPanel/GunName"));
		Assert.Equal(0, PlayerPrefs.GetInt("MuricaCheat"));
		// Only the exact capitalisation sets the flag. The same text is kept as the gun's name and
		// shown on the label.
		Type("I Love Pluto Nash");
		Assert.Equal(1, PlayerPrefs.GetInt("MuricaCheat"));
		Assert.Equal("I Love Pluto Nash", gun.customName);
		Assert.Equal("I Love Pluto Nash", Play.Run("label Slider/WorkbenchDetailsPanel/GunName"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void GunNamedOnTheWorkbenchIsSaved()
	{
		Play.Start("MetroUI");
		Buy("Guns", 0);
		GunOnWorkbench();
		Tap("Slider/WorkbenchDetailsPanel/GunName");
		Type("desert fox");
		// The saved gun database is a comma-separated string, and the capitalised name appears in
		// it as one field.
		Assert.Contains(",Desert fox,", PlayerPrefs.GetString("GunDatabase"));
	}

	[Fact]
	public void GunNameIsCutToTwentyLettersAndAnEmptyNameKeepsTheOldOne()
	{
		Play.Start("MetroUI");
		Buy("Guns", 0);
		MetroGunSaveInfo gun = GunOnWorkbench();
		Tap("Slider/WorkbenchDetailsPanel/GunName");
		// Twenty-six letters are cut to the first twenty, a to t, with the first capitalised.
		Type("abcdefghijklmnopqrstuvwxyz");
		Assert.Equal("Abcdefghijklmnopqrst", gun.customName);

		Tap("Slider/WorkbenchDetailsPanel/GunName");
		// An empty entry keeps the earlier name on both the save and the label, and the keyboard
		// is closed afterwards.
		Type(string.Empty);
		Assert.Equal("Abcdefghijklmnopqrst", gun.customName);
		Assert.Equal("Abcdefghijklmnopqrst", Play.Run("label Slider/WorkbenchDetailsPanel/GunName"));
		Assert.Null(TouchScreenKeyboard.open);
	}

	[Fact]
	public void WorkbenchPutsABoughtPartOnTheGunAndColoursIt()
	{
		Play.Start("MetroUI");
		Buy("Attachments", 0);
		Buy("Guns", 0);
		MetroGunSaveInfo gun = GunOnWorkbench();
		Tap("Slider/WorkbenchDetailsPanel/EquipGrip");
		// The picker starts at "No attachment", and NextChoice steps to the bought foregrip.
		Assert.Equal("No attachment", Play.Run("label EquipmentPicker/ChoiceName"));
		Tap("EquipmentPicker/NextChoice");
		Assert.Equal("Vertical Foregrip", Play.Run("label EquipmentPicker/ChoiceName"));
		Tap("EquipmentPicker/EquipChoice");
		Assert.Equal("inactive", Play.Run("active EquipmentPicker"));
		Assert.Equal("attGripVertical", gun.gripId);
		// The equipped part leaves the inventory, and the preview model's Gun component holds the
		// attachment instance.
		Assert.Equal(0, MetroData.Instance.CreateInventoryObject().HasItem("attGripVertical"));
		Assert.Equal("MK_attGripVertical (GunAttachment)", Field("Slider/WorkbenchDetailsPanel/ItemDescription/PreviewObj", "Gun", "gripAttachment"));

		Tap("Slider/WorkbenchDetailsPanel/ColorGun");
		Tap("ColorPicker/Swatch2");
		// Swatch2 sets the base colour 0xFF0000. Its decimal form 16711680 is saved in the gun
		// database just before the grip id.
		Assert.Equal(0xFF0000, gun.baseGunColor);
		Assert.Contains(",16711680,attGripVertical,", PlayerPrefs.GetString("GunDatabase"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void WorkbenchFitsOnlyTheGunsSlotsAndPartsTakenOffGoBack()
	{
		// Silver is raised in the save before the scene starts, so both purchases fit.
		PlayerPrefs.SetInt("SilverAmount", 5000);
		Play.Start("MetroUI");
		Buy("Attachments", 1);
		Buy("Guns", 2);
		MetroGunSaveInfo gun = GunOnWorkbench();
		Assert.Equal("Prefab_M1014", gun.baseGunId);
		Tap("Slider/WorkbenchDetailsPanel/EquipGrip");
		// This gun has no grip slot, so tapping EquipGrip opens no picker.
		Assert.Equal("inactive", Play.Run("active EquipmentPicker"));

		Tap("Slider/WorkbenchDetailsPanel/EquipOptic");
		Tap("EquipmentPicker/NextChoice");
		Tap("EquipmentPicker/EquipChoice");
		Assert.Equal("attOpticRedDot", gun.sightsId);
		Tap("Slider/WorkbenchDetailsPanel/EquipOptic");
		// From the equipped red dot, NextChoice moves on to "No attachment".
		Tap("EquipmentPicker/NextChoice");
		Assert.Equal("No attachment", Play.Run("label EquipmentPicker/ChoiceName"));
		Tap("EquipmentPicker/EquipChoice");
		Assert.Equal(string.Empty, gun.sightsId);
		// Equipping "No attachment" empties the sight slot and puts the red dot back in the
		// inventory.
		Assert.Equal(1, MetroData.Instance.CreateInventoryObject().HasItem("attOpticRedDot"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void FullScreenViewZoomsMovesAndTurnsTheGun()
	{
		Play.Start("MetroUI");
		Jump("HeaderBar/LabelButton4");
		Jump("Slider/MarketPanel/Guns");
		string panel = "Slider/Guns/GunsPanel0/";
		Jump(panel + "FullScreenIcon");
		// Full screen is entered on the description's White object. The stats and title are
		// hidden, and the down icon appears.
		Assert.Equal("True", Field(panel + "ItemDescription/White", "MetroFullscreenView", "isFullscreen"));
		Assert.Equal("inactive", Play.Run("active " + panel + "Stats"));
		Assert.Equal("active", Play.Run("active " + panel + "FullScreenDownIcon"));
		Assert.Equal("inactive", Play.Run("active " + panel + "ItemDescription/Title"));
		Transform gun = Play.Find(panel + "ItemDescription/PreviewObj").transform;

		float scale = gun.localScale.x;
		// A pinch of −20 grows the scale by 200, ten units per pinch unit.
		Play.Run("pinch -20");
		Assert.Equal(scale + 200f, gun.localScale.x, 3);
		float x = gun.localPosition.x;
		// A one-finger drag moves the model by the same amount on x.
		Play.Run("drag 100 0");
		Assert.Equal(x + 100f, gun.localPosition.x, 3);
		Quaternion rotation = gun.rotation;
		// A two-finger drag of 40 turns the model by 16 degrees.
		Play.Run("drag2 40 0");
		Assert.Equal(16f, Quaternion.Angle(rotation, gun.rotation), 1);

		Tap(panel + "FullScreenDownIcon");
		Assert.Equal("False", Field(panel + "ItemDescription/White", "MetroFullscreenView", "isFullscreen"));
		Assert.Equal("active", Play.Run("active " + panel + "Stats"));
		Assert.Equal("active", Play.Run("active " + panel + "ItemDescription/Description"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void FullScreenViewKeepsTheGunInBoundsAndEndsWhenThePlayerLeaves()
	{
		Play.Start("MetroUI");
		Jump("HeaderBar/LabelButton4");
		Jump("Slider/MarketPanel/Guns");
		string panel = "Slider/Guns/GunsPanel0/";
		Jump(panel + "FullScreenIcon");
		Transform gun = Play.Find(panel + "ItemDescription/PreviewObj").transform;
		Play.Run("pinch -1000");
		Play.Run("pinch -1000");
		Play.Run("pinch -1000");
		// Each −1000 pinch would add 10000, but the scale is held at 3000.
		Assert.Equal(3000f, gun.localScale.x, 3);
		Play.Run("pinch 1000");
		Play.Run("pinch 1000");
		Play.Run("pinch 1000");
		// Each +1000 pinch would take 10000 away, but the scale stops at 900.
		Assert.Equal(900f, gun.localScale.x, 3);
		Play.Run("drag 5000 5000");
		// Drags are clamped to x between −20 and 1000 and y between −700 and −100.
		Assert.Equal(1000f, gun.localPosition.x, 3);
		Assert.Equal(-100f, gun.localPosition.y, 3);
		Play.Run("drag -5000 -5000");
		Assert.Equal(-20f, gun.localPosition.x, 3);
		Assert.Equal(-700f, gun.localPosition.y, 3);

		// Leaving for another tab ends full screen and clears the static active instance.
		Jump("HeaderBar/LabelButton2");
		Assert.Equal("SquadPanel", Panel());
		Assert.Equal("False", Field(panel + "ItemDescription/White", "MetroFullscreenView", "isFullscreen"));
		Assert.Null(MetroFullscreenView.ActiveInstance);
	}

	[Fact]
	public void SilverBoughtByInAppPurchaseIsGrantedOnlyWhenTheStoreTakesPayment()
	{
		Play.Start("MetroUI");
		Jump("HeaderBar/LabelButton6");
		Assert.Equal("4,000 Silver", Text("Slider/StorePanel/_silver4000/Name"));
		Assert.Equal("$0.99", Text("Slider/StorePanel/_silver4000/Price"));
		Tap("Slider/StorePanel/_silver4000");
		Assert.Equal("Buy 4,000 Silver?", Text("MessageBox/Header"));
		// With no approval queued, the store cancels the purchase. Two frames let the result
		// arrive, and nothing is granted or counted.
		Tap("MessageBox/OKButton");
		Play.Run("frames 2");
		Assert.Contains("canceled", Text("MessageBox/Label"));
		Assert.Equal(1500, MetroData.Instance.Silver);
		Assert.Equal(0, PlayerValues.totalRealPurchases);
		Tap("MessageBox/OKButton");
		Assert.Equal("inactive", Play.Run("active MessageBox"));

		// Only the next purchase is approved. It adds 4000 to 1500, giving 5500, and counts one
		// real purchase.
		GoogleIAB.TestApproveNextPurchase();
		Tap("Slider/StorePanel/_silver4000");
		Tap("MessageBox/OKButton");
		Play.Run("frames 2");
		Assert.Equal("Purchase successful!", Text("MessageBox/Label"));
		Assert.Equal(5500, MetroData.Instance.Silver);
		Assert.Equal("5500", Play.Run("label HeaderBar/SilverLabel"));
		Assert.Equal(1, PlayerValues.totalRealPurchases);
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void RestoringPurchasesGivesBackWhatTheStoreOwns()
	{
		// bought on an earlier install: the store owns it, this save does not
		GoogleIAB.TestApproveNextPurchase();
		// Bought before the scene starts, and the two frames after startup grant nothing until
		// Restore runs.
		GoogleIAB.purchaseProduct("permanentxpdouble");
		Play.Start("MetroUI");
		Play.Run("frames 2");
		Assert.Equal(0, PlayerPrefs.GetInt("XPDoubler"));
		Restore();
		// Restoring sets both XP flags and marks the store card BOUGHT.
		Assert.Equal(1, PlayerPrefs.GetInt("XPDoubler"));
		Assert.Equal(1, PlayerPrefs.GetInt("PermanentXPDouble"));
		Assert.Equal("Your purchases have been restored.", Text("MessageBox/Label"));
		Assert.Equal("BOUGHT", Text("Slider/StorePanel/PermanentXPDouble/Price"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void RestoringPurchasesGivesNoSilverAgain()
	{
		Play.Start("MetroUI");
		Jump("HeaderBar/LabelButton6");
		GoogleIAB.TestApproveNextPurchase();
		Tap("Slider/StorePanel/_silver4000");
		Tap("MessageBox/OKButton");
		Play.Run("frames 2");
		Tap("MessageBox/OKButton");
		Restore();
		// The silver pack is not handed out again, and no XP flag appears, since only silver was
		// bought.
		Assert.Equal(5500, MetroData.Instance.Silver);
		Assert.Equal(0, PlayerPrefs.GetInt("XPDoubler"));
	}

	[Fact]
	public void PlayGamesButtonStaysSignedOut()
	{
		Play.Start("MetroUI");
		// Console.Error is redirected for the tap and put back in finally, even if the tap throws.
		// Later output is not left captured.
		System.IO.TextWriter log = System.Console.Error;
		System.IO.StringWriter captured = new System.IO.StringWriter();
		System.Console.SetError(captured);
		try
		{
			Tap("Slider/MainPanel/GameCenterButton");
		}
		finally
		{
			System.Console.SetError(log);
		}
		Assert.Contains("not signed in", captured.ToString());
		// The button also sends an analytics event, read here as the last one sent.
		Assert.Equal("clk_game_center", Apsalar.sentEvents[Apsalar.sentEvents.Count - 1].name);
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void SellingBackFromTheArmoryPaysThreeQuartersIntoTheSilver()
	{
		Play.Start("MetroUI");
		Buy("Guns", 0);
		Buy("Consumables", 0);
		// 1500 less 900 gives 600 spent: 500 for the gun and 100 for the consumable.
		Assert.Equal("900", Play.Run("label HeaderBar/SilverLabel"));
		Jump("HeaderBar/LabelButton5");
		Jump("Slider/ArmoryPanel/Sellback");
		Tap("Slider/SellbackPanel/Guns");
		Tap("Slider/SellbackPanel/GunsList/CurrPage/SellCard(Clone)");
		// Selling the 500 gun pays 375, three quarters, so 900 becomes 1275, and the gun save
		// empties.
		Assert.Equal("1275", Play.Run("label HeaderBar/SilverLabel"));
		Assert.Empty(MetroSaveDataGuns.GunSave);
		Tap("Slider/SellbackPanel/Items");
		Tap("Slider/SellbackPanel/ItemsList/CurrPage/SellCard(Clone)");
		// Selling the 100 consumable pays 75, giving 1350, written to the saved silver.
		Assert.Equal(1350, PlayerPrefs.GetInt("SilverAmount"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void MessageBoxKeepsTheMenuFromSliding()
	{
		Play.Start("MetroUI");
		OpenPurchase("GearHelmets", 1);
		// Two frames pass before sliding is read as off.
		Play.Run("frames 2");
		Assert.False(MetroUISlider.Instance.enableSliding);
		Tap("MessageBox/CancelButton");
		Assert.True(MetroUISlider.Instance.enableSliding);
	}

	[Fact]
	public void SilverBoughtAfterReturningToTheMenuIsGrantedOnce()
	{
		for (int visit = 1; visit <= 2; visit++)
		{
			Play.Start("MetroUI");
			Jump("HeaderBar/LabelButton6");
			GoogleIAB.TestApproveNextPurchase();
			Tap("Slider/StorePanel/_silver4000");
			Tap("MessageBox/OKButton");
			Play.Run("frames 2");
			// Each visit grants one pack, giving 5500 and then 9500, so the silver carries over
			// between scene starts.
			Assert.Equal(1500 + visit * 4000, MetroData.Instance.Silver);
		}
	}

	[Fact]
	public void MusicVolumeSetOnTheSettingsPanelStaysForTheNextRun()
	{
		Play.Start("MetroUI");
		Jump("Slider/MainPanel/Settings");
		Assert.Equal("SettingsPanel", Panel());
		// The slide command answers null when it succeeds.
		Assert.Null(Play.Run("slide Slider/SettingsPanel/Music 0.25"));
		QuitAndStart();
		Assert.Equal("0.25", Field("Slider/SettingsPanel/Music", "UISlider", "sliderValue"));
		// Only the music category takes the value; SFX stays at 1.
		Assert.Equal(0.25f, AudioController.GetCategoryVolume("Music"));
		Assert.Equal(1f, AudioController.GetCategoryVolume("SFX"));
	}

	[Fact]
	public void CloudRestoreWithNothingBackedUpKeepsTheSave()
	{
		Play.Start("MetroUI");
		Jump("Slider/MainPanel/Settings");
		Tap("Slider/SettingsPanel/RestoreFromCloud");
		// With no backup, the restore leaves the silver at 1500.
		Assert.Equal("1500", Play.Run("label HeaderBar/SilverLabel"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void CloudBackupBringsTheProgressBackAfterTheLocalSaveIsLost()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Buy("GearHelmets", 1);
		Buy("Consumables", 0);
		Jump("HeaderBar/LabelButton1");
		Jump("Slider/MainPanel/Settings");
		Tap("Slider/SettingsPanel/BackupToCloud");
		QuitAndStart("PlayerPrefs.json");
		Assert.Equal("1500", Play.Run("label HeaderBar/SilverLabel"));
		Jump("Slider/MainPanel/Settings");
		Tap("Slider/SettingsPanel/RestoreFromCloud");
		// The backup held 800 silver: 1500 less the helmet and the 100 consumable.
		Assert.Equal("800", Play.Run("label HeaderBar/SilverLabel"));
		Assert.Equal(800, PlayerValues.silver);
		// the menu's cards show what was restored
		Assert.Equal("1", Play.Run("label Slider/GearHelmets/GearHelmetsPanel1/Count"));
		Assert.Equal("active", Play.Run("active Slider/Squads/SquadsPanel0/Owned/OwnedLabel"));
		// A further buy counts 2, so the inventory itself came back, not just the labels.
		Buy("Consumables", 0);
		Assert.Equal("2", Play.Run("label Slider/Consumables/ConsumablesPanel0/Count"));
		Assert.Equal(0, Debug.errorCount);
	}
}
