/*
 * Keeps the active mission choice and the best result for each category, mission and difficulty,
 * and stores them in PlayerPrefs as one JSON object. Ratings sit in a dictionary keyed by the
 * string RatingKey builds. Save flattens them into a single string and Load parses them back.
 * SetRating merges a new result into the stored one, and the getters return 0 for anything never
 * recorded.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MetroSaveDataMissions : MetroSaveDataItem
{
	public string activeMissionCategory = string.Empty;
	public string activeMissionName = string.Empty;
	public int activeMissionDifficulty;
	
	/// <summary>
	/// One stored result; a time of 0 or less counts as no time recorded.
	/// </summary>
	public class MissionRating
	{
		public int stars;
		public float time;
		public float damage;
	}
	
	// key is "category/mission/difficulty"
	[System.NonSerialized]
	Dictionary<string, MissionRating> ratings = new Dictionary<string, MissionRating>();
	
	const string saveKey = "Progression";
	
	/// <summary>
	/// For example, category "A", mission "B" and difficulty 1 give "A/B/1".
	/// </summary>
	static string RatingKey(string aCategory, string aMission, int aDifficulty)
	{
		return aCategory + "/" + aMission + "/" + aDifficulty;
	}
	
	// The format is : { "ActiveMissionCategory" : str, "ActiveMissionName" : str, "ActiveMissionDifficulty" : int,
	//                   "Ratings" : str of "category/mission/difficulty,stars,time,damage" joined by ';' }
	public override void Load()
	{
		ratings = new Dictionary<string, MissionRating>();
		
		if (PlayerPrefs.HasKey(saveKey))
		{
			Hashtable hash = MiniJSON.jsonDecode(PlayerPrefs.GetString(saveKey)) as Hashtable;
			
			if (hash != null)
			{
				// These three keys and Ratings must be present, since a missing key yields null
				// and ToString then throws.
				activeMissionCategory = hash["ActiveMissionCategory"].ToString();
				activeMissionName = hash["ActiveMissionName"].ToString();
				activeMissionDifficulty = int.Parse(hash["ActiveMissionDifficulty"].ToString());
				
				string[] rows = hash["Ratings"].ToString().Split(';');
				for (int i = 0; i < rows.Length; i++)
				{
					// Saving with no ratings writes an empty string, which Split turns into one
					// empty row; this skips it.
					if (rows[i].Length == 0)
					{
						continue;
					}
					string[] vals = rows[i].Split(',');
					MissionRating rating = new MissionRating();
					rating.stars = int.Parse(vals[1]);
					rating.time = float.Parse(vals[2], CultureInfo.InvariantCulture);
					rating.damage = float.Parse(vals[3], CultureInfo.InvariantCulture);
					// Indexer assignment means a repeated key keeps the later row.
					ratings[vals[0]] = rating;
				}
			}
		}
	}
	
	public override void Save()
	{
		string rows = string.Empty;
		foreach (KeyValuePair<string, MissionRating> kvp in ratings)
		{
			if (rows.Length > 0)
			{
				rows += ";";
			}
			rows += kvp.Key + "," + kvp.Value.stars + "," + kvp.Value.time.ToString(CultureInfo.InvariantCulture) + "," + kvp.Value.damage.ToString(CultureInfo.InvariantCulture);
		}
		
		Hashtable hash = new Hashtable();
		hash.Add("ActiveMissionCategory", activeMissionCategory);
		hash.Add("ActiveMissionName", activeMissionName);
		hash.Add("ActiveMissionDifficulty", activeMissionDifficulty);
		hash.Add("Ratings", rows);
		
		PlayerPrefs.SetString(saveKey, hash.toJson());
	}
	
	/// Keeps the best result of a won mission: most stars, fastest time, least damage taken
	public void SetRating(string aCategory, string aMission, int aDifficulty, int aStars, float aTime, float aDamage)
	{
		string key = RatingKey(aCategory, aMission, aDifficulty);
		MissionRating rating;
		// A first result is stored exactly as given, even with a time of 0.
		if (!ratings.TryGetValue(key, out rating))
		{
			rating = new MissionRating();
			rating.stars = aStars;
			rating.time = aTime;
			rating.damage = aDamage;
			ratings.Add(key, rating);
			return;
		}
		
		// Each part improves on its own: a stored 2 stars, 40 s and 30 damage merged with 3 stars,
		// 50 s and 10 damage gives 3 stars, 40 s and 10 damage.
		rating.stars = Mathf.Max(rating.stars, aStars);
		// Only a positive time can replace the stored one, and any positive time replaces a stored
		// time of 0 or less.
		if (aTime > 0 && (rating.time <= 0 || aTime < rating.time))
		{
			rating.time = aTime;
		}
		rating.damage = Mathf.Min(rating.damage, aDamage);
	}
	
	/// Stars earned on a mission at a difficulty (0-based), 0 if never won
	public int GetRating(string aCategory, string aMission, int aDifficulty)
	{
		MissionRating rating;
		if (ratings.TryGetValue(RatingKey(aCategory, aMission, aDifficulty), out rating))
		{
			return rating.stars;
		}
		return 0;
	}
	
	/// Best time on a mission at a difficulty (0-based), 0 if never won
	public float GetTime(string aCategory, string aMission, int aDifficulty)
	{
		MissionRating rating;
		if (ratings.TryGetValue(RatingKey(aCategory, aMission, aDifficulty), out rating))
		{
			return rating.time;
		}
		return 0;
	}
	
	public int GetTotalStars()
	{
		int total = 0;
		// Sums the best stars of every recorded category, mission and difficulty.
		foreach (KeyValuePair<string, MissionRating> kvp in ratings)
		{
			total += kvp.Value.stars;
		}
		return total;
	}
}
