/*
 * Keeps a squad's saved record and its members, builds new squads, and reorders members between an
 * active group and reserves. The index constructor reads a JSON record from PlayerPrefs under
 * "Squad" plus the index, and saveTeam writes the same fields back; members are not part of that
 * record. generateNewTeam registers the new team and four random members in the global
 * PlayerValues lists. The swap helpers treat slots 0 to 3 as the active group and slots from 4 up
 * as reserves. TeamManager's Start and Update are empty.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TeamInfo
{
	public string teamName;
	public bool isCreated = false;
	public int owned;
	public int squadIndex;
	public List<CharacterInfo> teamMembers = new List<CharacterInfo>();
	
	public TeamInfo (int squadID)
	{
		squadIndex = squadID;
		if (PlayerPrefs.HasKey ("Squad" + squadID)) {
			string rawString = PlayerPrefs.GetString ("Squad" + squadID);
			
			Hashtable deserial = MiniJSON.jsonDecode(rawString) as Hashtable;
			
			// A record that decodes to null leaves the name null and the flags at their defaults.
			// A decoded record missing SquadName, Owned or Created throws, because the indexer
			// returns null. A non-integer Owned or Created makes int.Parse throw.
			if (deserial != null) {
				teamName = deserial["SquadName"].ToString();
				owned = int.Parse(deserial["Owned"].ToString());
				int created = int.Parse(deserial["Created"].ToString());
				
				if (created == 1) {
					isCreated = true;
				} else {
					isCreated = false;
				}
			}
			
		} else {
			teamName = "nonexistent";
			isCreated = false;
		}
		
	}
	public static string[] phoneticAlphabet = new string[] { "Alpha", "Bravo", "Charlie", "Delta", "Echo", "Foxtrot" };
	public TeamInfo (string tName)
	{
		teamName = tName;
	}
	
	public void addTeamMember (CharacterInfo person)
	{
		teamMembers.Add (person);
	}
	
	public static TeamInfo generateNewTeam ()
	{
		string teamName = "Team";
		// Falls back to the name "Team" when none of the six phonetic names is available.
		if(!NameGenerator.namesLoaded)
		{
			NameGenerator.LoadNames();
		}
		
		
		foreach(string team in phoneticAlphabet)
		{
			string t = team +" Team";
			if(PlayerValues.isTeamNameAvailable(t))
			{
				teamName = t;
				break;
			}
		}
		
		PlayerValues.teams.Add (new TeamInfo (teamName));
		List<string>names = new List<string>();

		// Random.Range with int bounds excludes the upper bound, so specializations come from enum
		// values 0 to 5.
		for (int i = 0; i < 4; i++) {
			CharacterInfo info = new CharacterInfo (NameGenerator.GetFirstName (), nonRandomLastName(names));
			names.Add(info.lastName);
			
			info.enumeratedSpec =  (CharacterInfo.EnumeratedSpec)UnityEngine.Random.Range(0,6);
			info.specialization = LocStrings.strings[info.enumeratedSpec.ToString()];
			info.setSpecialization(info.enumeratedSpec);
			PlayerValues.characters.Add (info);
			PlayerValues.teams [PlayerValues.teams.Count - 1].addTeamMember (info);
		}
		return PlayerValues.teams [PlayerValues.teams.Count - 1];
	}
    
    public static TeamInfo generateTutorialTeam()
    {
        TeamInfo team = generateNewTeam();
        // Overwrites the random specializations from generateNewTeam with a fixed set and
        // reapplies them. Portraits are 0 to 3 when currDebugMans is set, otherwise 4 to 7.
        team.teamMembers[0].enumeratedSpec = CharacterInfo.EnumeratedSpec.Breacher;
        team.teamMembers[1].enumeratedSpec = CharacterInfo.EnumeratedSpec.WeaponsSergeant;
        team.teamMembers[2].enumeratedSpec = CharacterInfo.EnumeratedSpec.FireteamLeader;
        team.teamMembers[3].enumeratedSpec = CharacterInfo.EnumeratedSpec.DirectAction;
        for(int i = 0; i < 4; ++i)
        {
            team.teamMembers[i].specialization = LocStrings.strings[team.teamMembers[i].enumeratedSpec.ToString()];
            team.teamMembers[i].setSpecialization(team.teamMembers[i].enumeratedSpec);
            team.teamMembers[i].level = 1;
            team.teamMembers[i].portrait = i + ((MainMenu_Controller.currDebugMans) ? 0 : 4);
        }
        return team;
    }
	
	/// <summary>
	/// Draws last names until one has at most 10 characters and starts with a letter that no name
	/// already in the list starts with. This gives the four generated members four different
	/// initials.
	/// </summary>
	private static string nonRandomLastName(List<string> names)
    {
        string name = string.Empty;
        while(true)
        {
            name = NameGenerator.GetLastName();
            if(name.Length > 10)
                continue;

            bool isDupe = false;
            foreach(string s in names)
            {
                if(s[0] == name[0])
                {
                    isDupe = true;
                    break;
                }
            }
            if(!isDupe)
                break;
        }
        return name;
    }
	
	public void saveTeam ()
	{
		Hashtable hash = new Hashtable ();
		
		hash.Add ("SquadIndex", squadIndex);
		hash.Add ("SquadName", teamName);
		hash.Add ("Owned", owned);
		if (isCreated) {
			hash.Add ("Created", 1);
		} else {
			hash.Add ("Created", 0);
		}
		PlayerPrefs.SetString ("Squad" + squadIndex, hash.toJson ());
	}
	
	public void swapMembers (int index1, int index2)
	{
		CharacterInfo holder = teamMembers[index1];
		teamMembers[index1] = teamMembers[index2];
		teamMembers[index2] = holder;
	}
	
	public void swapMembers (CharacterInfo guy1, CharacterInfo guy2)
	{
		//find the indices of guy1 and guy2
		int guy1Index = -1;
		int guy2Index = -1;
		
		for (int i = 0; i < teamMembers.Count; i++)
		{
			// The else-if means passing the same member twice finds only guy1, so nothing is
			// swapped. If a member appears twice in the list, the later index wins.
			if (teamMembers[i] == guy1)
			{
				guy1Index = i;
			}
			else if (teamMembers[i] == guy2)
			{
				guy2Index = i;
			}
		}
		
		if (guy1Index != -1 && guy2Index != -1)
		{
			swapMembers ( guy1Index, guy2Index );
		}
	}
	
	public CharacterInfo guyToSwapIn ()
	{
		// Returns on the first pass, so the result is the member in slot 4, or null when there are
		// four or fewer members.
		for (int i = 4; i < teamMembers.Count; i++)
		{
			return teamMembers[i];
		}
		return null;
	}
	
	public int guyIndexToSwapIn ()
	{
		for (int i = 4; i < teamMembers.Count; i++)
		{
			return i;
		}
		return -1;
	}
	
	/// <summary>
	/// Always lists slots 0 to 3 whatever the team size, so guysToSwapOut throws on a team with
	/// fewer than four members.
	/// </summary>
	public List <int> indicesToSwapOut ()
	{
		List <int> returnList = new List<int>();
		for (int i = 0; i < 4; i++)
		{
			returnList.Add (i);
		}
		
		return returnList;
	}
	
	public List<CharacterInfo> guysToSwapOut () 
	{
		List <CharacterInfo> guys = new List<CharacterInfo>();
		
		List <int> indices = indicesToSwapOut();
		foreach (int i in indices)
		{
			guys.Add (teamMembers[i]);
		}
		return guys;
	}
	
	public List <int> indicesCanSwapIn ()
	{
		List <int> returnList = new List<int>();
		for (int i = 4; i < teamMembers.Count; i++)
		{
			returnList.Add (i);
		}
		
		return returnList;
	}
	
	public List<CharacterInfo> guysCanSwapIn () 
	{
		List <CharacterInfo> guys = new List<CharacterInfo>();
		
		List <int> indices = indicesCanSwapIn();
		foreach (int i in indices)
		{
			guys.Add (teamMembers[i]);
		}
		return guys;
	}
	
	/// <summary>
	/// Swaps active slots with reserves in pairs. The active list always has four entries, so false
	/// comes only from having no reserves. Example: six members give min(4, 2) = 2 swaps, 0 with 4
	/// and 1 with 5, returning indicesOut [0, 1] and indicesIn [4, 5].
	/// </summary>
	public bool swapInReplacements (out List <int> indicesOut, out List <int> indicesIn)
	{
		indicesOut = new List<int>();
		indicesIn = new List<int>();
		
		List <int> temp = indicesToSwapOut();
		if (temp.Count == 0)
		{
			return false;
		}
		
		List <int> temp2 = indicesCanSwapIn ();
		if (temp2.Count == 0)
		{
			return false;
		}
		
		int lessThanNum = temp2.Count;
		if (temp.Count < temp2.Count)
		{
			lessThanNum = temp.Count;
		}
		for (int i = 0; i < lessThanNum; i++)
		{
			swapMembers (temp[i], temp2[i]);
			indicesOut.Add(temp[i]);
			indicesIn.Add (temp2[i]);
		}
		
		return true;
	}
}

public class TeamManager : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
