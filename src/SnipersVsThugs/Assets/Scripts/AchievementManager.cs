/*
 * Game events call these static methods, which turn each event into one of three stored values: a
 * counter raised by one, a record kept only when it is beaten, or a flag set once. Records, flags
 * and the fastest mission time also add their name to curCheevos when they change. That list
 * therefore holds what changed since it was last cleared by resetCurCheevos or loadedNewLevel.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the achievement counters, records and flags in PlayerPrefs under "Achievement_" + name.
/// </summary>
public class AchievementManager
{
	// Achievements unlocked or records beaten since the last reset (each turn and each level)
	public static List<string> curCheevos = new List<string>();
	
	/// <summary>
	/// A missing key reads as 0, so the first call stores 1. Counters never add to curCheevos, so a
	/// counter alone is never reported as new.
	/// </summary>
	static void Increment(string aName)
	{
		PlayerPrefs.SetInt("Achievement_" + aName, PlayerPrefs.GetInt("Achievement_" + aName, 0) + 1);
	}
	
	/// <summary>
	/// Only a strictly greater value beats the record. With 5 stored, a value of 5 changes nothing,
	/// while 6 stores 6 and is reported. A missing key counts as 0, so any positive first value is
	/// a record.
	/// </summary>
	static void Record(string aName, int aValue)
	{
		if (aValue > PlayerPrefs.GetInt("Achievement_" + aName, 0))
		{
			PlayerPrefs.SetInt("Achievement_" + aName, aValue);
			curCheevos.Add(aName);
		}
	}
	
	static void Unlock(string aName)
	{
		// A flag goes from 0 to 1 once. Later calls find 1 and do nothing, so each flag is
		// reported only the first time.
		if (PlayerPrefs.GetInt("Achievement_" + aName, 0) == 0)
		{
			PlayerPrefs.SetInt("Achievement_" + aName, 1);
			curCheevos.Add(aName);
		}
	}
	
	public static void resetCurCheevos()
	{
		curCheevos.Clear();
	}
	
	public static void loadedNewLevel()
	{
		curCheevos.Clear();
	}
	
	public static void enemyKilled(Character.DeathAction deathAction)
	{
		Increment("EnemiesKilled");
	}
	
	public static void enemiesKilledInTurn(int aKills)
	{
		Record("MostKillsInTurn", aKills);
	}
	
	public static void breachCharge(int aKills)
	{
		Record("MostBreachChargeKills", aKills);
	}
	
	public static void assisted()
	{
		Increment("Assists");
	}
	
	public static void grenade()
	{
		Increment("GrenadesThrown");
	}
	
	public static void boss(float aMissionTime)
	{
		float best = PlayerPrefs.GetFloat("Achievement_FastestMission", 0);
		// 0 or below means no time is stored yet, so the first mission always sets it. After that,
		// only a strictly shorter time replaces it.
		if (best <= 0 || aMissionTime < best)
		{
			PlayerPrefs.SetFloat("Achievement_FastestMission", aMissionTime);
			curCheevos.Add("FastestMission");
		}
	}
	
	public static void perfectMission(int aKills)
	{
		// One call both counts the mission and tries the kill record, so it can report
		// MostKillsPerfectMission.
		Increment("PerfectMissions");
		Record("MostKillsPerfectMission", aKills);
	}
	
	public static void barelyMadeIt()
	{
		Increment("BarelyMadeIt");
	}
	
	public static void missionCompleted()
	{
		// stored as "Achievement_MissionsComplete"
		PlayerValues.totalCompletedMissions++;
	}
	
	public static void levelUp(CharacterInfo aCharacter)
	{
		Record("HighestLevel", aCharacter.level);
	}
	
	public static void madeSEALS()
	{
		Unlock("MadeSEALS");
	}
	
	public static void madeSF()
	{
		Unlock("MadeSF");
	}
	
	public static void madeRangers()
	{
		Unlock("MadeRangers");
	}
	
	public static void madeJTF2()
	{
		Unlock("MadeJTF2");
	}
}
