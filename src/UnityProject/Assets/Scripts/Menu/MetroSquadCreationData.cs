/*
 * Holds the state of squad creation in static fields shared by the creation screens: the squad
 * index, four draft soldiers, and which of them is being edited. startCreation fills the drafts
 * with random names, distinct portraits and random classes, and the get, set and to-next methods
 * edit the current soldier. createSquad writes the drafts into the save data, registers their
 * guns, sends analytics and marks the squad as created and selected. It then resets squadIndex to
 * -1, which MetroSoldierPreview checks to tell whether creation is running.
 */
using UnityEngine;

public class MetroSquadCreationData
{
    public static string squadName;

    public struct soldierInfo
    {
        public string firstName;
        public string lastName;
        public int specialization;
        public int portrait;
    };

    /// <summary>
    /// A value of -1 means no creation is in progress.
    /// </summary>
    public static int squadIndex = -1; // 1 - Navy SEALs, 2 - Army SF, 3 - Rangers, 4 - JTF2, 5 - SAS
    /// <summary>
    /// Index, from 0 to 3, of the soldier being edited in soldiers.
    /// </summary>
    public static int currentMan = 0;
    /// <summary>
    /// Set when toNextMan moves past the last soldier; startCreation clears it.
    /// </summary>
    public static bool reachedConfirmation = false;

    public static soldierInfo[] soldiers = new soldierInfo[4];

    private static int[] defaultMugs;

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so portraits run from 0 to 15 and classes
    /// from 0 to 5. Each later portrait is redrawn until it differs from the earlier ones, which
    /// gives four distinct portraits.
    /// </summary>
    public static void startCreation(int _squadIndex)
    {
        reachedConfirmation = false;
        // Names are loaded only once, on first use.
        if (!NameGenerator.namesLoaded)
        {
            NameGenerator.LoadNames();
        }
        squadIndex = _squadIndex;
        currentMan = 0;
        defaultMugs = new int[4];
        defaultMugs[0] = Random.Range(0, 16);
        defaultMugs[1] = Random.Range(0, 16);
        while (defaultMugs[1] == defaultMugs[0])
        {
            defaultMugs[1] = Random.Range(0, 16);
        }
        defaultMugs[2] = Random.Range(0, 16);
        while ((defaultMugs[2] == defaultMugs[0]) || (defaultMugs[2] == defaultMugs[1]))
        {
            defaultMugs[2] = Random.Range(0, 16);
        }
        defaultMugs[3] = Random.Range(0, 16);
        while ((defaultMugs[3] == defaultMugs[0] || (defaultMugs[3] == defaultMugs[1]) || (defaultMugs[3] == defaultMugs[2])))
        {
            defaultMugs[3] = Random.Range(0, 16);
        }
        soldiers = new soldierInfo[4];
        for (int i = 0; i < 4; i++)
        {
            soldiers[i].firstName = NameGenerator.GetFirstName();
            soldiers[i].lastName = NameGenerator.GetLastName();
            soldiers[i].portrait = defaultMugs[i];
            soldiers[i].specialization = Random.Range(0, 6);
        }

        // An index outside 1 to 5 leaves squadName as it was before.
        switch (squadIndex)
        {
            case 1:
                squadName = "Navy SEALs Bravo Team";
                break;
            case 2:
                squadName = "Army SF Delta Team";
                break;
            case 3:
                squadName = "Rangers Charlie Team";
                break;
            case 4:
                squadName = "JTF2 Alpha Team";
                break;
            case 5:
                squadName = "SAS Echo Team";
                break;
        }
    }

    /// <summary>
    /// Keeps the same squad but rerolls every soldier, then returns to the first portrait panel. It
    /// refreshes the first creation manager's meshes, portraits and name fields, which now show
    /// soldier 0 because startCreation reset currentMan.
    /// </summary>
    public static void startOver()
    {
        MetroUISlider.Instance.ScrollTo("PortraitPanel1");
        startCreation(squadIndex);

        MetroUISlider.Instance.squadCreationManagers[0].refreshMeshes();
        MetroUISlider.Instance.squadCreationManagers[0].refreshPortraits();
        MetroUISlider.Instance.squadCreationManagers[0].setFirstNameText(getCurrentFirstName());
        MetroUISlider.Instance.squadCreationManagers[0].setLastNameText(getCurrentLastName());
    }

    public static void completeCreation()
    {
        // The squad is saved before the view scrolls to the squad panel.
        createSquad();
        MetroUISlider.Instance.ScrollTo("SquadPanel");
    }

    /// <summary>
    /// All of these get and set methods act on soldiers[currentMan].
    /// </summary>
    public static void setCurrentFirstName(string fname)
    {
        soldiers[currentMan].firstName = fname;
    }
    public static string getCurrentFirstName()
    {
        return soldiers[currentMan].firstName;
    }
    public static void setCurrentLastName(string lname)
    {
        soldiers[currentMan].lastName = lname;
    }
    public static string getCurrentLastName()
    {
        return soldiers[currentMan].lastName;
    }
    public static void setCurrentPortrait(int portraitIndex)
    {
        soldiers[currentMan].portrait = portraitIndex;
    }
    public static int getCurrentPortrait()
    {
        return soldiers[currentMan].portrait;
    }

    public static void setCurrentSpecialization(int specIndex)
    {
        soldiers[currentMan].specialization = specIndex;
    }

    public static int getCurrentSpecialization()
    {
        return soldiers[currentMan].specialization;
    }

    public static void toNextSpecialization()
    {
        // Wraps forward; for example, 5 becomes 6 % 6 = 0.
        soldiers[currentMan].specialization++;
        soldiers[currentMan].specialization = (soldiers[currentMan].specialization) % 6;
    }

    public static void toPrevSpecialization()
    {
        // Wraps back; for example, 0 becomes -1 and then 5.
        soldiers[currentMan].specialization--;
        if (soldiers[currentMan].specialization < 0)
        {
            soldiers[currentMan].specialization = 5;
        }
    }

    public static bool toNextMan()
    {
        if (reachedConfirmation)
        {//This case should (hopefully) never be hit, as this should already trigger the squad confirmation panel.
            return false;
        }
        // For example, from soldier 0 currentMan becomes 1 and the used list holds soldier 0's
        // portrait. A new portrait from 0 to 15 that is not in that list then replaces the one
        // startCreation gave soldier 1.
        currentMan++;
        if (currentMan < 4)//Sorry, hardcoded "4" :(
        {
            System.Collections.Generic.List<int> usedMugs = new System.Collections.Generic.List<int>();
            for (int i = 0; i < currentMan; i++)
            {
                usedMugs.Add(soldiers[i].portrait);
            }
            int randMug = Random.Range(0, 16);
            while (usedMugs.Contains(randMug))
            {
                randMug = Random.Range(0, 16);
            }
            soldiers[currentMan].portrait = randMug;
            return true;
        }
        else
        {
            // Past the last soldier, the index is clamped back to 3, confirmation is flagged and
            // false is returned, so every later call returns false at once.
            currentMan = 3;
            reachedConfirmation = true;
        }
        return false;
    }

    public static void createSquad()
    {
        // After a finished creation squadIndex is -1, so a repeated call does nothing.
        if (squadIndex < 0)
        {//Ensure legit squadIndex
            return;
        }

        string sTypeString = string.Empty;

        // The squad's list data supplies the starting level, default stats, gun and outfit for
        // each soldier.
        MetroListDataSquad data = (MetroListDataSquad)MetroData.Instance.Get("Squads", "Squad" + squadIndex);

        // Index 5 matches no case, so sTypeString stays empty and no achievement method is called
        // for it.
        switch (squadIndex)
        {
            case 1:
                AchievementManager.madeSEALS();
                sTypeString = "NavySeals";
                break;
            case 2:
                AchievementManager.madeSF();
                sTypeString = "SF";
                break;
            case 3:
                AchievementManager.madeRangers();
                sTypeString = "ArmyRangers";
                break;
            case 4:
                AchievementManager.madeJTF2();
                sTypeString = "JTF2";
                break;
        }

        System.Collections.Generic.List<string> squaddieSpecs = new System.Collections.Generic.List<string>();

        for (int i = 0; i < 4; i++)
        {
            // Squaddie saves are numbered 1 to 4, so soldiers[i] goes to
            // "Sq{squadIndex}Squaddie{i+1}"; for example, soldier 0 of squad 3 goes to
            // "Sq3Squaddie1".
            MetroSaveDataSquaddie data2 = (MetroSaveDataSquaddie)MetroData.Instance.GetSave("Sq" + squadIndex + "Squaddie" + (i + 1));
            data2.firstName = soldiers[i].firstName;
            data2.lastName = soldiers[i].lastName;
            data2.name = data2.firstName + " " + data2.lastName;
            data2.level = data.startingLevel;
            data2.specID = soldiers[i].specialization;
            data2.portrait = soldiers[i].portrait;
            data2.accuracy = data.defaultAccuracy;
            data2.evasion = data.defaultEvasion;
            data2.health = data.defaultHealth;
            data2.reaction = data.defaultReaction;
            data2.speed = data.defaultSpeed;
            data2.special = data.defaultSpecial;

            // Each class starts with two consumables, and a spec ID outside the listed cases
            // leaves both slots unchanged.
            switch ((CharacterInfo.EnumeratedSpec)data2.specID)
            {
                case CharacterInfo.EnumeratedSpec.Breacher:
                    data2.invSlot0 = "conGenericFragGrenade";
                    data2.invSlot1 = "conGenericFlashGrenade";
                    break;
                case CharacterInfo.EnumeratedSpec.DirectAction:
                    data2.invSlot0 = "conGenericFragGrenade";
                    data2.invSlot1 = "conGenericMedpack";
                    break;
                case CharacterInfo.EnumeratedSpec.FireteamLeader:
                    data2.invSlot0 = "conGenericMedpack";
                    data2.invSlot1 = "conGenericFlashGrenade";
                    break;
                case CharacterInfo.EnumeratedSpec.Intelligence:
                    data2.invSlot0 = "conGenericFlashGrenade";
                    data2.invSlot1 = "conGenericMedpack";
                    break;
                case CharacterInfo.EnumeratedSpec.Medic:
                    data2.invSlot0 = "conGenericMedpack";
                    data2.invSlot1 = "conGenericFlashGrenade";
                    break;
                case CharacterInfo.EnumeratedSpec.WeaponsSergeant:
                    data2.invSlot0 = "conGenericFlashGrenade";
                    data2.invSlot1 = "conGenericMedpack";
                    break;
            }

            data2.skillPoints = 0;
            data2.experience = 0;
            data2.gun = data.defaultGun;

            // The default gun is added to the gun database with the base stats from its list
            // entry, and the id that Add returns is stored on the soldier as its own gun record.
            MetroListDataWeapon gunData = (MetroListDataWeapon)MetroData.Instance.Get("Guns", data2.gun);
            MetroSaveDataGuns gDb = (MetroSaveDataGuns)MetroData.Instance.GetSave("GunDatabase");
            data2.gunId = gDb.Add(new MetroGunSaveInfo()
            {
                originalGunId = gunData.transform.gameObject.name,
                baseGunId = data2.gun,
                accuracy = gunData.accuracy,
                weight = gunData.weight,
                noise = gunData.noise,
                damage = gunData.damage,
                fireDelay = gunData.fireDelay
            }, string.Empty);
            data2.uniform = data.defaultUniform;
            data2.vest = data.defaultVest;
            data2.helmet = data.defaultHelmet;
            data2.RefreshLinks();//Refresh the links to the player prefs so they are saved.  :^)

            System.Collections.Generic.Dictionary<string, string> squaddieDict = new System.Collections.Generic.Dictionary<string, string>();

            squaddieDict.Add("Name", data2.name);
            squaddieDict.Add("First Name", data2.firstName);
            squaddieDict.Add("Last Name", data2.lastName);
            squaddieDict.Add("Specialization", CharacterInfo.SpecNameFromInt(data2.specID));
            squaddieDict.Add("Squad ID", squadIndex + string.Empty);

            squaddieSpecs.Add(CharacterInfo.SpecNameFromInt(data2.specID));
        }

        // Sorting makes the setup string independent of soldier order; for example, specs D, A, C,
        // A give "type,A,A,C,D".
        squaddieSpecs.Sort();

        string squadString = sTypeString;

        for (int i = 0; i < squaddieSpecs.Count; i++)
        {
            squadString = squadString + "," + squaddieSpecs[i];
        }

        // The count starts at 1 for the new squad, which is not yet marked as created here, and
        // adds every created squad among 1 to numTotalTeams.
        int numTeams = 1;
        for (int i = 1; i <= PlayerValues.numTotalTeams; i++)
        {
            MetroSaveDataSquad squadData = (MetroSaveDataSquad)MetroData.Instance.GetSave("Squad" + i);
            if (squadData.isCreated)
            {
                numTeams += 1;
            }
        }

        System.Collections.Generic.Dictionary<string, object> createdData = new System.Collections.Generic.Dictionary<string, object>();
        createdData.Add("type", sTypeString);
        createdData.Add("squad_setup", squadString);
        createdData.Add("num_squads", numTeams + string.Empty);
        Apsalar.SendEvent(createdData, "squad_created");

        MetroSaveDataSquad squad = (MetroSaveDataSquad)MetroData.Instance.GetSave("Squad" + squadIndex);
        MetroSaveDataSquad savedSelectedSquad = (MetroSaveDataSquad)MetroData.Instance.GetSave("SelectedSquad");
        // dataList is read for the previously selected squad before SquadIndex changes, so the
        // list entries of both the old squad and the new squad get their links refreshed below.
        MetroListDataItem dataList = MetroData.Instance.Get("Squads", "Squad" + savedSelectedSquad.SquadIndex);
        squad.teamName = squadName;
        savedSelectedSquad.SquadIndex = squadIndex;
        int si = squadIndex;
        // Clearing squadIndex ends creation, so SpawnSoldierModel goes back to the selected squad
        // and a repeated call to this method returns at once; si keeps the value for the steps
        // below.
        squadIndex = -1;
        PlayerValues.CurrentlySelectedSquadIndex = si;
        savedSelectedSquad.isCreated = true;
        squad.isCreated = true;
        savedSelectedSquad.RefreshLinks();
        if (dataList)
        {
            dataList.RefreshLinks();
        }
        MetroData.Instance.Get("Squads", "Squad" + si).RefreshLinks();

        // Squad 1 gets the debug values true and 50, and every other squad gets false and 100.
        if (savedSelectedSquad.SquadIndex == 1)
        {
            MainMenu_Controller.currDebugMans = true;
            MainMenu_Controller.currDebugStats = 50;
        }
        else
        {
            MainMenu_Controller.currDebugMans = false;
            MainMenu_Controller.currDebugStats = 100;
        }

        // Persists all the changes made above in one save.
        MetroData.Instance.SaveAll();

    }
}
