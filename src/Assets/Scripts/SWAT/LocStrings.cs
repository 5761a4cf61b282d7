using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's text, by key, read from the Resources text file "LocStrings" (English).
/// Each line is key=value; "\n" in a value is a line break; lines starting with // are comments.
/// </summary>
public class LocStrings
{
	public static string fileName = "LocStrings";
	
	static Dictionary<string, string> loadedStrings;
	
	public static Dictionary<string, string> strings
	{
		get
		{
			Init();
			return loadedStrings;
		}
	}
	
	public static void Init()
	{
		if (loadedStrings != null)
		{
			return;
		}
		
		loadedStrings = new Dictionary<string, string>();
		
		TextAsset file = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
		StringReader reader = new StringReader(file.text);
		
		string line = reader.ReadLine();
		while (line != null)
		{
			int split = line.IndexOf('=');
			if (!line.StartsWith("//") && split > 0)
			{
				loadedStrings[line.Substring(0, split)] = line.Substring(split + 1).Replace("\\n", "\n");
			}
			line = reader.ReadLine();
		}
		reader.Close();
	}
}
