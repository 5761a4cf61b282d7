using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class AfterActionReport : MonoBehaviour
{

    //AAR static results fed in from mission
	public static bool eMissionSuccess;
	public static int eStarsRecieved;
	public static int eGpGained;
	public static int eSilverGained;
	
	public static bool cameFromMission = true;
	public static int consecutiveWins = 0;
	
	public static float eTimeTaken;
	public static int eSoldiersWounded;
	public static int eSoldiersCritical;
    
    public static int eFactionType;
	
	public static int[] eXpGained = new int[4];
	public static bool[] eLeveledUp = new bool[4];
	public static int[] eEnemiesKilled = new int[4];
	public static int[] eEnemiesAssisted = new int[4];
	public static int[] eDamageTaken = new int[4];
	public static float eTotalDamageTaken = 0;
	public static int[] eSpecialActions = new int[4];
    public static string[] eConsumablesUsedSlot1 = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
    public static string[] eConsumablesUsedSlot2 = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
    public static int eConsumablesUsed;
	
	public static bool eUsedSilverDoubler = false;
	public static bool eUsedXPDoubler = false;
	
    public int perkLvl = 5;
	
	//Main
    public GameObject teamReportScreen;
    public GameObject statUpgradeScreen;
	public GameObject perksViewScreen;
	public TextMesh topLeftText;
	public TextMesh factionText;
	public UISprite usaFlag;
	public TextMesh gameModeText;
	
	//Team report
    public UITexture[] tMugFlats;
    public TextMesh[] tManNames;
    public TextMesh[] tClassAndLevels;
    public TextMesh[] tCurrLevels;
    public TextMesh[] tNextLevels;
    public TextMesh[] tLevelUps;
	public TextMesh[] tConsumableCost;
    public UISprite[] tXpBars;
    public UISprite[] tSexyLines;
    public UISprite[] tTickMarks;
    public UISprite[] tGreenBlocks;
	public UISprite[] tConsumableCostIcon;
	public UISprite[] tConsumableUsed1;
	public UISprite[] tConsumableUsed2;
	public TextMesh tSuccessFail;
	public UISprite[] tStars;
	public TextMesh tXpGained;
	public TextMesh tSilvEarned;
	public TextMesh tEnemiesKilled;
	public TextMesh tTimeTaken;
	public TextMesh tSoldiersWounded;
	public TextMesh tSoldiersCritical;
	public TextMesh tContinueText;
    
    //Skill Points
	public UITexture sMugFlat;
    public TextMesh sManName;
    public TextMesh sClassAndLevel;
    public TextMesh sCurrLevel;
    public TextMesh sNextLevel;
    public TextMesh sLevelUp;
    public UISprite sXpBar;
    public UISprite sManSexyLine;
    public UISprite sManTickMark;
    public UISprite sManGreenBlock;
	public UISprite sXPIcon;
	public UISprite sSilverIcon;
	public TextMesh sSkillPointsRemaining;
	public TextMesh roundLifetimeStats;
	public TextMesh sKills;
	public TextMesh sAssists;
	public TextMesh sDamageTaken;
	public TextMesh sSpecialActions;
    public TextMesh[] sSkillNames;
    public TextMesh[] sSkillAmounts;
    public UISprite[] sSkillBars;
    public UISprite[] sSexyLines;
    public UISprite[] sTickMarks;
    public UISprite[] sGreenBlocks;

	


    //Perks
    public UITexture pMugFlat;
    public TextMesh pManName;
    public TextMesh pClassAndLevel;
    public TextMesh pCurrLevel;
    public TextMesh pNextLevel;
    public TextMesh pLevelUp;
    public UISprite pXpBar;
    public UISprite pManSexyLine;
    public UISprite pManTickMark;
    public UISprite pManGreenBlock;
    public UISprite[] pSexyDots;
    public UISprite perkIcon;
    public TextMesh perkName;
    public TextMesh perkDesc;
    public TextMesh perkLevel;
    public UISprite pSexyLine;

    private List<CharacterInfo> mans;
    private int[] statsOnScreenLoad;
    private int[] statsAddition;
    private int skillPointsLocal;
	void failedEvent(string error) {
		eventFailed = true;
	}
    
    AarState state;
    public int currentSoldierId; //0 - 3 in player team | -1 for default state
	public CharacterInfo.EnumeratedSpec manSpec;
	public MetroListDataMission thisMission;
	public int currDifficulty;
	public int totalStars;
	
	bool launchedNagBox;
	
	public enum AarState
    {
        ViewingTeamReport,
        ViewingStatUpgrades,
        ViewingPerks
    }
	
	bool eventFailed = false;
	public Collider[] buttonColliders;
	public GameObject messageBox;
	public TextMesh facebookMessage;
	public GameObject[] fbButtons;
	public bool posted = false;
	public bool successfullyPosted = false;
	
	public bool posting = false;
    
	void Awake()
	{
		SaveGame.Init();
		
		Facebook.postFailedEvent += failedEvent;
		
		tContinueText.text = LocStrings.strings["continue"].ToUpper();
		
		if(GameManager.currGameMode == GameManager.GameMode.BombDefusal) {
			gameModeText.text = "BOMB DEFUSAL";
		} else {
			gameModeText.text = "TERRORIST HUNT";
		}
		
		//Set flag and fairction text
		usaFlag.enabled = true;

		if(PlayerValues.CurrentlySelectedSquadIndex == 1) {
			usaFlag.spriteName = "BC_Sprites_flag_usa";
			usaFlag.transform.localScale = new Vector3(63.205f, 42.219f, 1f);
            factionText.text = LocStrings.strings["factNavySeals"].ToUpper();
		} else if(PlayerValues.CurrentlySelectedSquadIndex == 2) {
			usaFlag.spriteName = "BC_Sprites_flag_usa";
			usaFlag.transform.localScale = new Vector3(63.205f, 42.219f, 1f);
            factionText.text = LocStrings.strings["factArmySf"].ToUpper();
		} else if(PlayerValues.CurrentlySelectedSquadIndex == 3) {
			factionText.text = LocStrings.strings["factArmyRangers"].ToUpper();
			usaFlag.spriteName = "BC_Sprites_flag_usa";
			usaFlag.transform.localScale = new Vector3(63.205f, 42.219f, 1f);
		} else if(PlayerValues.CurrentlySelectedSquadIndex == 4) {
			factionText.text = LocStrings.strings["factJtf2"].ToUpper();
			usaFlag.spriteName = "BC_Sprites_flag_canada";
			usaFlag.transform.localScale = new Vector3(63.205f, 42.219f, 1f);
		} else if(PlayerValues.CurrentlySelectedSquadIndex == 5) {
			factionText.text = LocStrings.strings["factSAS"].ToUpper();
			usaFlag.spriteName = "BC_Sprites_flag_uk";
			usaFlag.transform.localScale = new Vector3(63.205f, 31.600f, 1f);
		}
		
		var aar = MetroData.Instance.CreateMissionObject();
		totalStars = aar.GetTotalStars();
		PlayerValues.totalStars = totalStars;
		
		if(cameFromMission) {
			//Fetch Mission Info
			GameObject activeMissionCategoryPrefab = (GameObject)Instantiate(Resources.Load(aar.activeMissionCategory));
			var childMaybe = activeMissionCategoryPrefab.transform.FindChild(aar.activeMissionName);
			if(childMaybe != null) {
				thisMission = childMaybe.GetComponent<MetroListDataMission>();
			}
			currDifficulty = aar.activeMissionDifficulty;
			
            //Setting up initial view
			perksViewScreen.SetActive(false);
            statUpgradeScreen.SetActive(false);
            teamReportScreen.SetActive(true);
			
            state = AarState.ViewingTeamReport;
            InitializeTeamReport();
		} else {
			state = AarState.ViewingPerks;
			InitializePerkViewScreen();
		}
    }

	void OnDestroy()
	{
		Facebook.postFailedEvent -= failedEvent;
	}

	void Update()
	{
		if(posting && eventFailed) {
			messageDone("Failed Event", null);
            eventFailed = false;
            posting = false;
		}
		
		if(Time.timeSinceLevelLoad > 1f && !launchedNagBox) {
			if(PlayerPrefs.GetInt("RatedApp", 0) == 0 && PlayerPrefs.GetInt("TimesAppLaunched", 0) >= 3 && consecutiveWins >= 3) {
				#if UNITY_IPHONE && !UNITY_EDITOR
					EtceteraBinding.askForReview("Breach & Clear", "Fan of the game? Give us a good rating on the App Store!", "YOUR_APP_STORE_ID");
				#endif
				PlayerPrefs.SetInt("RatedApp", 1);
			}
			launchedNagBox = true;
		}
	}
	
    void InitializeTeamReport()
    {
	
		if(eUsedSilverDoubler) {
			sSilverIcon.spriteName = "BC_Icons_moenySilver_x2";
		}
		if(eUsedXPDoubler) {
			sXPIcon.spriteName = "BC_Icons_XP_orange_x2";
		}
	
        topLeftText.text = LocStrings.strings["teamReport"].ToUpper();
        tSuccessFail.text = eMissionSuccess ? LocStrings.strings["success"].ToUpper() : LocStrings.strings["failure"].ToUpper();

		
		for(int n = 0; n < 4; n++) {
            tStars[n].color = eStarsRecieved > n ? Color.white : Color.gray;
		}
		
		{
            int xp = 0;
            foreach(var i in eXpGained) {
                xp += i;
            }
		    tXpGained.text = "+" + xp;
        }
		
		tSilvEarned.text = "+" + eSilverGained;
		
		{
			int enemyKill = 0;
			foreach(var i in eEnemiesKilled) {
				enemyKill += i;
			}
			tEnemiesKilled.text = enemyKill.ToString();
		}
		
		tTimeTaken.text = eTimeTaken.ToString("00.0", CultureInfo.InvariantCulture) + " sec";
		                
        tSoldiersWounded.text = eSoldiersWounded.ToString();
        tSoldiersCritical.text = eSoldiersCritical.ToString();
        
        mans = PlayerValues.currSquadInfo.teamMembers;
        for (int i = 0; i < 4; i++)
        {
            tMugFlats[i].material = Resources.Load("Portraits/Mug" + mans[i].portrait.ToString(), typeof(Material)) as Material;
            tManNames[i].text = mans[i].FullName.ToUpper();
            tClassAndLevels[i].text = mans[i].specialization.ToUpper() + " " + GarnotixExtensions.colOrange + "/</color> LVL " + mans[i].level;
            tCurrLevels[i].text = "LVL " + mans[i].level.ToString();
            if(mans[i].level == 30)
                tNextLevels[i].text = string.Empty;
            else
                tNextLevels[i].text = "LVL " + (mans[i].level + 1).ToString();

            tLevelUps[i].text = eLeveledUp[i] ? LocStrings.strings["levelUp"].ToUpper() : string.Empty;

            float percentageTowardsNextLevel = mans[i].percentageTowardsNextLevel();
            float percentageGain = mans[i].percentageGainedFromExp(eXpGained[i]);
            percentageGain = Mathf.Clamp(percentageGain, 0, percentageTowardsNextLevel);

            tTickMarks[i].transform.localPosition = new Vector3(
                Mathf.Lerp(-284, -124, percentageTowardsNextLevel),
                132,
                -61);

            tSexyLines[i].transform.localScale = new Vector3(2, Mathf.Lerp(0.1f, 164f, percentageTowardsNextLevel), 1);
            tXpBars[i].transform.localScale = new Vector3(Mathf.Lerp(0.1f, 164f, percentageTowardsNextLevel), 16, 1);

            tGreenBlocks[i].transform.localPosition = new Vector3(tTickMarks[i].transform.localPosition.x - 1, tTickMarks[i].transform.localPosition.y, -58);
            tGreenBlocks[i].transform.localScale = new Vector3(Mathf.Lerp(0.1f, 164f, percentageGain), 16, 1);
            tGreenBlocks[i].GetComponent<UISprite>().enabled = percentageGain > 0.1f;
			
			//Consumables
			int cost = 0;
			if(eConsumablesUsedSlot1[i] != string.Empty) {
				MetroListDataItem c = MetroData.Instance.Get("Consumables", eConsumablesUsedSlot1[i]);
				cost += c.silverCost;
				
				tConsumableUsed1[i].spriteName = c.icon;
				tConsumableUsed1[i].gameObject.SetActive(true);
			}
			else {
				tConsumableUsed1[i].gameObject.SetActive(false);
			}
			
			if(eConsumablesUsedSlot2[i] != string.Empty) {
				MetroListDataItem c = MetroData.Instance.Get("Consumables", eConsumablesUsedSlot2[i]);
				cost += c.silverCost;
				
				tConsumableUsed2[i].spriteName = c.icon;
				tConsumableUsed2[i].gameObject.SetActive(true);
			}
			else {
				tConsumableUsed2[i].gameObject.SetActive(false);
			}
			
			if(cost > 0) {
				tConsumableCost[i].text = "-" + cost;
				tConsumableCost[i].gameObject.SetActive(true);
				tConsumableCostIcon[i].gameObject.SetActive(true);
				
				if(eSilverGained < 0) eSilverGained = 0;
				tSilvEarned.text = "+" + eSilverGained;
			}
			else {
				tConsumableCost[i].gameObject.SetActive(false);
				tConsumableCostIcon[i].gameObject.SetActive(false);
			}
        }
    }
	
	public static int silverExpenses() {
		int cost = 0;
        for(int i = 0; i < eConsumablesUsedSlot1.Length; i++) {
            if(eConsumablesUsedSlot1[i] != string.Empty) {
                MetroListDataItem c = MetroData.Instance.Get("Consumables", eConsumablesUsedSlot1[i]);
                cost += c.silverCost;
            }

            if(eConsumablesUsedSlot2[i] != string.Empty) {
                MetroListDataItem c = MetroData.Instance.Get("Consumables", eConsumablesUsedSlot2[i]);
                cost += c.silverCost;
            }
        }
		
		return cost;
	}
	
	void InitializeSkillPointScreen()
	{
        CharacterInfo ci = PlayerValues.currSquadInfo.teamMembers[currentSoldierId];
		
		statsOnScreenLoad = new int[6];
        statsOnScreenLoad[0] = ci.reaction.rating;
        statsOnScreenLoad[1] = ci.accuracy.rating;
        statsOnScreenLoad[2] = ci.speed.rating;
        statsOnScreenLoad[3] = ci.health.rating;
        statsOnScreenLoad[4] = ci.special.rating;
        statsOnScreenLoad[5] = ci.evasion.rating;
		
		//Adding here so the stat additions can be calculated for the team report screen
        statsAddition = new int[6];
		
        sMugFlat.material = Resources.Load("Portraits/Mug" + ci.portrait.ToString(), typeof(Material)) as Material;
        topLeftText.text = LocStrings.strings["upgradeSkillPoints"].ToUpper();
        sManName.text = ci.FullName.ToUpper();
        sLevelUp.text = string.Empty;
        sClassAndLevel.text = ci.specialization.ToUpper() + " " + GarnotixExtensions.colOrange + "/</color> LVL " + ci.level;
        sCurrLevel.text = "LVL " + ci.level.ToString();
        if (ci.level == 30)
            sNextLevel.text = string.Empty;
        else
            sNextLevel.text = "LVL " + (ci.level + 1).ToString();
		
        skillPointsLocal = ci.skillPoints;

        float percentageTowardsNextLevel = ci.percentageTowardsNextLevel();
        float percentageGain = ci.percentageGainedFromExp(eXpGained[currentSoldierId]);
        percentageGain = Mathf.Clamp(percentageGain, 0, percentageTowardsNextLevel);

        sManTickMark.transform.localPosition = new Vector3(
            Mathf.Lerp(-40, 120, percentageTowardsNextLevel),
            0.32f,
            -7.91f);

        sManSexyLine.transform.localScale = new Vector3(2, Mathf.Lerp(0.1f, 164f, percentageTowardsNextLevel), 1);
        sXpBar.transform.localScale = new Vector3(Mathf.Lerp(0.1f, 164f, percentageTowardsNextLevel), 16, 1);

        sManGreenBlock.transform.localPosition = new Vector3(sManTickMark.transform.localPosition.x - 1, sManTickMark.transform.localPosition.y, -4.4f);
        sManGreenBlock.transform.localScale = new Vector3(Mathf.Lerp(0.1f, 164f, percentageGain), 16, 1);
        sManGreenBlock.GetComponent<UISprite>().enabled = percentageGain > 0.1f;


        UpdateStatBars();

        sSkillNames[0].text = LocStrings.strings["reaction"].ToUpper();
        sSkillNames[1].text = LocStrings.strings["accuracy"].ToUpper();
        sSkillNames[2].text = LocStrings.strings["speed"].ToUpper();
        sSkillNames[3].text = LocStrings.strings["health"].ToUpper();
		
		#region Skill X, individual to character spec
		if(ci.enumeratedSpec == CharacterInfo.EnumeratedSpec.Breacher) {
            sSkillNames[4].text = LocStrings.strings["explosives"].ToUpper();
		}
		else if(ci.enumeratedSpec == CharacterInfo.EnumeratedSpec.DirectAction) {
            sSkillNames[4].text = LocStrings.strings["intimidation"].ToUpper();
		}
		else if(ci.enumeratedSpec == CharacterInfo.EnumeratedSpec.FireteamLeader) {
            sSkillNames[4].text = LocStrings.strings["leadership"].ToUpper();
		}
		else if(ci.enumeratedSpec == CharacterInfo.EnumeratedSpec.Intelligence) {
            sSkillNames[4].text = LocStrings.strings["intuition"].ToUpper();
		}
		else if(ci.enumeratedSpec == CharacterInfo.EnumeratedSpec.Medic) {
            sSkillNames[4].text = LocStrings.strings["firstAid"].ToUpper();
		} else {
			sSkillNames[4].text = LocStrings.strings["proficiencyShort"].ToUpper();
		}
		#endregion
		
        sSkillNames[5].text = LocStrings.strings["evasion"].ToUpper();
		
		if(cameFromMission) {
			sKills.text = eEnemiesKilled[currentSoldierId].ToString();
			sAssists.text = eEnemiesAssisted[currentSoldierId].ToString();
			sDamageTaken.text = eDamageTaken[currentSoldierId].ToString();
			sSpecialActions.text = eSpecialActions[currentSoldierId].ToString();
		}
		else {
		}
	}

    void UpdateStatBars()
    {
        CharacterInfo ci = PlayerValues.currSquadInfo.teamMembers[currentSoldierId];

        for (int statBar = 0; statBar < 6; statBar++)
        {
            int statValueTotal = GetRatingByStatIndex(statBar, currentSoldierId);

            sSkillAmounts[statBar].text =
                GarnotixExtensions.colLime + (statValueTotal + statsAddition[statBar]).ToString() +
                "/</color><color=gray>100</color>";

            float percentageTowardsNextLevel = (statValueTotal + statsAddition[statBar]) / 100.0f;
            float percentageGain = statsAddition[statBar] / 100.0f;

            sTickMarks[statBar].transform.localPosition = new Vector3(
                Mathf.Lerp(-40, 145, percentageTowardsNextLevel),
                0.32f,
                -7.91f);

            sSexyLines[statBar].transform.localScale = new Vector3(2, Mathf.Lerp(0.1f, 188, percentageTowardsNextLevel), 1);
            sSkillBars[statBar].transform.localScale = new Vector3(Mathf.Lerp(0.1f, 188, percentageTowardsNextLevel), 16, 1);

            sGreenBlocks[statBar].transform.localPosition = new Vector3(sTickMarks[statBar].transform.localPosition.x - 1, sTickMarks[statBar].transform.localPosition.y, -4.6f);
            sGreenBlocks[statBar].transform.localScale = new Vector3(Mathf.Lerp(0.1f, 188, percentageGain), 16, 1);
            sGreenBlocks[statBar].GetComponent<UISprite>().enabled = percentageGain > 0.1f || statsAddition[statBar] > 0;
        }

        sSkillPointsRemaining.text = "+" + skillPointsLocal.ToString();
    }

    int GetRatingByStatIndex(int statIndex, int soldierId)
    {
        CharacterInfo ci = PlayerValues.currSquadInfo.teamMembers[soldierId];
        if (statIndex == 0)
            return ci.reaction.rating;
        else if (statIndex == 1)
            return ci.accuracy.rating;
        else if (statIndex == 2)
            return ci.speed.rating;
        else if (statIndex == 3)
            return ci.health.rating;
        else if (statIndex == 4)
            return ci.special.rating;
        else
            return ci.evasion.rating;
    }

    void SaveUpgradedStats()
    {
        CharacterInfo ci = PlayerValues.currSquadInfo.teamMembers[currentSoldierId];
		
		if(statsAddition != null)
		{
			ci.reaction.rating += statsAddition[0];
			ci.accuracy.rating += statsAddition[1];
			ci.speed.rating += statsAddition[2];
			ci.health.rating += statsAddition[3];
			ci.special.rating += statsAddition[4];
			ci.evasion.rating += statsAddition[5];
			
			ci.skillPoints -= (ci.skillPoints-skillPointsLocal);
			statsAddition = null;
		}
    }

    void InitializePerkViewScreen()
    {
        CharacterInfo ci = PlayerValues.currSquadInfo.teamMembers[currentSoldierId];
        state = AarState.ViewingPerks;
        pMugFlat.material = Resources.Load("Portraits/Mug" + ci.portrait.ToString(), typeof(Material)) as Material;
        topLeftText.text = LocStrings.strings["perks"].ToUpper();
        pManName.text = ci.FullName.ToUpper();
        pLevelUp.text = string.Empty;
        pClassAndLevel.text = ci.specialization.ToUpper() + " " + GarnotixExtensions.colOrange + "/</color> LVL " + ci.level;
        pCurrLevel.text = "LVL " + ci.level.ToString();
        if (ci.level == 30)
            pNextLevel.text = string.Empty;
        else
            pNextLevel.text = "LVL " + (ci.level + 1).ToString();

        float percentageTowardsNextLevel = ci.percentageTowardsNextLevel();
        float percentageGain = ci.percentageGainedFromExp(eXpGained[currentSoldierId]);
        percentageGain = Mathf.Clamp(percentageGain, 0, percentageTowardsNextLevel);

        pManTickMark.transform.localPosition = new Vector3(
            Mathf.Lerp(-40, 122, percentageTowardsNextLevel),
            0.32f,
            -7.91f);

        pManSexyLine.transform.localScale = new Vector3(2, Mathf.Lerp(0.1f, 164f, percentageTowardsNextLevel), 1);
        pXpBar.transform.localScale = new Vector3(Mathf.Lerp(0.1f, 164f, percentageTowardsNextLevel), 16, 1);

        pManGreenBlock.transform.localPosition = new Vector3(pManTickMark.transform.localPosition.x - 1, pManTickMark.transform.localPosition.y, -4.4f);
        pManGreenBlock.transform.localScale = new Vector3(Mathf.Lerp(0.1f, 164f, percentageGain), 16, 1);
        pManGreenBlock.GetComponent<UISprite>().enabled = percentageGain > 0.1f;


        SetPerkIcon(ci.level, ci);

        foreach (var s in pSexyDots)
            s.gameObject.SetActive(false);

        if (ci.level >= 5)
            pSexyDots[0].gameObject.SetActive(true);
        if (ci.level >= 10)
            pSexyDots[1].gameObject.SetActive(true);
        if (ci.level >= 15)
            pSexyDots[2].gameObject.SetActive(true);
        if (ci.level >= 25)
            pSexyDots[3].gameObject.SetActive(true);
        if (ci.level == 30)
            pSexyDots[4].gameObject.SetActive(true);
    }

    void SetPerkIcon(int level, CharacterInfo manInfo)
    {
        perkLevel.text = level.ToString();

        pSexyLine.transform.localScale = new Vector3(4, Mathf.Lerp(0.1f, 911, ((float)level) / 30.0f), 1);

        if (manInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.Breacher)
        {
            if (level == 5)
            {
                perkIcon.spriteName = "BC_Icons_grenade";
                perkName.text = LocStrings.strings["fragPro"].ToUpper();
                perkDesc.text = LocStrings.strings["fragProDesc"];
            }
            else if (level == 10)
            {
                perkIcon.spriteName = "BC_Icons_flashbang";
                perkName.text = LocStrings.strings["flasher"].ToUpper();
                perkDesc.text = LocStrings.strings["flasherDesc"];
            }
            else if (level == 15)
            {
                perkIcon.spriteName = "BC_Icons_hold";
                perkName.text = LocStrings.strings["hardShelled"].ToUpper();
                perkDesc.text = LocStrings.strings["hardShelledDesc"];
            }
            else if (level == 25)
            {
                perkIcon.spriteName = "UI_ICON_cover_full";
                perkName.text = LocStrings.strings["coverPro"].ToUpper();
                perkDesc.text = LocStrings.strings["coverProDesc"];
            }
            else if (level == 30)
            {
                perkIcon.spriteName = "BC_Icons_catch";
                perkName.text = LocStrings.strings["catch"].ToUpper();
                perkDesc.text = LocStrings.strings["catchDesc"];
            }
        }
        else if (manInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.DirectAction)
        {
            if (level == 5)
            {
                perkIcon.spriteName = "UI_Icon_suppressingFire";
                perkName.text = LocStrings.strings["underPressure"].ToUpper();
                perkDesc.text = LocStrings.strings["underPressureDesc"];
            }
            else if (level == 10)
            {
                perkIcon.spriteName = "BC_Icons_arrowNext";
                perkName.text = LocStrings.strings["killstreak"].ToUpper();
                perkDesc.text = LocStrings.strings["killstreakDesc"];
            }
            else if (level == 15)
            {
                perkIcon.spriteName = "UI_ICON_marksman";
                perkName.text = LocStrings.strings["dodgeThis"].ToUpper();
                perkDesc.text = LocStrings.strings["dodgeThisDesc"];
            }
            else if (level == 25)
            {
                perkIcon.spriteName = "BC_Icon_firstShot";
                perkName.text = LocStrings.strings["loneGunman"].ToUpper();
                perkDesc.text = LocStrings.strings["loneGunmanDesc"];
            }
            else if (level == 30)
            {
                perkIcon.spriteName = "BC_Icon_firstShot";
                perkName.text = LocStrings.strings["firstShot"].ToUpper();
                perkDesc.text = LocStrings.strings["firstShotDesc"];
            }
        }
        else if (manInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.FireteamLeader)
        {
            if (level == 5)
            {
                perkIcon.spriteName = "BC_Icons_moralBoost";
                perkName.text = LocStrings.strings["closeKnit"].ToUpper();
                perkDesc.text = LocStrings.strings["closeKnitDesc"];
            }
            else if (level == 10)
            {
                perkIcon.spriteName = "UI_Icon_suppressingFire";
                perkName.text = LocStrings.strings["assistingFire"].ToUpper();
                perkDesc.text = LocStrings.strings["assistingFireDesc"];
            }
            else if (level == 15)
            {
                perkIcon.spriteName = "BC_Icons_hold";
                perkName.text = LocStrings.strings["intimidation"].ToUpper();
                perkDesc.text = LocStrings.strings["intimidationDesc"];
            }
            else if (level == 25)
            {
                perkIcon.spriteName = "BC_Icons_drawFire";
                perkName.text = LocStrings.strings["drawFirePro"].ToUpper();
                perkDesc.text = LocStrings.strings["drawFireProDesc"];
            }
            else if (level == 30)
            {
                perkIcon.spriteName = "BC_Icons_moralBoost";
                perkName.text = LocStrings.strings["moraleBoost"].ToUpper();
                perkDesc.text = LocStrings.strings["moraleBoostDesc"];
            }
        }
        else if (manInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.Intelligence)
        {
            if (level == 5)
            {
                perkIcon.spriteName = "UI_ICON_marksman";
                perkName.text = LocStrings.strings["lookout"].ToUpper();
                perkDesc.text = LocStrings.strings["lookoutDesc"];
            }
            else if (level == 10)
            {
                perkIcon.spriteName = "BC_Icons_moralBoost";
                perkName.text = LocStrings.strings["xpBoost"].ToUpper();
                perkDesc.text = LocStrings.strings["xpBoostDesc"];
            }
            else if (level == 15)
            {
                perkIcon.spriteName = "UI_ICON_marksman";
                perkName.text = LocStrings.strings["peripheralVision"].ToUpper();
                perkDesc.text = LocStrings.strings["peripheralVisionDesc"];
            }
            else if (level == 25)
            {
                perkIcon.spriteName = "BC_Icons_sniper";
                perkName.text = LocStrings.strings["sneaky"].ToUpper();
                perkDesc.text = LocStrings.strings["sneakyDesc"];
            }
            else if (level == 30)
            {
                perkIcon.spriteName = "BC_Icons_ghost";
                perkName.text = LocStrings.strings["ghost"].ToUpper();
                perkDesc.text = LocStrings.strings["ghostDesc"];
            }
        }
        else if (manInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.Medic)
        {
            if (level == 5)
            {
                perkIcon.spriteName = "BC_Icons_large_med";
                perkName.text = LocStrings.strings["medpackPlus"].ToUpper();
                perkDesc.text = LocStrings.strings["medpackPlusDesc"];
            }
            else if (level == 10)
            {
                perkIcon.spriteName = "BC_Icons_sniper";
                perkName.text = LocStrings.strings["innocuous"].ToUpper();
                perkDesc.text = LocStrings.strings["innocuousDesc"];
            }
            else if (level == 15)
            {
                perkIcon.spriteName = "BC_Icons_moralBoost";
                perkName.text = LocStrings.strings["survivor"].ToUpper();
                perkDesc.text = LocStrings.strings["survivorDesc"];
            }
            else if (level == 25)
            {
                perkIcon.spriteName = "BC_Icons_stabilize";
                perkName.text = LocStrings.strings["stabilizePro"].ToUpper();
                perkDesc.text = LocStrings.strings["stabilizeProDesc"];
            }
            else if (level == 30)
            {
                perkIcon.spriteName = "BC_Icons_regeneration";
                perkName.text = LocStrings.strings["regeneration"].ToUpper();
                perkDesc.text = LocStrings.strings["regenerationDesc"];
            }
        }
        else if (manInfo.enumeratedSpec == CharacterInfo.EnumeratedSpec.WeaponsSergeant)
        {
            if (level == 5)
            {
                perkIcon.spriteName = "UI_ICON_suppressingFire";
                perkName.text = LocStrings.strings["suppressingDamage"].ToUpper();
                perkDesc.text = LocStrings.strings["suppressingDamageDesc"];
            }
            else if (level == 10)
            {
                perkIcon.spriteName = "UI_ICON_cover_full";
                perkName.text = LocStrings.strings["stronghold"].ToUpper();
                perkDesc.text = LocStrings.strings["strongholdDesc"];
            }
            else if (level == 15)
            {
                perkIcon.spriteName = "UI_ICON_suppressingFire";
                perkName.text = LocStrings.strings["suppressionExpert"].ToUpper();
                perkDesc.text = LocStrings.strings["suppressionExpertDesc"];
            }
            else if (level == 25)
            {
                perkIcon.spriteName = "UI_ICON_cover_half";
                perkName.text = LocStrings.strings["coverBuster"].ToUpper();
                perkDesc.text = LocStrings.strings["coverBusterDesc"];
            }
            else if (level == 30)
            {
                perkIcon.spriteName = "BC_Icons_surprise";
                perkName.text = LocStrings.strings["surprise"].ToUpper();
                perkDesc.text = LocStrings.strings["surpriseDesc"];
            }
        }
		
		ResizePerkIcon(perkIcon);
    }
	
	void ResizePerkIcon(UISprite icon) {
		if(perkIcon.sprite.inner.width <= 90f && perkIcon.sprite.inner.height <= 90f) {
			perkIcon.transform.localScale = new Vector3(
				perkIcon.sprite.inner.width,
				perkIcon.sprite.inner.height,
				1f);
		}
		else {
			if(perkIcon.sprite.inner.width > perkIcon.sprite.inner.height) {
				float ratio = perkIcon.sprite.inner.width / perkIcon.sprite.inner.height;
				perkIcon.transform.localScale = new Vector3(
					90f,
					90f/ratio,
					1f);
			} else {
				float ratio = perkIcon.sprite.inner.height / perkIcon.sprite.inner.width;
				perkIcon.transform.localScale = new Vector3(
					90f/ratio,
					90f,
					1f);
			}
		}
	}

    void ButtonPressed(string buttonId)
    {
        if (buttonId == "SaveQuitButton") {
            SaveUpgradedStats();
            SaveGame.SaveToPlayerPrefs();
            LoadScreen.levelToLoad = "MetroUI";
            Application.LoadLevel("LoadingLand");
        }
		else if(buttonId == "FacebookButton") {
			posted = false;
			
			for(int i = 0; i < buttonColliders.Length; i ++) {
				buttonColliders[i].enabled = false;
			}
			
			messageBox.SetActive(true);
			for(int i = 0; i < fbButtons.Length; i++) {
				fbButtons[i].SetActive(true);
			}
			
			if(successfullyPosted) {
				string facebookMsg5 = LocStrings.strings["facebookMessage5"];
				if(facebookMsg5 != null) {
					facebookMessage.text = facebookMsg5;
				}
				fbButtons[0].SetActive(false);
			}
			else {
				string facebookMsg = LocStrings.strings["facebookMessage"];
				if(facebookMsg != null) {
					facebookMessage.text = facebookMsg;
				}
			}
		}
		
		else if(buttonId == "FacebookCancelButton") {
			for(int i = 0; i < buttonColliders.Length; i ++) {
				buttonColliders[i].enabled = true;
			}
			
			messageBox.SetActive(false);
		}
		
		else if(buttonId == "FacebookOKButton") {
			if(posted) {
				for(int i = 0; i < buttonColliders.Length; i ++) {
					buttonColliders[i].enabled = true;
				}
				
				messageBox.SetActive(false);
			}
			else {
				for(int i = 0; i < fbButtons.Length; i++) {
					fbButtons[i].SetActive(false);
				}
				
				string facebookMsg2 = LocStrings.strings["facebookMessage2"];
				if(facebookMsg2 != null) {
					facebookMessage.text = facebookMsg2;
				}
				
				posted = true;
				posting = true;
				Facebook.postMessage(PlayerValues.currMissionLocationFacebook());
			}
		}
        else if (buttonId == "ReplayButton") {
            SaveUpgradedStats();
            SaveGame.SaveToPlayerPrefs();
            LoadScreen.levelToLoad = LoadScreen.levelComingFrom;
            Application.LoadLevel("LoadingLand");

        }
        else if (buttonId == "ContinueButton") {
            if (state == AarState.ViewingTeamReport) {
                {
                    currentSoldierId = -1;
                    bool anotherSoldTolevelUp = NextSoldierUpgrade();
                    if (anotherSoldTolevelUp) { 
						teamReportScreen.SetActive(false);
                        statUpgradeScreen.SetActive(true);
						state = AarState.ViewingStatUpgrades;
                        InitializeSkillPointScreen();
                    } else {
                        SaveUpgradedStats();
                        SaveGame.SaveToPlayerPrefs();

						if(eMissionSuccess && thisMission != null && 
						   thisMission.nextMission != null && 
						   thisMission.nextMission.difficultyUnlocks[currDifficulty] <= totalStars) {
							var aar = MetroData.Instance.CreateMissionObject();

							aar.activeMissionName = thisMission.nextMission.gameObject.name;
							PlayerValues.currentMissionName = aar.activeMissionName;
							aar.Save();

							LoadScreen.levelToLoad = thisMission.nextMission.levelID;
							Application.LoadLevel("LoadingLand");
							return;
						}
						else {

							LoadScreen.levelToLoad = "MetroUI";
							Application.LoadLevel("LoadingLand");
						}
                    }
                }
            } else if (state == AarState.ViewingStatUpgrades) { 
                {
                    SaveUpgradedStats();
                    SaveGame.SaveToPlayerPrefs();

                    if (CurrentSoldierNewPerk()) {
                        statUpgradeScreen.SetActive(false);
                        perksViewScreen.SetActive(true);
						InitializePerkViewScreen();
                    } else if (NextSoldierUpgrade()) { 
						teamReportScreen.SetActive(false);
                        statUpgradeScreen.SetActive(true);
						InitializeSkillPointScreen();
                        state = AarState.ViewingStatUpgrades;
                    } else {
						if(eMissionSuccess && thisMission != null && 
						   thisMission.nextMission != null && 
						   thisMission.nextMission.difficultyUnlocks[currDifficulty] <= totalStars) {
							var aar = MetroData.Instance.CreateMissionObject();

							aar.activeMissionName = thisMission.nextMission.gameObject.name;
							aar.Save();
							PlayerValues.currentMissionName = aar.activeMissionName;

							LoadScreen.levelToLoad = thisMission.nextMission.levelID;
							Application.LoadLevel("LoadingLand");
							return;
						}
						else {

							LoadScreen.levelToLoad = "MetroUI";
							Application.LoadLevel("LoadingLand");
						}
					}
                }
            } else if (state == AarState.ViewingPerks) {
                {
                    if (NextSoldierUpgrade()) { 
						perksViewScreen.SetActive(false);
                        statUpgradeScreen.SetActive(true);
						InitializeSkillPointScreen();
                        state = AarState.ViewingStatUpgrades;
                    } else {
						if(eMissionSuccess && thisMission != null && 
						   thisMission.nextMission != null && 
						   thisMission.nextMission.difficultyUnlocks[currDifficulty] <= totalStars) {
							var aar = MetroData.Instance.CreateMissionObject();

							aar.activeMissionName = thisMission.nextMission.gameObject.name;
							PlayerValues.currentMissionName = aar.activeMissionName;
							aar.Save();

							LoadScreen.levelToLoad = thisMission.nextMission.levelID;
							Application.LoadLevel("LoadingLand");
							return;
						}
						else {

							LoadScreen.levelToLoad = "MetroUI";
							Application.LoadLevel("LoadingLand");
						}
					}
                }
            }
			
            if (ableToStartNextMission())
            {
                tContinueText.text = LocStrings.strings["nextMission"].ToUpper();
            }

        }
        else if (buttonId.StartsWith("Plus,"))
        {
            int ind = int.Parse(buttonId.Split(',')[1]);
            if (skillPointsLocal > 0 && statsAddition[ind] < 100)
            {
                int statValueTotal = GetRatingByStatIndex(ind, currentSoldierId);

                if (statValueTotal + statsAddition[ind] < 100)
                {
                    skillPointsLocal -= 1;
                    statsAddition[ind] += 1;
                    UpdateStatBars();
                }
            }
        }
        else if (buttonId.StartsWith("Minus,"))
        {
            int ind = int.Parse(buttonId.Split(',')[1]);
            
            if (statsAddition[ind] != 0)
            {
                skillPointsLocal += 1;
                statsAddition[ind] -= 1;
                UpdateStatBars();
            }
        }
    }

    bool CurrentSoldierNewPerk()
    {
        CharacterInfo ci = PlayerValues.currSquadInfo.teamMembers[currentSoldierId];
        if (!eLeveledUp[currentSoldierId])
            return false;
        if (ci.level == 5 || ci.level == 10 || ci.level == 15 || ci.level == 25 || ci.level == 30)
            return true;

        return false;
    }

    bool NextSoldierUpgrade()
    {
        currentSoldierId++;
        while (currentSoldierId < 4)
        {
            return true;
        }

        return false;
    }
	public void messageDone(string error, object result) {
		Debug.Log(error);
		fbButtons[0].SetActive(true);

		if(error == null) {

			int timesShared = PlayerPrefs.GetInt("TimesShared", 0);
			successfullyPosted = true;
			
			string facebookMsg4 = LocStrings.strings["facebookMessage4"];
			if(facebookMsg4 != null) {
				facebookMessage.text = facebookMsg4;
			}
			
			int silvGained = 100;
			int socialgunval = UnityEngine.Random.Range(0, 10);
			
			bool silverGun1 = false;
			bool silverGun2 = false;
			
			if(timesShared == 4) {
				socialgunval = 9;
			}
			
			switch(socialgunval) {
            case 6:
                silvGained = 175;
                break;
            case 7:
                silvGained = 175;
                break;
            case 8:
                silvGained = 175;
                break;
            case 9:
                timesShared = 5;
                if (PlayerPrefs.GetInt("socialgun1", 0) != 1) {
                    silverGun1 = true;
                    PlayerPrefs.SetInt("socialgun1", 1);
                    var g = MetroData.Instance.Get("Guns", "Prefab_Mk16_Desert_Raider");
                    g.addGun();
                    MetroData.Instance.SaveAll();
                } else if (PlayerPrefs.GetInt("socialgun2", 0) != 1) {
                    silverGun2 = true;
                    PlayerPrefs.SetInt("socialgun2", 1);
                    var g = MetroData.Instance.Get("Guns", "Prefab_Mk18_Jungle_Warfare");
                    g.addGun();
                    MetroData.Instance.SaveAll();
                }
                silvGained = 250;
                break;
            case 10:
                silvGained = 250;
                break;
            default:
                silvGained = 100;
                break;
			}
			
			if(!silverGun1 && !silverGun2) {
				string add = silvGained + " Silver";
				facebookMessage.text = facebookMessage.text + "\n\n" + add;
				
                PlayerValues.addSilver(silvGained);
			}
			else {
				string add = string.Empty;
				if(silverGun1) {
					var text = LocStrings.strings["Prefab_Mk16_Desert_Raider"];
					if(text == null) text = "Mk16 Desert Raider Rifle";
					add = text;
				}
				else if(silverGun2) {
					var text = LocStrings.strings["Prefab_Mk18_Jungle_Warfare"];
					if(text == null) text = "Mk18 Jungle Warfare Rifle";
					add = text;
				}
				facebookMessage.text = facebookMessage.text + "\n\n" + add;
			}

			Apsalar.SendEvent("facebook_share_success");
			timesShared++;
			PlayerPrefs.SetInt("TimesShared", timesShared);

		}
		else {
			Apsalar.SendEvent("facebook_share_failed");
			string facebookMsg3 = LocStrings.strings["facebookMessage3"];
			if(facebookMsg3 != null) {
				facebookMessage.text = facebookMsg3;
			}
			
		}
	}
	
	bool ableToStartNextMission() {
		if(eMissionSuccess && thisMission != null &&
		   thisMission.nextMission != null &&
		   thisMission.nextMission.difficultyUnlocks[currDifficulty] <= totalStars &&
		   currentSoldierId >= 3) {
			
			return true;
		}
		return false;
	}
}
