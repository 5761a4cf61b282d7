// Stand-in for Prime31's P31Prefs (iCloud key-value store): a local store on this machine, P31Prefs.json beside the PlayerPrefs file (folder from SWAT_SAVE_DIR), so cloud backup and restore round-trip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

public class P31Prefs
{
	static Dictionary<string, string> store;
	static string storePath;

	static string filePath
	{
		get
		{
			string dir = Environment.GetEnvironmentVariable("SWAT_SAVE_DIR");
			if (string.IsNullOrEmpty(dir))
			{
				dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "swat-tactics");
			}
			return Path.Combine(dir, "P31Prefs.json");
		}
	}

	// the store of the folder now set; read from its file the first time
	static Dictionary<string, string> values
	{
		get
		{
			string path = filePath;
			if (store == null || storePath != path)
			{
				storePath = path;
				store = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
			}
			return store;
		}
	}

	public static bool synchronize()
	{
		Dictionary<string, string> current = values;
		Directory.CreateDirectory(Path.GetDirectoryName(storePath));
		File.WriteAllText(storePath, JsonSerializer.Serialize(current, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
		return true;
	}

	public static void setString(string key, string value)
	{
		values[key] = value;
	}

	public static string getString(string key)
	{
		string value;
		return values.TryGetValue(key, out value) ? value : string.Empty;
	}
}
