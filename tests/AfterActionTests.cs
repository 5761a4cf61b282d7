/*
 * Plays the after-action report through the game's own menu, mission and overlay code, then checks
 * its labels, its screens and what reaches the save. CreateSquad builds and saves a four-man squad
 * and returns the live squad from PlayerValues. Tests edit a soldier there and call
 * SaveGame.SaveToPlayerPrefs before EndMission, so the report starts from the edited soldier.
 * EndMission writes the mission save, loads the Kabul level, ends the game and opens the report.
 * Its buttons are then pressed by name through Tap, and Saved reads soldiers back from the save to
 * confirm what was kept.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The after-action report, reached as the game reaches it: a squad made as the menu makes it, a Kabul mission
// launched as the menu launches it, ended by GameManager.gameWon/gameLost, then the overlay's "PrePoport" button.
public class AfterActionTests : GameTest
{
	const CharacterInfo.EnumeratedSpec Leader = CharacterInfo.EnumeratedSpec.FireteamLeader;
	const CharacterInfo.EnumeratedSpec Sergeant = CharacterInfo.EnumeratedSpec.WeaponsSergeant;
	const CharacterInfo.EnumeratedSpec Breacher = CharacterInfo.EnumeratedSpec.Breacher;
	const CharacterInfo.EnumeratedSpec Medic = CharacterInfo.EnumeratedSpec.Medic;

	// a new player's Navy SEALs squad, made as the squad creation screens make it, with these specialisations
	static TeamInfo CreateSquad(params CharacterInfo.EnumeratedSpec[] specs)
	{
		// Each spec passed in is set on the current man and toNextMan moves on, so the order of
		// the arguments is the order of teamMembers and of the indices that Saved and the report's
		// arrays use.
		MetroSquadCreationData.startCreation(1);
		foreach (CharacterInfo.EnumeratedSpec spec in specs)
		{
			MetroSquadCreationData.setCurrentSpecialization((int)spec);
			MetroSquadCreationData.toNextMan();
		}
		MetroSquadCreationData.createSquad();
		// Reloading makes PlayerValues.currSquadInfo the object the tests change, so a change
		// reaches the report only after SaveGame.SaveToPlayerPrefs writes it back.
		SaveGame.ReloadFromPlayerPrefs();
		return PlayerValues.currSquadInfo;
	}

	// launches Kabul mission 1 or 2 on the easiest difficulty as the menu does, ends it, and opens the report
	static AfterActionReport EndMission(int mission, bool won)
	{
		MetroSaveDataMissions save = MetroData.Instance.CreateMissionObject();
		save.activeMissionCategory = "ZMissionsKabul";
		save.activeMissionName = "Mission" + mission;
		save.activeMissionDifficulty = 0;
		save.Save();
		// GameManager.difficulty is a separate static from the saved mission difficulty; 1 is also
		// the value CombatTests.Dispose leaves it at.
		GameManager.difficulty = 1;
		LoadScreen.levelToLoad = "Kabul" + mission;
		// The loading scene is started with levelToLoad already naming Kabul plus the mission
		// number; GameManager.m is used right after the three frames, so they must be enough for
		// the mission to come up.
		Play.Start("LoadingLand");
		Frames(3);
		if (won)
		{
			GameManager.m.gameWon();
		}
		else
		{
			GameManager.m.gameLost();
		}
		// The overlay button is pressed directly rather than tapped, and three more frames pass
		// before the report scene is expected to be loaded.
		NGUI_TacOverlay.tacOverlay.ButtonPressed("PrePoport");
		Frames(3);
		Assert.Equal("AfterActionReportUI", Application.loadedLevelName);
		// FindObjectOfType takes the report in the loaded scene; a null would pass the cast and
		// only fail at the first field read.
		return (AfterActionReport)Object.FindObjectOfType(typeof(AfterActionReport));
	}

	static void Tap(string button, int times = 1)
	{
		for (int i = 0; i < times; i++)
		{
			// Play.Run returns null when the tap worked and an error string otherwise, as the
			// message box test shows, so each tap asserts success; the button path is relative to
			// AfterActionReport.
			Assert.Null(Play.Run("tap AfterActionReport/" + button));
		}
	}

	// a soldier as the save holds him
	static CharacterInfo Saved(int soldier)
	{
		// The second argument counts soldiers from 1, so Saved(0) is the first squad member
		// CreateSquad made; each call builds a new CharacterInfo, so it shows the save as it is at
		// the time of the call.
		return new CharacterInfo(1, soldier + 1);
	}

	[Fact]
	public void ReportShowsTheMissionsXpAndLevelUpsAndTheSaveKeepsThem()
	{
		TeamInfo squad = CreateSquad(Leader, Sergeant, Breacher, Medic);
		// The level is raised without any experience; the report is expected to show him no level
		// up and LVL 4 as his next level.
		squad.teamMembers[1].level = 3;
		SaveGame.SaveToPlayerPrefs();
		// Reset right before the mission so the last assert counts only errors logged from the
		// mission, the report and the save.
		Debug.errorCount = 0;
		AfterActionReport aar = EndMission(2, true);

		Assert.Equal("SUCCESS", aar.tSuccessFail.text);
		// The gain label is the sum of every soldier's entry in the static eXpGained, with a plus
		// sign.
		Assert.Equal("+" + AfterActionReport.eXpGained.Sum(), aar.tXpGained.text);
		Assert.Equal("LEVEL UP!", aar.tLevelUps[0].text);
		Assert.EndsWith("LVL 2", aar.tClassAndLevels[0].text);
		Assert.Equal("", aar.tLevelUps[1].text);
		Assert.Equal("LVL 4", aar.tNextLevels[1].text);
		// Five Continue taps pass the report's screens and leave for the menu; two frames then let
		// MetroUI load.
		Tap("ContinueButton", 5);
		Frames(2);
		Assert.Equal("MetroUI", Application.loadedLevelName);
		// Soldier 0 is expected at level 2 with 5 skill points to spend, matching the LEVEL UP and
		// LVL 2 the report showed.
		Assert.Equal(2, Saved(0).level);
		Assert.Equal(5, Saved(0).skillPoints);
		// He had his level raised but no experience, so the saved experience equals his entry in
		// eXpGained.
		Assert.Equal(AfterActionReport.eXpGained[1], Saved(1).experience);
		Assert.Equal(0, Debug.errorCount);
	}

	[Fact]
	public void SilverShownIsTheSilverAddedToTheSave()
	{
		CreateSquad(Leader, Sergeant, Breacher, Medic);
		AfterActionReport aar = EndMission(2, true);

		// The earned label reads like +N, so the plus is trimmed before parsing.
		int shown = int.Parse(aar.tSilvEarned.text.TrimStart('+'));
		Assert.True(shown > 0);
		Tap("SaveQuitButton");
		// A new squad starts from DEFAULT_SILVER, so SilverAmount must grow by exactly the amount
		// shown.
		Assert.Equal(PlayerValues.DEFAULT_SILVER + shown, PlayerPrefs.GetInt("SilverAmount"));
	}

	[Fact]
	public void SoldierReachingLevelFiveIsShownHisSpecialisationsPerk()
	{
		TeamInfo squad = CreateSquad(Leader, Sergeant, Breacher, Medic);
		// 1300 experience plus mission 2's gain is expected to bring the fireteam leader to level
		// 5, the level whose perk is checked.
		squad.teamMembers[0].gainExperience(1300);
		SaveGame.SaveToPlayerPrefs();
		AfterActionReport aar = EndMission(2, true);

		// The first tap opens the stat upgrade screen, and the second replaces it with the perk
		// screen because he reached level 5.
		Tap("ContinueButton", 2);
		Assert.True(aar.perksViewScreen.activeSelf);
		Assert.False(aar.statUpgradeScreen.activeSelf);
		Assert.Equal("CLOSE KNIT", aar.perkName.text);
		Assert.Equal("BC_Icons_moralBoost", aar.perkIcon.spriteName);
		Assert.Equal("5", aar.perkLevel.text);
		Assert.True(aar.pSexyDots[0].gameObject.activeSelf);
		Assert.False(aar.pSexyDots[1].gameObject.activeSelf);
	}

	[Fact]
	public void SaveAndQuitKeepsTheSpentPointsAndReturnsToTheMenu()
	{
		CreateSquad(Leader, Sergeant, Breacher, Medic);
		EndMission(1, true);

		Tap("ContinueButton");
		// Stat1 is accuracy: two taps raise it from 50 to 52 and spend 2 of the 5 new points,
		// leaving the 3 checked below.
		Tap("StatUpgrades/Stat1/Plus,1", 2);
		Tap("SaveQuitButton");
		// Save and quit names the menu as the next level at once; the scene itself changes over
		// the following frames.
		Assert.Equal("MetroUI", LoadScreen.levelToLoad);
		Frames(2);
		Assert.Equal("MetroUI", Application.loadedLevelName);
		PlayerPrefs.Reload();
		Assert.Equal(52, Saved(0).accuracy.rating);
		Assert.Equal(3, Saved(0).skillPoints);
	}

	[Fact]
	public void SkillPointsGoNoFurtherThanThePointsLeftAndAStatsCapOf100()
	{
		TeamInfo squad = CreateSquad(Leader, Sergeant, Breacher, Medic);
		// Worked trace with 5 points: three health taps go 98, 99, 100, and the third is refused
		// at the cap, leaving 3. The first reaction minus has nothing to take back. Five reaction
		// plus taps stop at 53 when the points run out. One minus then gives 52 and 1 point back.
		squad.teamMembers[0].health.rating = 98;
		SaveGame.SaveToPlayerPrefs();
		AfterActionReport aar = EndMission(2, true);

		Tap("ContinueButton");
		Assert.Equal("+5", aar.sSkillPointsRemaining.text);
		Tap("StatUpgrades/Stat3/Plus,3", 3);
		Tap("StatUpgrades/Stat0/Minus,0");
		Tap("StatUpgrades/Stat0/Plus,0", 5);
		Assert.Equal("+0", aar.sSkillPointsRemaining.text);
		Tap("StatUpgrades/Stat0/Minus,0");
		Tap("ContinueButton");
		Assert.Equal(100, Saved(0).health.rating);
		Assert.Equal(52, Saved(0).reaction.rating);
		Assert.Equal(1, Saved(0).skillPoints);
	}

	[Fact]
	public void PerkScreenOnlyFollowsALevelUpToAPerkLevel()
	{
		TeamInfo squad = CreateSquad(Leader, Sergeant, Breacher, Medic);
		// Already level 5 with no experience, he gets no level up from this mission and so no perk
		// screen; soldier 1's level up is not to a perk level either.
		squad.teamMembers[0].level = 5;
		SaveGame.SaveToPlayerPrefs();
		AfterActionReport aar = EndMission(2, true);

		Assert.Equal("", aar.tLevelUps[0].text);
		// Summary, then stat screen; the second tap moves straight on to soldier 1 instead of a
		// perk screen.
		Tap("ContinueButton", 2);
		Assert.False(aar.perksViewScreen.activeSelf);
		Assert.Equal(1, aar.currentSoldierId);
		Assert.Equal("LEVEL UP!", aar.tLevelUps[1].text);
		Tap("ContinueButton");
		Assert.False(aar.perksViewScreen.activeSelf);
		Assert.Equal(2, aar.currentSoldierId);
	}

	[Fact]
	public void SavingFromThePerkScreenAddsTheSpentPointsOnce()
	{
		TeamInfo squad = CreateSquad(Leader, Sergeant, Breacher, Medic);
		squad.teamMembers[0].gainExperience(1300);
		SaveGame.SaveToPlayerPrefs();
		// Captured after the extra experience and the save, so the expected total is these points
		// plus the mission's 5, less the 2 spent on speed.
		int points = squad.teamMembers[0].skillPoints;
		EndMission(2, true);

		Tap("ContinueButton");
		Tap("StatUpgrades/Stat2/Plus,2", 2);
		// This Continue goes from the stat screen to the perk screen; saving there must write the
		// 2 spent points once, not a second time.
		Tap("ContinueButton");
		Tap("SaveQuitButton");
		Assert.Equal(52, Saved(0).speed.rating);
		Assert.Equal(points + 5 - 2, Saved(0).skillPoints);
	}

	[Fact]
	public void ReportLeadsToTheNextMissionWhenUnlockedElseToTheMenuOrBackToTheMission()
	{
		CreateSquad(Leader, Sergeant, Breacher, Medic);
		AfterActionReport aar = EndMission(1, true);
		// Four taps reach the last screen; winning mission 1 unlocks mission 2, so the button
		// offers the next mission and the fifth tap loads Kabul2.
		Tap("ContinueButton", 4);
		Assert.Equal("NEXT MISSION", aar.tContinueText.text);
		Tap("ContinueButton");
		Assert.Equal("Kabul2", LoadScreen.levelToLoad);
		// The Progression preference holds JSON; MiniJSON decodes it to a Hashtable whose
		// ActiveMissionName has moved on to Mission2.
		Assert.Equal("Mission2", ((System.Collections.Hashtable)MiniJSON.jsonDecode(PlayerPrefs.GetString("Progression")))["ActiveMissionName"]);

		// The same squad and save carry into the further missions; after a loss, five taps lead
		// back to the menu instead.
		aar = EndMission(1, false);
		Assert.Equal("FAILURE", aar.tSuccessFail.text);
		Tap("ContinueButton", 5);
		Assert.Equal("MetroUI", LoadScreen.levelToLoad);

		EndMission(1, false);
		// Replay reloads the mission just lost.
		Tap("ReplayButton");
		Assert.Equal("Kabul1", LoadScreen.levelToLoad);
	}

	[Fact]
	public void SharingAVictoryFailsSignedOutAndOkBringsBackTheButtons()
	{
		CreateSquad(Leader, Sergeant, Breacher, Medic);
		AfterActionReport aar = EndMission(2, true);

		Tap("FacebookButton");
		Assert.True(aar.messageBox.activeSelf);
		Assert.Equal(LocStrings.strings["facebookMessage"], aar.facebookMessage.text);
		// While the message box is up, the Continue button is refused, and Play.Run returns that
		// error as a string instead of null.
		Assert.Equal("error: AfterActionReport/ContinueButton cannot be pressed", Play.Run("tap AfterActionReport/ContinueButton"));
		Tap("MessageBox/FacebookCancelButton");
		Assert.False(aar.messageBox.activeSelf);

		// Silver is kept to show that the failed share gives no reward.
		int silver = PlayerValues.silver;
		Tap("FacebookButton");
		// Signed out, OK leads to facebookMessage3, posting is already over and silver is
		// unchanged.
		Tap("MessageBox/FacebookOKButton");
		Assert.Equal(LocStrings.strings["facebookMessage3"], aar.facebookMessage.text);
		Assert.False(aar.posting);
		Assert.Equal(silver, PlayerValues.silver);
		// The second OK closes the box; Continue works again and the report is still on soldier 0,
		// so the share did not advance it.
		Tap("MessageBox/FacebookOKButton");
		Assert.False(aar.messageBox.activeSelf);
		Tap("ContinueButton");
		Assert.Equal(0, aar.currentSoldierId);
	}
}
