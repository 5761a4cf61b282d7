using UnityEngine;
using Xunit;

// The menu scene as the start builds it, played through typed commands.
public class MenuSceneTests : GameTest
{
	static void CreateSquad()
	{
		Jump("Slider/MainPanel/Squads");
		Jump("Slider/Squads/SquadsPanel0/Owned/OwnedButton");
		Tap("Slider/PortraitPanel1/editFirstName");
		Type("ann");
		for (int i = 1; i <= 4; i++)
		{
			Jump("Slider/PortraitPanel" + i + "/nextSoldier");
		}
		Tap("Slider/SquadConfirmationPanel/SquadName");
		Type("bravo six");
		Jump("Slider/SquadConfirmationPanel/Complete");
	}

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
		Assert.Equal(1, PlayerPrefs.GetInt("CurrentlySelectedSquad"));
		Assert.Contains("\"SquadName\":\"Bravo six\"", PlayerPrefs.GetString("Squad1"));
		Assert.Contains("\"FirstName\":\"Ann\"", PlayerPrefs.GetString("Squad1Soldier1"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void BuyingAnItemTakesItsSilver()
	{
		PlayerPrefs.SetInt("prevPurchases_virt", 4);
		Play.Start("MetroUI");
		Buy("GearHelmets", 1);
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
		Assert.Contains("\"Helmet\":\"Prefab_Helmet_SealMICH2000_SAS_FlippedDown\"", PlayerPrefs.GetString("Squad1Soldier2"));
		Assert.Equal(0, MetroData.Instance.CreateInventoryObject().HasItem("Prefab_Helmet_SealMICH2000_SAS_FlippedDown"));
		Assert.Equal(1, MetroData.Instance.CreateInventoryObject().HasItem("Prefab_Helmet_SpecForcesMICH2000"));
		Assert.Equal(0, Debug.errorCount);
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
		Assert.Equal("Prefab_AR15_Base (MetroListDataWeapon)", Play.Run("field Slider/EquipTab/EquipTabPanel4 MetroDetailPanel data"));
		Tap("Slider/EquipTab/EquipTabPanel4/Purchasable/PurchasableButton");
		Assert.Contains("\"Gun\":\"Prefab_AR15_Base\"", PlayerPrefs.GetString("Squad1Soldier1"));
		Assert.Equal("active", Play.Run("active Slider/EquipTab/EquipTabPanel4/EquippedLabel"));
		Assert.Equal(0, MetroData.Instance.CreateInventoryObject().HasItem("Prefab_AR15_Base"));
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void LaunchingAMissionLoadsItsLevelThroughTheLoadingScreen()
	{
		Play.Start("MetroUI");
		CreateSquad();
		Jump("HeaderBar/LabelButton3");
		Jump("MessageBox/CancelButton");
		Jump("Slider/CampaignPanel/ZMissionsKabul");
		Tap("Slider/ZMissionsKabul/ZMissionsKabulPanel0/Difficulty3");
		Tap("Slider/ZMissionsKabul/ZMissionsKabulPanel0/Continue");
		Assert.Equal(0, Debug.errorCount);
		Assert.Equal("LoadingLand", Play.Run("scene"));
		Play.Run("frames 1");
		Assert.Equal("Kabul1", Play.Run("scene"));
		Assert.Equal(3, GameManager.difficulty);
		Assert.Equal("ZMissionsKabulPanel0", MetroTab.lastPanel);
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
		Jump("HeaderBar/LabelButton3");
		Jump("Slider/CampaignPanel/ZMissionsKabul");
		Tap("Slider/ZMissionsKabul/ZMissionsKabulPanel0/Continue");
		Play.Run("frames 2");
		Assert.Equal("Kabul1", Play.Run("scene"));
		Assert.Equal("Ann", GameManager.m.playerCharacters[0].myInfo.firstName);
	}

	[Fact]
	public void AnEasierMissionHoldsFewerEnemiesAndAHarderOneMore()
	{
		Play.Start("MetroUI");
		CreateSquad();
		foreach (string difficulty in new[] { "Difficulty2:3", "Difficulty4:9" })
		{
			Jump("HeaderBar/LabelButton3");
			Play.Run("tap MessageBox/CancelButton");
			Jump("Slider/CampaignPanel/ZMissionsKabul");
			Tap("Slider/ZMissionsKabul/ZMissionsKabulPanel0/" + difficulty.Split(':')[0]);
			Tap("Slider/ZMissionsKabul/ZMissionsKabulPanel0/Continue");
			Play.Run("frames 2");
			Assert.Equal(difficulty.Split(':')[1], GameManager.m.enemyCharacters.Length.ToString());
			Play.Start("MetroUI");
		}
	}
}
