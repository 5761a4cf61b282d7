/*
 * Drives the menu scene through the typed commands of Play.Run and the helpers of GameTest, then
 * checks the outcome in PlayerPrefs strings, the slider's current panel name, labels and game
 * statics such as MetroData.Instance and GameManager. Every test first starts the scene, directly
 * or through CreateTwoSquads, and a few set PlayerPrefs or MetroTab.lastPanel before the start so
 * that the new scene reads them. CreateSquad, CreateTwoSquads and Buy chain taps into the usual
 * flows, and Jump is used wherever a tap slides the menu, so the next path is already in view.
 */
using UnityEngine;
using Xunit;

// The menu scene as the start builds it, played through typed commands.
public class MenuSceneTests : GameTest
{
	/// <summary>
	/// Walks the squad creation for the Owned slot of the given squads panel: names the first
	/// soldier "ann", steps past four portrait panels, then names the squad "bravo six" and
	/// completes it.
	/// </summary>
	static void CreateSquad(string squad = "SquadsPanel0")
	{
		Jump("Slider/MainPanel/Squads");
		Jump("Slider/Squads/" + squad + "/Owned/OwnedButton");
		Tap("Slider/PortraitPanel1/editFirstName");
		Type("ann");
		// Only the first soldier is renamed; the fourth nextSoldier slide ends on the confirmation
		// panel tapped next.
		for (int i = 1; i <= 4; i++)
		{
			Jump("Slider/PortraitPanel" + i + "/nextSoldier");
		}
		Tap("Slider/SquadConfirmationPanel/SquadName");
		Type("bravo six");
		Jump("Slider/SquadConfirmationPanel/Complete");
	}

	// the first squad, then the second one bought and made, which is left selected
	static void CreateTwoSquads()
	{
		// Set before Play.Start, so the started scene reads this silver and the purchase confirmed
		// below can be paid.
		PlayerPrefs.SetInt("SilverAmount", 5000);
		Play.Start("MetroUI");
		CreateSquad();
		// Goes back from the new squad to the squad list, where slot 1 is bought with the message
		// box's OK before it is made like the first.
		Jump("Slider/SquadPanel/ChangeSquad");
		Tap("Slider/Squads/SquadsPanel1/Purchasable/PurchasableButton");
		Tap("MessageBox/OKButton");
		CreateSquad("SquadsPanel1");
	}

	/// <summary>
	/// HeaderBar/LabelButton4 opens the market; the item is the Purchasable of the given panel
	/// index in the tab, confirmed in the message box.
	/// </summary>
	static void Buy(string tab, int panel)
	{
		Jump("HeaderBar/LabelButton4");
		Jump("Slider/MarketPanel/" + tab);
		Tap("Slider/" + tab + "/" + tab + "Panel" + panel + "/Purchasable/PurchasableButton");
		Tap("MessageBox/OKButton");
	}

	[Fact]
	public void MenuOpensOnThePanelLeftLastWithTheCatalogueInItsTabs()
	{
		Play.Start("MetroUI");
		Assert.Equal("MainPanel", Panel());
		Assert.Equal("500", Play.Run("label Slider/Guns/GunsPanel0/Cost"));

		// Set between the two starts, and no reset runs in between, so the second start reopens on
		// this panel.
		MetroTab.lastPanel = "ZMissionsTurkeyPanel0";
		Play.Start("MetroUI");
		Assert.Equal("ZMissionsTurkeyPanel0", Panel());
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void CreatingASquadSavesItsNamedSoldiersAndSelectsIt()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Assert.Equal("SquadPanel", Panel());
		// The first squad made is stored as number 1, and its prefs keys are prefixed Squad1.
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentlySelectedSquad"));
		// The typed lower-case names are expected back capitalized.
		Assert.Contains("\"SquadName\":\"Bravo six\"", PlayerPrefs.GetString("Squad1"));
		Assert.Contains("\"FirstName\":\"Ann\"", PlayerPrefs.GetString("Squad1Soldier1"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void SquadScreensShowTheSelectedSquadsSoldiers()
	{
		Play.Start("MetroUI");
		Jump("HeaderBar/LabelButton2");
		Assert.Equal(0, Debug.errorCount);
		CreateSquad();
		Assert.StartsWith("Ann ", Play.Run("label Slider/SquadPanel/SoldierPreview1/Name"));
		MetroSoldierPreview preview = Play.Find("Slider/SquadPanel/SoldierPreview2").GetComponent<MetroSoldierPreview>();
		// The preview owns the soldier model; opening the soldier's panel below moves that same
		// model under that panel's preview.
		Assert.Same(preview.transform, preview.soldierMan.transform.parent);
		Assert.Equal(MetroData.Instance.GetSquaddie(1, 2).gunId, preview.soldierMan.myGun.gunIndex);
		Jump("Slider/SquadPanel/Soldier2");
		Assert.Same(Play.Find("Slider/Soldier2Panel/SoldierPreview2").transform, preview.soldierMan.transform.parent);
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void BuyingAnItemTakesItsSilver()
	{
		// Set before the start so that one purchase is expected to raise it from 4 to 5.
		PlayerPrefs.SetInt("prevPurchases_virt", 4);
		Play.Start("MetroUI");
		Buy("GearHelmets", 1);
		// The header label and the saved amount must agree after the purchase.
		Assert.Equal("900", Play.Run("label HeaderBar/SilverLabel"));
		Assert.Equal(900, PlayerPrefs.GetInt("SilverAmount"));
		Assert.Equal(5, PlayerPrefs.GetInt("prevPurchases_virt"));
		Assert.Equal(1, MetroData.Instance.CreateInventoryObject().HasItem("Prefab_Helmet_SealMICH2000_SAS_FlippedDown"));
		Assert.Contains("\"Prefab_Helmet_SealMICH2000_SAS_FlippedDown\":\"GearHelmets,1,", PlayerPrefs.GetString("Inventory"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void GearEquippedOnASoldierIsSaved()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Buy("GearHelmets", 1);
		Jump("HeaderBar/LabelButton2");
		Jump("Slider/SquadPanel/Soldier2");
		Jump("Slider/Soldier2Panel/GearHelmets");
		Tap("Slider/EquipGearHelmets/EquipGearHelmetsPanel1/Purchasable/PurchasableButton");
		// Equipping takes the bought helmet out of the inventory and puts the helmet worn before
		// back into it, as the two counts below expect.
		Assert.Contains("\"Helmet\":\"Prefab_Helmet_SealMICH2000_SAS_FlippedDown\"", PlayerPrefs.GetString("Squad1Soldier2"));
		Assert.Equal(0, MetroData.Instance.CreateInventoryObject().HasItem("Prefab_Helmet_SealMICH2000_SAS_FlippedDown"));
		Assert.Equal(1, MetroData.Instance.CreateInventoryObject().HasItem("Prefab_Helmet_SpecForcesMICH2000"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void NewSquadShowsSelectedAndTheSquadSelectedIsSaved()
	{
		CreateTwoSquads();
		// After CreateTwoSquads the squad in panel 1 is the selected one.
		Assert.Equal("active", Play.Run("active Slider/Squads/SquadsPanel1/Owned/OwnedLabel"));
		Tap("Slider/Squads/SquadsPanel0/Owned/OwnedButton");
		// Panel 0 holds squad 1, so its button stores index 1 in both keys.
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentlySelectedSquad"));
		Assert.Contains("\"SquadIndex\":1", PlayerPrefs.GetString("SelectedSquad"));
	}

	[Fact]
	public void ARestoreFromTheCloudSelectsTheSquadSelectedAtTheBackup()
	{
		CreateTwoSquads();
		// The backup is taken while squad 2 is selected, then squad 1 is selected, so the restore
		// must bring back 2.
		PlayerPrefsCloud.SendToCloud();
		Tap("Slider/Squads/SquadsPanel0/Owned/OwnedButton");
		PlayerPrefsCloud.LoadFromCloud();
		Assert.Equal(2, PlayerValues.CurrentlySelectedSquadIndex);
		Assert.Equal("active", Play.Run("active Slider/Squads/SquadsPanel1/Owned/OwnedLabel"));
	}

	[Fact]
	public void GearNotBoughtIsNotPutOn()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Jump("Slider/SquadPanel/Soldier1");
		Jump("Slider/Soldier1Panel/GearVests");
		Tap("Slider/EquipGearVests/EquipGearVestsPanel1/Purchasable/PurchasableButton");
		// The vest of panel 1 was never bought, so the soldier keeps the vest he had.
		Assert.Equal("Prefab_Vest_SPEAR", MetroData.Instance.GetSquaddie(1, 1).vest);
	}

	[Fact]
	public void ConsumablePutInASoldiersSlotGoesWithHimOnTheMission()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Jump("Slider/SquadPanel/Soldier1");
		Jump("Slider/Soldier1Panel/Slot2");
		Tap("Slider/EquipConsumables/EquipConsumablesPanel2/Purchasable/PurchasableButton");
		// The Slot2 panel stores into the key InvSlot1.
		Assert.Contains("\"InvSlot1\":\"conSickNastyEnergyDrink\"", PlayerPrefs.GetString("Squad1Soldier1"));
		Jump("HeaderBar/LabelButton3");
		// LabelButton3 opens a message box first; Cancel goes to the campaign, while OK starts the
		// tutorial, as in the tests further down.
		Jump("MessageBox/CancelButton");
		Jump("Slider/CampaignPanel/ZMissionsKabul");
		Tap("Slider/ZMissionsKabul/ZMissionsKabulPanel0/Continue");
		// One frame moves from the loading scene to the level, as the launch test shows; the items
		// are instantiated, hence the "(Clone)" name.
		Play.Run("frames 2");
		Assert.Equal("conSickNastyEnergyDrink(Clone)", GameManager.m.playerCharacters[0].itemTwo.name);
	}

	[Fact]
	public void BoughtGunEquippedOnASoldierIsSaved()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Buy("Guns", 0);
		Jump("HeaderBar/LabelButton2");
		Jump("Slider/SquadPanel/Soldier1");
		Tap("Slider/Soldier1Panel/Guns");
		// The bought gun is listed in panel 4 of the equip tab.
		Assert.Equal("Prefab_AR15_Base (MetroListDataWeapon)", Play.Run("field Slider/EquipTab/EquipTabPanel4 MetroDetailPanel data"));
		Tap("Slider/EquipTab/EquipTabPanel4/Purchasable/PurchasableButton");
		Assert.Contains("\"Gun\":\"Prefab_AR15_Base\"", PlayerPrefs.GetString("Squad1Soldier1"));
		Assert.Equal("active", Play.Run("active Slider/EquipTab/EquipTabPanel4/EquippedLabel"));
		Assert.Equal(0, MetroData.Instance.CreateInventoryObject().HasItem("Prefab_AR15_Base"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void AnyGunOfTheArmoryGoesOnTheWorkbench()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Jump("HeaderBar/LabelButton5");
		// The "#2" card is the one matched against activeItems[2] below.
		Jump("Slider/ArmoryPanel/GunList/CurrPage/ItemCard(Clone)#2");
		Assert.Equal("WorkbenchDetailsPanel", Panel());
		MetroOwnedWeaponList armory = Play.Find("Slider/ArmoryPanel/GunList").GetComponent<MetroOwnedWeaponList>();
		Assert.Same(armory.activeItems[2], Play.Find("Slider/WorkbenchDetailsPanel").GetComponent<MetroWorkbenchDetailsPanel>().customGun);
	}

	[Fact]
	public void WorkbenchShortcutTakesTheSoldiersGunToTheWorkbench()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Jump("HeaderBar/LabelButton2");
		Jump("Slider/SquadPanel/Soldier1");
		Tap("Slider/Soldier1Panel/Guns");
		Jump("Slider/EquipTab/EquipTabPanel2/WorkbenchShortcut");
		Assert.Equal("WorkbenchDetailsPanel", Panel());
		// The workbench must receive the very same gun object as the detail panel, not a copy.
		MetroGunSaveInfo gun = Play.Find("Slider/EquipTab/EquipTabPanel2").GetComponent<MetroDetailPanel>().customGun;
		Assert.Same(gun, Play.Find("Slider/WorkbenchDetailsPanel").GetComponent<MetroWorkbenchDetailsPanel>().customGun);
		Assert.Equal("inactive", Play.Run("active Slider/WorkbenchDetailsPanel/FullScreenDownIcon"));
	}

	[Fact]
	public void LaunchingAMissionLoadsItsLevelThroughTheLoadingScreen()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Jump("HeaderBar/LabelButton3");
		Jump("MessageBox/CancelButton");
		Jump("Slider/CampaignPanel/ZMissionsKabul");
		// The difficulty chosen here comes back as GameManager.difficulty.
		Tap("Slider/ZMissionsKabul/ZMissionsKabulPanel0/Difficulty3");
		Tap("Slider/ZMissionsKabul/ZMissionsKabulPanel0/Continue");
		Assert.Equal(0, Debug.errorCount);
		Assert.Equal("LoadingLand", Play.Run("scene"));
		Play.Run("frames 1");
		Assert.Equal("Kabul1", Play.Run("scene"));
		Assert.Equal(3, GameManager.difficulty);
		// The launched mission's panel is recorded, so the menu reopens on it as in the first
		// test.
		Assert.Equal("ZMissionsKabulPanel0", MetroTab.lastPanel);
		// the level opens on its flyby, which then hands over to the game camera
		Play.Run("frames 2");
		Assert.Equal("True", Play.Run("field Level/Flyby Camera enabled"));
		Assert.Equal("False", Play.Run("field CameraPivot/CameraArm/GameCamera Camera enabled"));
		Play.Run("frames 130");
		Assert.Equal("False", Play.Run("field Level/Flyby Camera enabled"));
		Assert.Equal("True", Play.Run("field CameraPivot/CameraArm/GameCamera Camera enabled"));
	}

	[Fact]
	public void AfterTheTutorialAMissionTakesTheSelectedSquad()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Tap("HeaderBar/LabelButton3");
		Tap("MessageBox/OKButton");
		Play.Run("frames 2");
		Assert.Equal("TutorialLand2", Play.Run("scene"));
		// the tutorial ends back in the menu
		Play.Start("MetroUI");
		// After the tutorial no message box stands in the way, so the campaign opens straight
		// away.
		Jump("HeaderBar/LabelButton3");
		Jump("Slider/CampaignPanel/ZMissionsKabul");
		Tap("Slider/ZMissionsKabul/ZMissionsKabulPanel0/Continue");
		Play.Run("frames 2");
		Assert.Equal("Kabul1", Play.Run("scene"));
		Assert.Equal("Ann", GameManager.m.playerCharacters[0].myInfo.firstName);
	}

	[Fact]
	public void SwipingTurnsTheTabsPanels()
	{
		Play.Start("MetroUI");
		Jump("HeaderBar/LabelButton4");
		Jump("Slider/MarketPanel/Guns");
		// Each entry is a swipe distance and the panel expected after it: -100 is too short to
		// turn and stays on panel 0, -600 turns to panel 1 and 600 turns back.
		foreach (string swipe in new[] { "-100 GunsPanel0", "-600 GunsPanel1", "600 GunsPanel0" })
		{
			Assert.Null(Play.Run("swipe " + swipe.Split(' ')[0]));
			Play.Run("frames 45");
			Assert.Equal(swipe.Split(' ')[1], Panel());
		}
	}

	[Fact]
	public void TheTutorialRunsToItsEndAndBackToTheMenu()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Tap("HeaderBar/LabelButton3");
		Tap("MessageBox/OKButton");
		// Gives the tutorial level 160 frames before its soldier bar is tapped.
		Play.Run("frames 160");
		string[] paths = { "25 11 24 11 23 10", "25 11 24 11 23 12", "25 11 24 11", "25 11 24 10" };
		for (int i = 0; i < 4; i++)
		{
			// Each soldier is selected by his mug and then given the cell arguments of paths at
			// his index.
			Tap("TacOverlay/SoldierBar/Soldier" + i + "/Mug");
			Play.Run("cell " + paths[i]);
		}
		Tap("TacOverlay/BreachButton");
		// Runs frames until the popup shows, giving up after 1000, after which the text check
		// fails.
		for (int f = 0; f < 1000 && Play.Run("active TacOverlay/PostActionPopup") == "inactive"; f++)
		{
			Play.Run("frames 1");
		}
		Assert.Equal(LocStrings.strings["tComplete"], Text("TacOverlay/PostActionPopup/AViewAARText"));
		Assert.Equal(0, Debug.errorCount);

		Tap("TacOverlay/PostActionPopup/PrePoport");
		Play.Run("frames 2");
		Assert.Equal("MetroUI", Play.Run("scene"));
	}

	[Fact]
	public void AnEasierMissionHoldsFewerEnemiesAndAHarderOneMore()
	{
		Play.Start("MetroUI");
		CreateSquad();
		foreach (string difficulty in new[] { "Difficulty2:3", "Difficulty4:9" })
		{
			Jump("HeaderBar/LabelButton3");
			// Sent through Play.Run directly, so unlike Tap its result is not asserted.
			Play.Run("tap MessageBox/CancelButton");
			Jump("Slider/CampaignPanel/ZMissionsKabul");
			Tap("Slider/ZMissionsKabul/ZMissionsKabulPanel0/" + difficulty.Split(':')[0]);
			Tap("Slider/ZMissionsKabul/ZMissionsKabulPanel0/Continue");
			Play.Run("frames 2");
			Assert.Equal(difficulty.Split(':')[1], GameManager.m.enemyCharacters.Length.ToString());
			// Restarts the menu so the next difficulty is chosen from a fresh scene.
			Play.Start("MetroUI");
		}
	}
}
