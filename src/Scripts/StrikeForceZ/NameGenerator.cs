/*
 * Both name lists are loaded once, on first use, and a random entry is picked on request; the
 * getters call LoadNames themselves, so no setup is needed.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Random soldier names from the Resources lists "Names/FirstNames" and "Names/LastNames" (one name a line).
/// </summary>
public class NameGenerator
{
	public static bool namesLoaded = false;
	
	static List<string> firstNames;
	static List<string> lastNames;
	
	public static void LoadNames()
	{
		if (namesLoaded)
		{
			return;
		}
		
		firstNames = ReadList("Names/FirstNames");
		lastNames = ReadList("Names/LastNames");
		namesLoaded = true;
	}
	
	static List<string> ReadList(string aPath)
	{
		List<string> names = new List<string>();
		TextAsset file = (TextAsset)Resources.Load(aPath, typeof(TextAsset));
		StringReader reader = new StringReader(file.text);
		
		string line = reader.ReadLine();
		while (line != null)
		{
			// Trimming and dropping blank lines keeps trailing newlines or spaces from yielding
			// empty names.
			line = line.Trim();
			if (line.Length > 0)
			{
				names.Add(line);
			}
			line = reader.ReadLine();
		}
		reader.Close();
		return names;
	}
	
	public static string GetFirstName()
	{
		LoadNames();
		// Random.Range with ints excludes the upper bound, giving an index from 0 to Count - 1, so
		// the list must not be empty.
		return firstNames[Random.Range(0, firstNames.Count)];
	}
	
	public static string GetLastName()
	{
		LoadNames();
		return lastNames[Random.Range(0, lastNames.Count)];
	}
}
