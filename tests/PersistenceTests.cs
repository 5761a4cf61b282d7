/*
 * Checks the save layer across simulated restarts. Each test starts from the statics FreshStart
 * sets and writes through the menu's save objects or the mission's SaveGame. It may then call
 * Restart, which saves and reloads the prefs and clears engine and static state, so later
 * assertions see only what reached PlayerPrefs. After a Restart, LoadMission must run before
 * PlayerValues holds the saved squads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The save layer: the mission's SaveGame/PlayerValues and the menu's MetroData save objects, on one PlayerPrefs.
public class PersistenceTests : GameTest
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts from the same statics.
	/// </summary>
	public PersistenceTests()
	{
		FreshStart();
	}

	// the statics a new run of the program starts with
	static void FreshStart()
	{
		foreach (string flag in new[] { "currSquadIndexInitialized", "hasSetMissions", "hasSetVirtualPurchases", "hasSetRealPurchases", "hasSetLaunches" })
		{
			// The flags are private statics, so they are set by reflection; a misspelt name would
			// make GetField return null and SetValue throw.
			typeof(PlayerValues).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}
		PlayerValues.silver = 0;
		PlayerValues.tutorialMode = false;
		PlayerValues.tutorialTeam = null;
		PlayerValues.teams = new List<TeamInfo>(6);
		PlayerValues.characters = new List<CharacterInfo>();
		SaveGame.initialized = false;
		// Nulling the gun cache and the singletons makes their next use build them again rather
		// than reuse an earlier test's objects.
		MetroSaveDataGuns.GunSave = null;
		MetroSquadCreationData.squadIndex = -1;
		MetroHeaderBar.Instance = null;
		MetroData.Instance = null;
	}

	// quit (Unity writes the prefs) and start again on the same save
	static void Restart()
	{
		PlayerPrefs.Save();
		PlayerPrefs.Reload();
		PlayerLoop.Reset();
		FreshStart();
	}

	// what the mission scene does first (GameManager.Awake)
	static void LoadMission()
	{
		SaveGame.Init();
		SaveGame.ReloadFromPlayerPrefs();
	}

	static void CreateSquad(int squadIndex, params int[] specs)
	{
		// Each spec overrides the soldier at its position, and soldiers past specs.Length keep
		// what startCreation gave them; createSquad then saves the squad and selects it.
		MetroSquadCreationData.startCreation(squadIndex);
		for (int i = 0; i < specs.Length; i++)
		{
			MetroSquadCreationData.soldiers[i].specialization = specs[i];
		}
		MetroSquadCreationData.createSquad();
	}

	static Hashtable Json(string key)
	{
		// The as cast gives null when the pref does not decode to a JSON object, so indexing the
		// result would throw.
		return MiniJSON.jsonDecode(PlayerPrefs.GetString(key)) as Hashtable;
	}

	static MetroHeaderBar HeaderBar()
	{
		GameObject bar = new GameObject("HeaderBar");
		// The labels are parented before MetroHeaderBar is added, so they already exist when it
		// wakes; SilverLabel finds its label by this name.
		new GameObject("SilverLabel").AddComponent<UILabel>().transform.parent = bar.transform;
		new GameObject("StarsLabel").AddComponent<UILabel>().transform.parent = bar.transform;
		return bar.AddComponent<MetroHeaderBar>();
	}

	static string SilverLabel()
	{
		return MetroHelper.GetComponent<UILabel>(MetroHeaderBar.Instance.transform, "SilverLabel").text;
	}

	static MetroSaveDataInventory MenuInventory()
	{
		return (MetroSaveDataInventory)MetroData.Instance.GetSave("Inventory");
	}

	static MetroSaveDataGuns GunDatabase()
	{
		return (MetroSaveDataGuns)MetroData.Instance.GetSave("GunDatabase");
	}

	[Fact]
	public void CreatingASquadSavesItsSoldiersGunsAndSelectsIt()
	{
		CreateSquad(2, (int)CharacterInfo.EnumeratedSpec.Breacher, (int)CharacterInfo.EnumeratedSpec.Medic);

		// Keys count squads and soldiers from 1, so Squad2Soldier1 holds soldiers[0]. The Breacher
		// is stored as Spec 2 with a frag grenade, and the Medic gets a medpack.
		Hashtable soldier = Json("Squad2Soldier1");
		Assert.Equal(MetroSquadCreationData.soldiers[0].firstName, soldier["FirstName"].ToString());
		Assert.Equal("2", soldier["Spec"].ToString());
		Assert.Equal("conGenericFragGrenade", soldier["InvSlot0"].ToString());
		Assert.Equal("conGenericMedpack", Json("Squad2Soldier2")["InvSlot0"].ToString());
		int gunId = int.Parse(soldier["GunID"].ToString());
		Assert.Equal("Prefab_SOPMOD", MetroSaveDataGuns.GunSave[gunId].baseGunId);
		Assert.Equal(4, MetroSaveDataGuns.GunSave.Count);
		Assert.Equal("Army SF Delta Team", Json("Squad2")["SquadName"].ToString());
		Assert.Equal("1", Json("Squad2")["Created"].ToString());
		Assert.Equal(2, PlayerPrefs.GetInt("CurrentlySelectedSquad"));
		Assert.Equal(-1, MetroSquadCreationData.squadIndex);

		Restart();
		// FreshStart leaves MetroSquadCreationData.soldiers alone, so after Restart it still holds
		// the names to compare with what MetroData reloads.
		Assert.Equal(MetroSquadCreationData.soldiers[3].lastName, MetroData.Instance.GetSquaddie(4).lastName);
	}

	[Fact]
	public void MissionLoadsTheMenusSquadAndSavesItsProgressBack()
	{
		CreateSquad(1);
		Restart();

		LoadMission();
		// Five squads of four give 20 characters, and the current squad is the created squad 1.
		Assert.Equal(5, PlayerValues.teams.Count);
		Assert.Equal(20, PlayerValues.characters.Count);
		TeamInfo squad = PlayerValues.currSquadInfo;
		Assert.Equal("Navy SEALs Bravo Team", squad.teamName);
		Assert.True(squad.isCreated);
		// teamMembers counts from 0 and GetSquaddie from 1, so index 2 pairs with soldier 3.
		CharacterInfo guy = squad.teamMembers[2];
		MetroSaveDataSquaddie menuGuy = MetroData.Instance.GetSquaddie(1, 3);
		Assert.Equal(menuGuy.firstName, guy.firstName);
		Assert.Equal(menuGuy.gunId, guy.loadout.metroGunID);
		Assert.Equal("Prefab_Helmet_SpecForcesMICH2000", guy.loadout.helmet);

		guy.lifetimeKills += 3;
		guy.gainExperience(250);
		PlayerValues.addSilver(400);
		SaveGame.SaveToPlayerPrefs();
		// The mission's save updates the menu's squaddie object at once, before any restart.
		Assert.Equal(3, menuGuy.lifetimeKills);
		Assert.Equal(2, menuGuy.level);

		Restart();
		LoadMission();
		// 1900 means the save held 1500 before the 400 was added.
		Assert.Equal(1900, PlayerValues.silver);
		Assert.Equal(3, PlayerValues.currSquadInfo.teamMembers[2].lifetimeKills);
		Assert.Equal(2, PlayerValues.currSquadInfo.teamMembers[2].level);
	}

	[Fact]
	public void ExperienceRaisesLevelsAndGivesFiveSkillPointsEach()
	{
		CharacterInfo guy = new CharacterInfo("Ted", "Twiddler");

		// 200 xp to level 2, 300 more to level 3
		Assert.True(guy.gainExperience(550));
		// 550 − 200 − 300 leaves 50 at level 3. Two level-ups at five skill points each make 10,
		// and true reports that a level was gained.
		Assert.Equal(3, guy.level);
		Assert.Equal(50, guy.experience);
		Assert.Equal(10, guy.skillPoints);
		Assert.Equal(3, PlayerPrefs.GetInt("Achievement_HighestLevel"));

		// 50 + 300 = 350 is still short of level 4, so false comes back.
		Assert.False(guy.gainExperience(300));
		Assert.Equal(3, guy.level);
		Assert.Equal(350, guy.experience);
	}

	[Fact]
	public void HeaderRefundsTheOldConsumablesOnceIntoTheSilverTheMenuSpends()
	{
		PlayerPrefs.SetInt("SilverAmount", 1000);
		MenuInventory().AddItem("conGenericMedpack", "Consumables");
		MenuInventory().AddItem("conGenericMedpack", "Consumables");
		int medpack = MetroData.Instance.Get("Consumables", "conGenericMedpack").silverCost;

		HeaderBar();
		// Creating the header bar refunds each medpack at its silverCost on top of the 1000, and
		// the label shows the total.
		Assert.Equal(1000 + 2 * medpack, MetroData.Instance.Silver);
		Assert.Equal((1000 + 2 * medpack).ToString(), SilverLabel());

		// A second header bar on the same save does not refund them again.
		Object.DestroyImmediate(MetroHeaderBar.Instance.gameObject);
		HeaderBar();
		Assert.Equal(1000 + 2 * medpack, MetroData.Instance.Silver);
	}

	[Fact]
	public void InventoryCountsEachItemAndForgetsItAtZero()
	{
		MetroSaveDataInventory inv = MenuInventory();
		inv.AddItem("conGenericMedpack", "Consumables");
		inv.AddItem("conGenericMedpack", "Consumables");
		inv.AddItem("Prefab_Vest_SAS", "GearVests", 2);
		inv.Remove("conGenericMedpack");
		Assert.Equal(1, inv.HasItem("conGenericMedpack"));

		inv.Remove("conGenericMedpack");
		inv.Remove("conGenericMedpack");
		// Removing at zero keeps the count at 0 and drops the emptied Consumables category; the
		// third AddItem argument is kept as color.
		Assert.Equal(0, inv.HasItem("conGenericMedpack"));
		Assert.Equal(new[] { "GearVests" }, inv.GetCategories());
		Assert.Equal(2, Assert.Single(inv.GetCategoryItems("GearVests")).color);
	}

	[Fact]
	public void GunDatabaseGivesEachGunItsOwnIndexAndKeepsItsParts()
	{
		MetroSaveDataGuns db = GunDatabase();
		MetroGunSaveInfo gun = new MetroGunSaveInfo { baseGunId = "Prefab_M1014", originalGunId = "Prefab_M1014", accuracy = 60, weight = 4.5f, damage = 1.25f, fireDelay = 0.2f, suppId = "attSuppressor", suppColor = 3 };
		int first = db.Add(gun, string.Empty);
		int second = db.Add(gun, "Boomstick");
		// Indices start at 1. Add leaves the passed info's gunIndex at 0, so one info can be added
		// twice, and an empty name takes the gun's default name.
		Assert.Equal(1, first);
		Assert.Equal(2, second);
		Assert.Equal("M1014 Shotgun", MetroSaveDataGuns.GunSave[first].customName);
		Assert.Equal(0, gun.gunIndex);

		db.Remove(MetroSaveDataGuns.GunSave[first]);
		// Index 1 is not reused after removal: the next Add gets 3.
		Assert.Equal(3, db.Add(gun, string.Empty));
		MetroData.Instance.SaveAll();

		Restart();
		MetroSaveDataGuns.Initialize();
		MetroGunSaveInfo saved = MetroSaveDataGuns.GunSave[second];
		// Only indices 2 and 3 survive the reload, with every set field read back; the grip that
		// was never set returns as an empty string.
		Assert.Equal(2, MetroSaveDataGuns.GunSave.Count);
		Assert.True(MetroSaveDataGuns.GunSave.ContainsKey(3));
		Assert.Equal("Boomstick", saved.customName);
		Assert.Equal(4.5f, saved.weight);
		Assert.Equal(0.2f, saved.fireDelay);
		Assert.Equal("attSuppressor", saved.suppId);
		Assert.Equal(3, saved.suppColor);
		Assert.Equal(string.Empty, saved.gripId);
	}

	[Fact]
	public void MissionRatingsKeepTheBestResultAndAddUpTheStars()
	{
		MetroSaveDataMissions missions = MetroData.Instance.CreateMissionObject();
		missions.activeMissionCategory = "ZMissionsKabul";
		missions.activeMissionName = "Kabul2";
		missions.activeMissionDifficulty = 2;
		missions.SetRating("ZMissionsKabul", "Kabul2", 2, 2, 120.5f, 30);
		// The lower rating leaves the best rating at 2, yet its lower time, 95.25, is kept.
		missions.SetRating("ZMissionsKabul", "Kabul2", 2, 1, 95.25f, 50);
		missions.SetRating("ZMissionsKabul", "Kabul2", 0, 3, 200, 10);
		missions.Save();

		Restart();
		missions = MetroData.Instance.CreateMissionObject();
		Assert.Equal(2, missions.GetRating("ZMissionsKabul", "Kabul2", 2));
		Assert.Equal(95.25f, missions.GetTime("ZMissionsKabul", "Kabul2", 2));
		Assert.Equal(0, missions.GetRating("ZMissionsKabul", "Kabul2", 1));
		// Stars add up the best rating per difficulty, 2 plus 3; difficulty 1 was never rated and
		// reads 0.
		Assert.Equal(5, missions.GetTotalStars());
		Assert.Equal("Kabul2", missions.activeMissionName);
		Assert.Equal(2, missions.activeMissionDifficulty);
	}

	[Fact]
	public void LegacyGearStatesLoadFromTheSaveAndNewCatalogueItemsStartUnowned()
	{
		PlayerPrefs.SetString("InventoryEquipmentStates", "{\"gunM4\":\"3,1,1\"}");
		new Inventory();
		Assert.Equal(3, Inventory.equipmentStatus["gunM4"].owned);
		// Owned is the first number in the saved string, and two of the three owned are reported
		// available.
		Assert.Equal(2, Inventory.numAvailableInInventory("gunM4"));
		// A catalogue item absent from the saved string starts unowned but is still flagged as a
		// stock.
		Assert.Equal(0, Inventory.equipmentStatus["stockLE6"].owned);
		Assert.True(Inventory.equipmentStatus["stockLE6"].isStock);
		Assert.Equal(EquipmentPiece.EquipmentType.Stock, Inventory.allEquipment["stockLE6"].equipmentType);

		Inventory.equipmentStatus["stockLE6"].owned = 2;
		Inventory.SaveInventoryEquipmentStates();
		Assert.Equal("2,0,1", Json("InventoryEquipmentStates")["stockLE6"].ToString());
	}

	[Fact]
	public void SelectedSquadPicksTheTeamTheMissionUses()
	{
		LoadMission();
		// Squad indices start at 1 while teams starts at 0, so index 1 is teams[0].
		Assert.Equal(1, PlayerValues.CurrentlySelectedSquadIndex);
		Assert.Same(PlayerValues.teams[0], PlayerValues.currSquadInfo);

		PlayerValues.CurrentlySelectedSquadIndex = 3;
		Assert.Equal(3, PlayerPrefs.GetInt("CurrentlySelectedSquad"));
		Assert.Same(PlayerValues.teams[2], PlayerValues.currSquadInfo);

		// A squad being created overrides the stored choice, and a stored 0 after a fresh start
		// reads as 1.
		MetroSquadCreationData.squadIndex = 5;
		Assert.Equal(5, PlayerValues.CurrentlySelectedSquadIndex);

		FreshStart();
		PlayerPrefs.SetInt("CurrentlySelectedSquad", 0);
		Assert.Equal(1, PlayerValues.CurrentlySelectedSquadIndex);
	}

	[Fact]
	public void TutorialTeamHasTheFixedSpecialisations()
	{
		LoadMission();
		MainMenu_Controller.currDebugMans = false;
		// With currDebugMans off and tutorialMode on, currSquadInfo gives the tutorial team, not a
		// loaded squad.
		PlayerValues.tutorialMode = true;

		List<CharacterInfo> team = PlayerValues.currSquadInfo.teamMembers;
		Assert.Equal(CharacterInfo.EnumeratedSpec.Breacher, team[0].enumeratedSpec);
		Assert.Equal(CharacterInfo.EnumeratedSpec.WeaponsSergeant, team[1].enumeratedSpec);
		Assert.Equal(CharacterInfo.EnumeratedSpec.FireteamLeader, team[2].enumeratedSpec);
		Assert.Equal(CharacterInfo.EnumeratedSpec.DirectAction, team[3].enumeratedSpec);
		Assert.Equal(4, team[0].portrait);
		Assert.Equal(7, team[3].portrait);
		Assert.Same(PlayerValues.tutorialTeam, PlayerValues.currSquadInfo);
	}

	[Fact]
	public void MissionLocationGetsItsShortAndSharingNames()
	{
		PlayerValues.currentMissionLocation = "ZMissionsTurkeyBomb";
		PlayerValues.currentMissionName = "Turkey1";
		Assert.Equal("turkeyB", PlayerValues.currMissionLocationShort());
		Assert.Equal("Turkey Turkey1 Bomb Defusal", PlayerValues.currMissionLocationFacebook());
	}

	[Fact]
	public void DataRegistryFindsCatalogueAndSaveObjectsAndRemakesMissingOnes()
	{
		Assert.IsType<MetroListDataWeapon>(MetroData.Instance.Get("Guns", "Prefab_SOPMOD"));
		// The first lookup leaves a Data GameObject in the scene, and an unknown id gives null.
		Assert.NotNull(GameObject.Find("Data"));
		Assert.Null(MetroData.Instance.Get("Guns", "Prefab_Nothing"));
		// A squad that was never created still yields a squaddie carrying the numbers asked for.
		MetroSaveDataSquaddie guy = MetroData.Instance.GetSquaddie(3, 2);
		Assert.Equal(3, guy.squadID);
		Assert.Equal(2, guy.soldierID);

		PlayerPrefs.SetString("Inventory", "{\"conUAV\":\"Consumables,2,-1\"}");
		Object.DestroyImmediate(MenuInventory().gameObject);
		// Destroying the inventory unregisters it, and CreateInventoryObject rebuilds it from the
		// Inventory pref and registers it again.
		Assert.Null(MetroData.Instance.GetSave("Inventory"));
		MetroSaveDataInventory inv = MetroData.Instance.CreateInventoryObject();
		Assert.Same(inv, MetroData.Instance.GetSave("Inventory"));
		Assert.Equal(2, inv.HasItem("conUAV"));

		guy.firstName = "Sadie";
		// SaveAll writes the rename even though squad 3 stays marked as not created.
		MetroData.Instance.SaveAll();
		Assert.Equal("Sadie", Json("Squad3Soldier2")["FirstName"].ToString());
		Assert.Equal("0", Json("Squad3")["Created"].ToString());
	}

	[Fact]
	public void LevelStopsAtThirty()
	{
		CharacterInfo guy = new CharacterInfo("Ted", "Twiddler");
		guy.level = 29;

		// The cap stops the level at 30, so only one level's five skill points come, and further
		// experience returns false.
		Assert.True(guy.gainExperience(100000));
		Assert.Equal(30, guy.level);
		Assert.Equal(5, guy.skillPoints);
		Assert.False(guy.gainExperience(100000));
		Assert.Equal(30, guy.level);
	}

	[Fact]
	public void EquippingAConsumableFillsTheSlotPicked()
	{
		CreateSquad(1);
		MenuInventory().AddItem("conLargeMedpack", "Consumables");
		MenuInventory().AddItem("conLargeMedpack", "Consumables");
		MetroListDataItem medpack = MetroData.Instance.Get("Consumables", "conLargeMedpack");

		// Soldier and slot are numbered from 1, with slot 1 landing in InvSlot0. Each equip uses
		// one medpack, leaving none.
		medpack.OnEquip(3, 1);
		Assert.Equal("conLargeMedpack", Json("Squad1Soldier3")["InvSlot0"].ToString());
		medpack.OnEquip(4, 2);
		Assert.Equal("conLargeMedpack", Json("Squad1Soldier4")["InvSlot1"].ToString());
		Assert.Equal(0, MenuInventory().HasItem("conLargeMedpack"));
	}

	[Fact]
	public void SellBackListsOfferNeitherSquadsNorGunsInUse()
	{
		CreateSquad(1);
		MenuInventory().AddItem("Squad2", "Squads");
		MetroShowSellback sellback = new GameObject("Sellback").AddComponent<MetroShowSellback>();

		List<object> data;
		List<MetroCardDisplayData> cards;
		sellback.GetItemList(out data, out cards);
		// Each list holds a single null entry shown as the None card, so neither the squad in the
		// inventory nor any gun is offered.
		Assert.Null(Assert.Single(data));
		Assert.Equal("None", cards[0].name);
		sellback.GetGunList(out data, out cards);
		Assert.Null(Assert.Single(data));
	}

	[Fact]
	public void SoldierWithoutASaveIsSavedToItsOwnSlot()
	{
		LoadMission();
		// A soldier of squad 2, which was never created, keeps his name through a save and reload.
		string name = PlayerValues.teams[1].teamMembers[2].firstName;
		SaveGame.SaveToPlayerPrefs();

		Restart();
		LoadMission();
		Assert.Equal(name, PlayerValues.teams[1].teamMembers[2].firstName);
	}

	[Fact]
	public void SquadAskedForBeforeAnyIsLoadedCanBeSaved()
	{
		new Inventory();
		// Right after an Inventory is made, with nothing loaded, a current squad is still
		// available.
		Assert.NotNull(PlayerValues.currSquadInfo);
	}

	[Fact]
	public void SoldiersLoadoutIsSavedAndLoadedBack()
	{
		CreateSquad(1);
		MetroData.Instance.GetSquaddie(1, 2).SetLoadout(new Loadout(true));
		MetroData.Instance.SaveAll();

		Restart();
		// The loadout field holds the Save string of the Loadout given, unchanged by the reload.
		Assert.Equal(new Loadout(true).Save(), MetroData.Instance.GetSquaddie(1, 2).loadout);
	}

	[Fact]
	public void LoadoutWithPartsUnsetGivesBackWhatItHas()
	{
		new Inventory();
		// One medpack marked equipped is handed back although the loadout has a part set to none.
		Inventory.equipmentStatus["conGenericMedpack"].equipped = 1;
		new Loadout("gunM4", "conGenericMedpack", "none").RestoreEquippedItemsToPool();
		Assert.Equal(0, Inventory.equipmentStatus["conGenericMedpack"].equipped);
	}

	[Fact]
	public void ItemIsOwnedByTheNameItWasBoughtUnder()
	{
		MetroListDataItem medpack = MetroData.Instance.Get("Consumables", "conGenericMedpack");
		medpack.name = "Medpack";
		MenuInventory().AddItem("conGenericMedpack", "Consumables");
		// Renaming the catalogue entry after purchase still leaves it owned once a frame has
		// passed.
		Frames(1);
		Assert.True(medpack.owned);
	}

	[Fact]
	public void SquadCreatedEventCountsEverySquadMade()
	{
		CreateSquad(5);
		CreateSquad(1);
		CreateSquad(2);
		// Clearing the events first shows that num_squads counts all four squads, not events sent
		// since the clear.
		Apsalar.sentEvents.Clear();

		CreateSquad(3);
		Assert.Equal("4", Apsalar.sentEvents.Find(e => e.name == "squad_created").args["num_squads"]);
	}
}
