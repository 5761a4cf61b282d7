// Stand-in for UnityEngine.PlayerPrefs: typed keys in memory, saved to <SWAT_SAVE_DIR or ~/.local/share/swat-tactics>/PlayerPrefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";

		static Dictionary<string, object> s_Values;
		static string s_Folder;

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
					Reload();
				return s_Values;
			}
		}

		// reads the folder setting again and replaces what is in memory with the file's keys (none if there is no file)
		public static void Reload()
		{
			// Unity's PlayerPrefs has no Reload. Calling it here throws away every Set made since
			// the last Save, because the dictionary is replaced.
			s_Folder = Environment.GetEnvironmentVariable("SWAT_SAVE_DIR");
			if (string.IsNullOrEmpty(s_Folder))
				s_Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "swat-tactics");
			s_Values = new Dictionary<string, object>();
			string path = Path.Combine(s_Folder, FileName);
			if (!File.Exists(path))
				return;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
			{
				foreach (JsonProperty entry in doc.RootElement.EnumerateObject())
				{
					string type = entry.Value.GetProperty("type").GetString();
					JsonElement value = entry.Value.GetProperty("value");
					if (type == "int")
						s_Values[entry.Name] = value.GetInt32();
					else if (type == "float")
						s_Values[entry.Name] = value.GetSingle();
					else
						s_Values[entry.Name] = value.GetString();
				}
			}
		}

		public static void Save()
		{
			Dictionary<string, object> values = Values;
			List<string> keys = new List<string>(values.Keys);
			keys.Sort(StringComparer.Ordinal);
			MemoryStream stream = new MemoryStream();
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				writer.WriteStartObject();
				foreach (string key in keys)
				{
					object value = values[key];
					writer.WriteStartObject(key);
					if (value is int)
					{
						writer.WriteString("type", "int");
						writer.WriteNumber("value", (int)value);
					}
					else if (value is float)
					{
						writer.WriteString("type", "float");
						writer.WriteNumber("value", (float)value);
					}
					else
					{
						writer.WriteString("type", "string");
						writer.WriteString("value", (string)value);
					}
					writer.WriteEndObject();
				}
				writer.WriteEndObject();
			}
			Directory.CreateDirectory(s_Folder);
			File.WriteAllText(Path.Combine(s_Folder, FileName), Encoding.UTF8.GetString(stream.ToArray()) + "\n");
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object value;
			if (Values.TryGetValue(key, out value) && value is int)
				return (int)value;
			return defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Values[key] = value;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object value;
			if (Values.TryGetValue(key, out value) && value is float)
				return (float)value;
			return defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object value;
			if (Values.TryGetValue(key, out value) && value is string)
				return (string)value;
			return defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			Values.Clear();
		}
	}
}
