/*
 * Holds the player's global state in static fields: silver and gold, teams, characters, inventory,
 * the current mission settings, and several lifetime counters kept in PlayerPrefs. Each counter
 * property reads its PlayerPrefs key on the first get, caches it, and writes through on every set.
 * Loading must run teams before characters, because loadCharactersFromSaveGame fills each existing
 * team's teamMembers, and inventory last. The selected squad index is one-based, so currSquadInfo
 * subtracts one to reach a list position. Gold converts to silver at 100 silver per gold.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerValues
{
    /// <summary>
    /// Fallback in loadPlayerInfo when no SilverAmount key exists, so a fresh save starts with 1500
    /// silver.
    /// </summary>
    public const int DEFAULT_SILVER = 1500;
    public const int DEFAULT_GOLD = 0;
    public const int DEFAULT_GEARPOINTS = 0;
    public static string currentMissionLocation = string.Empty;
    public static string currentMissionName = string.Empty;
    public static int currentMissionDifficulty = 1;
    public static int totalStars = 0;

    public static int silver = 0;
    public static int gold = 0;
    /// <summary>
    /// The 6 is only an initial capacity; loadTeamsFromSaveGame replaces this list with exactly
    /// numTotalTeams entries.
    /// </summary>
    public static List<TeamInfo> teams = new List<TeamInfo>(6);
    public static bool tutorialMode = false;
    /// <summary>
    /// Cache for CurrentlySelectedSquadIndex; loadPlayerInfo clears the flag so the next get
    /// rereads PlayerPrefs.
    /// </summary>
    static bool currSquadIndexInitialized = false;
    static int rememberedCurrSelectedSquadIndex = 0;

    /// <summary>
    /// Bounds the team and character loops, so 5 teams of 4 soldiers give 20 characters.
    /// </summary>
    public static int numTotalTeams = 5;
    public static int numSoldiersPerSquad = 4;

    static bool hasSetMissions;
    static int completedMissions;
    public static int totalCompletedMissions
    {
        get
        {
            // The first get reads PlayerPrefs (0 when the key is absent) and later gets return the
            // cached value. The setter does not flip the flag, so a get after a set rereads the
            // value the setter just wrote.
            if (!hasSetMissions)
            {
                completedMissions = PlayerPrefs.GetInt("Achievement_MissionsComplete");
                hasSetMissions = true;
            }
            return completedMissions;
        }
        set
        {
            completedMissions = value;
            PlayerPrefs.SetInt("Achievement_MissionsComplete", completedMissions);
        }
    }

    static bool hasSetVirtualPurchases;
    static int num_virt = 0;
    /// <summary>
    /// Same cached, write-through pattern as totalCompletedMissions, under its own key.
    /// </summary>
    public static int totalVirtPurchases
    {
        get
        {
            if (!hasSetVirtualPurchases)
            {
                num_virt = PlayerPrefs.GetInt("prevPurchases_virt");
                hasSetVirtualPurchases = true;
            }

            return num_virt;
        }
        set
        {
            num_virt = value;
            PlayerPrefs.SetInt("prevPurchases_virt", num_virt);
        }
    }

    static bool hasSetRealPurchases;
    static int num_real = 0;
    /// <summary>
    /// Same cached, write-through pattern, kept separate from the virtual purchase count.
    /// </summary>
    public static int totalRealPurchases
    {
        get
        {
            if (!hasSetRealPurchases)
            {
                num_real = PlayerPrefs.GetInt("prevPurchases_real");
                hasSetRealPurchases = true;
            }
            return num_real;
        }
        set
        {
            num_real = value;
            PlayerPrefs.SetInt("prevPurchases_real", num_real);
        }
    }

    static bool hasSetLaunches;
    static int numLaunches = 0;
    /// <summary>
    /// Same cached, write-through pattern for the launch count.
    /// </summary>
    public static int totalLaunches
    {
        get
        {
            if (!hasSetLaunches)
            {
                numLaunches = PlayerPrefs.GetInt("TimesAppLaunched");
                hasSetLaunches = true;
            }
            return numLaunches;
        }
        set
        {
            numLaunches = value;
            PlayerPrefs.SetInt("TimesAppLaunched", numLaunches);
        }
    }


    public static List<CharacterInfo> characters = new List<CharacterInfo>();
    public static TeamInfo tutorialTeam;
    public static Inventory inventory;



    /// <summary>
    /// Gets the total number of consumables a team has.
    /// </summary>
    /// <returns></returns>
    public static string getTotalConsumables()
    {
        // Each player character adds one per filled item slot, so it adds 0 to 2. For example,
        // four characters with three filled slots between them return "3".
        int consumeCounter = 0;
        for (int i = 0; i < GameManager.m.playerCharacters.Length; i++)
        {
            if (GameManager.m.playerCharacters[i].itemOne != null)
                consumeCounter++;
            if (GameManager.m.playerCharacters[i].itemTwo != null)
                consumeCounter++;
        }

        return "" + consumeCounter;

    }

    /// <summary>
    /// Used for the bomb defusal missions for where it can be found
    /// </summary>
    /// <returns></returns>
    public static string CurrentDifficultyString()
    {
        string difficulty = string.Empty;
        // A difficulty value that matches no case returns the empty string.
        switch (currentMissionDifficulty)
        {
            case (int)GameManager.GameDifficulty.VeryEasy:
                difficulty = "beginner";
                break;
            case (int)GameManager.GameDifficulty.Easy:
                difficulty = "novice";
                break;
            case (int)GameManager.GameDifficulty.Medium:
                difficulty = "standard";
                break;
            case (int)GameManager.GameDifficulty.Hard:
                difficulty = "advanced";
                break;
            case (int)GameManager.GameDifficulty.VeryHard:
                difficulty = "expert";
                break;
        }
        return difficulty;
    }

    #region Accessors

    public static int CurrentlySelectedSquadIndex
    {
        get
        {
            // Any squadIndex other than -1 on MetroSquadCreationData overrides the stored
            // selection.
            if (MetroSquadCreationData.squadIndex != -1)
                return MetroSquadCreationData.squadIndex;

            if (!currSquadIndexInitialized)
            {
                currSquadIndexInitialized = true;
                // Defaults to 1, the first team, when the key is absent.
                rememberedCurrSelectedSquadIndex = PlayerPrefs.GetInt("CurrentlySelectedSquad", 1);
            }

            // Clamped to at least 1 because currSquadInfo subtracts one. A stored 0 therefore
            // reads back as 1 and selects teams[0].
            if (rememberedCurrSelectedSquadIndex < 1)
                rememberedCurrSelectedSquadIndex = 1;

            return rememberedCurrSelectedSquadIndex;
        }
        set
        {
            // No clamping here; any value is cached and stored, and the getter clamps it on read.
            rememberedCurrSelectedSquadIndex = value;
            currSquadIndexInitialized = true;
            PlayerPrefs.SetInt("CurrentlySelectedSquad", value);
        }
    }

    public static TeamInfo currSquadInfo
    {
        get
        {
            // Tutorial mode returns its own lazily generated team, kept apart from the teams list.
            if (tutorialMode)
            {
                if (tutorialTeam == null)
                {
                    tutorialTeam = TeamInfo.generateTutorialTeam();
                }
                return tutorialTeam;
            }
            else
            {
                if (teams.Count == 0)
                {
                    // Fallback for an empty list: it creates one team, stores index 0 (read back
                    // as 1 by the clamp), and saves, so the return below gives teams[0].
                    TeamInfo initTeam = TeamInfo.generateNewTeam();
                    teams.Add(initTeam);
                    CurrentlySelectedSquadIndex = 0;
                    SaveGame.SaveToPlayerPrefs();
                    Debug.LogError("THIS SHOULDNT HAPPEN EVER");
                }
                // Converts the one-based index to a list position. An index above teams.Count
                // makes the list indexer throw.
                return teams[CurrentlySelectedSquadIndex - 1];
            }
        }
    }
    #endregion
    #region Save/Loading
    //Methods Interface for setting and getting player data through a defined interface. 

    public static void savePlayerInfo()
    {
        // Only stages the values; SaveGame.SaveToPlayerPrefs calls PlayerPrefs.Save afterwards.
        PlayerPrefs.SetInt("SilverAmount", silver);
        PlayerPrefs.SetInt("GoldAmount", gold);
    }

    public static void loadPlayerInfo()
    {

        silver = PlayerPrefs.GetInt("SilverAmount", DEFAULT_SILVER);
        gold = PlayerPrefs.GetInt("GoldAmount", DEFAULT_GOLD);
        // Forces CurrentlySelectedSquadIndex to reread PlayerPrefs after a reload.
        currSquadIndexInitialized = false;

    }
    #endregion

    #region PlayerFinance
    //Finance code
    public static int getSilver()
    {
        return silver;
    }

    public static void addSilver(int amount)
    {
        silver += amount;
    }

    /// <summary>
    /// Removes silver
    /// </summary>
    /// <param name="amount">Amount of silver you wish to remove.</param>
    /// <returns>True = you have enough silver and succeded. False you didn't have enough silver request failed.</returns>
    public static bool removeSilver(int amount)
    {
        // When silver is short, the balance is left unchanged.
        if (silver >= amount)
        {
            silver -= amount;
            return true;
        }
        else
            return false;
    }

    public static int getGold()
    {

        return gold;
    }

    public static void addGold(int amount)
    {
        gold += amount;
    }

    public static bool removeGold(int amount)
    {
        if (gold >= amount)
        {
            gold -= amount;
            return true;
        }
        else
            return false;
    }
    public static int totalGoldToSilverConversion()
    {
        // For example, 7 gold is worth 700 silver.
        return gold * 100;
    }

    public static bool canConvertToSilver(int requiredSilver)
    {
        return totalGoldToSilverConversion() >= requiredSilver;
    }

    public static int requiredGoldToConvert(int requiredSilver)
    {
        // Divides by 100 and truncates toward zero, so 250 silver gives 2.
        float silverDivided = requiredSilver * 0.01f;

        return (int)(silverDivided);
    }
    /// <summary>
    /// Converts gold to silver. Assumes you've already called canConvertToSilver with the same amount.
    /// </summary>
    /// <param name="requiredSilver"></param>
    public static void convertGoldToSilver(int requiredSilver)
    {
        int silverCounter = 0;
        // Removes one gold for each 100-silver step and credits the whole steps. For 250, the
        // counter takes the values 0, 100 and 200, so 3 gold are removed and 300 silver are added.
        for (; silverCounter < requiredSilver; silverCounter += 100)
        {
            removeGold(1);
        }
        addSilver(silverCounter);
    }
    #endregion

    #region IndividualCharacters
    public static void loadCharactersFromSaveGame()
    {
        // Starts from a fresh list. Each CharacterInfo is built from one-based team and soldier
        // numbers and added to both the flat list and its team, so both hold the same object.
        characters = new List<CharacterInfo>();
        for (int T = 1; T <= numTotalTeams; T++)
        {
            // Needs teams to already hold numTotalTeams entries, which loadTeamsFromSaveGame
            // provides.
            teams[T - 1].teamMembers = new List<CharacterInfo>();
            for (int i = 1; i <= numSoldiersPerSquad; i++)
            {
                CharacterInfo charInfo = new CharacterInfo(T, i);
                characters.Add(charInfo);
                teams[T - 1].teamMembers.Add(charInfo);
            }
        }
    }

    public static void saveCharactersToSaveGame()
    {
        for (int i = 0; i < characters.Count; i++)
        {
            // Each character is saved first, then its matching squaddie data item reloads so it
            // shows the saved values.
            characters[i].saveCharacter();
            MetroSaveDataSquaddie squaddie = MetroData.Instance.GetSquaddie(characters[i].squadID, characters[i].soldierID);

            if (squaddie != null)
            {
                // Do this to keep the singleton up to date
                squaddie.Load();
            }
        }
    }

    /// <summary>
    /// Gets the characterinfo reference of the currently playerSquad. WARNING must be in play mode not in editor.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static CharacterInfo getCharacterFromIndex(int squadID, int index)
    {
        // Linear search on the one-based squad and soldier numbers. If nothing matches, it logs an
        // error and returns null.
        foreach (CharacterInfo cr in characters)
        {
            if (cr.squadID == squadID && cr.soldierID == index)
                return cr;
        }
        Debug.LogError("failed to get character from index" + index + ".");
        return null;
    }
    #endregion
    #region Teams

    public static void loadTeamsFromSaveGame()
    {
        // Team ids run from 1 to numTotalTeams, matching the one-based squad index.
        teams = new List<TeamInfo>();
        for (int i = 1; i <= numTotalTeams; i++)
        {
            teams.Add(new TeamInfo(i));
        }
    }

    public static void saveTeamsToSaveGame()
    {
        // Taking the minimum guards against a teams list shorter than numTotalTeams, such as one
        // made by the currSquadInfo fallback.
        for (int i = 0; i < Mathf.Min(numTotalTeams, teams.Count); i++)
        {
            teams[i].saveTeam();
        }
    }
    #endregion

    #region Inventory

    //MAKE SURE YOU LOAD AFTER CHARACTERS and TEAMS if you load before the characters/teams the inventory won't know how 
    //to reference a character/team that hasn't been loaded yet.
    public static void loadInventoryFromSaveGame()
    {
        // Loading happens inside the Inventory constructor, which replaces any earlier instance.
        inventory = new Inventory();
    }

    public static void saveInventoryToSaveGame()
    {
        // Saving goes through a static Inventory method, so the inventory instance held here is
        // not consulted.
        Inventory.SaveInventoryEquipmentStates();

    }
    #endregion


    public static bool isTeamNameAvailable(string tName)
    {
        foreach (TeamInfo ti in PlayerValues.teams)
        {
            // Equals is an exact, case-sensitive comparison, so names differing only in case count
            // as available.
            if (ti.teamName.Equals(tName))
                return false;
        }
        return true;
    }

    public static string currMissionLocationFacebook()
    {
        // Maps the location key to display text, adding "Bomb Defusal" for the bomb variants.
        // Unknown keys are returned unchanged.
        switch (PlayerValues.currentMissionLocation)
        {
            case "ZMissionsKabul":
                return "Kabul " + PlayerValues.currentMissionName;
            case "ZMissionsTurkey":
                return "Turkey " + PlayerValues.currentMissionName;
            case "ZMissionsChina":
                return "China " + PlayerValues.currentMissionName;
            case "ZMissionsGermany":
                return "Germany " + PlayerValues.currentMissionName;

            case "ZMissionsKabulBomb":
                return "Kabul " + PlayerValues.currentMissionName + " Bomb Defusal";
            case "ZMissionsTurkeyBomb":
                return "Turkey " + PlayerValues.currentMissionName + " Bomb Defusal";
            case "ZMissionsChinaBomb":
                return "China " + PlayerValues.currentMissionName + " Bomb Defusal";
            case "ZMissionsGermanyBomb":
                return "Germany " + PlayerValues.currentMissionName + " Bomb Defusal";
            default:
                return PlayerValues.currentMissionLocation;
        }

    }

    public static string currMissionLocationShort()
    {
        // Returns lowercase short keys, with a trailing "B" for the bomb variants. Unknown keys
        // are returned unchanged.
        switch (PlayerValues.currentMissionLocation)
        {
            case "ZMissionsKabul":
                return "kabul";
            case "ZMissionsTurkey":
                return "turkey";
            case "ZMissionsChina":
                return "china";
            case "ZMissionsGermany":
                return "germany";

            case "ZMissionsKabulBomb":
                return "kabulB";
            case "ZMissionsTurkeyBomb":
                return "turkeyB";
            case "ZMissionsChinaBomb":
                return "chinaB";
            case "ZMissionsGermanyBomb":
                return "germanyB";
            default:
                return PlayerValues.currentMissionLocation;
        }

    }

}
