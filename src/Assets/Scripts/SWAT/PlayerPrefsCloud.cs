using UnityEngine;
using System;
using System.IO;
using System.Collections;

/// <summary>
/// Manages a list of keys in the PlayerPrefs that need to go to cloud storage,
/// sends them and loads them back up into the PlayerPrefs.
/// </summary>
public class PlayerPrefsCloud : MonoBehaviour
{
    /// <summary>
    /// Resources text asset. After a header line, each line is "type,key,default", where type is s,
    /// i or f.
    /// </summary>
    public static string fileName = "playerPrefsKeys";
    public static bool clearPlayerPrefsBeforeLoad = false;
    public static bool onlySaveIfHasKey = true;
    /// <summary>
    /// Open up the file with all the keys.
    /// Write out the inventory and other items we wish to save.
    /// </summary>
    public static void SendToCloud()
    {
        //read the file name
        TextAsset file = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
        StringReader reader = new StringReader(file.text);
        //get the first line THIS is the header
        string line = reader.ReadLine();
        string[] tokens;

        Hashtable jsonHashDictionary = new Hashtable();

        while (line != null)
        {
            line = reader.ReadLine();
            if (line == null)
                break;

            tokens = line.Split(new char[] { ',' });

            // Keys not yet in PlayerPrefs are skipped, so the file's defaults only apply when
            // onlySaveIfHasKey is false. Every line needs at least two commas.
            if (onlySaveIfHasKey && !PlayerPrefs.HasKey(tokens[1]))
            {
                continue;
            }
            switch (tokens[0])
            {
                case "s":
                    // The type letter and underscore are prefixed so LoadFromCloud can restore the
                    // right type, e.g. "i,SilverAmount,1500" becomes "i_SilverAmount". A key
                    // listed twice makes Hashtable.Add throw.
                    jsonHashDictionary.Add("s_" + tokens[1], PlayerPrefs.GetString(tokens[1], tokens[2]));
                    break;
                case "i":
                    jsonHashDictionary.Add("i_" + tokens[1], PlayerPrefs.GetInt(tokens[1], int.Parse(tokens[2])));
                    break;
                case "f":
                    jsonHashDictionary.Add("f_" + tokens[1], PlayerPrefs.GetFloat(tokens[1], float.Parse(tokens[2])));
                    break;
            }
        }

        string s = MiniJsonExtensions.toJson(jsonHashDictionary);
        P31Prefs.setString("CloudSave", s);
        P31Prefs.setString("CloudSaveDate", DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
        P31Prefs.synchronize();
        ScDebug.Log(s);
    }


    public static void LoadFromCloud()
    {
        //Go through each entry clear all playerprefs and replace them
        if (clearPlayerPrefsBeforeLoad)
            PlayerPrefs.DeleteAll();


        // A missing or non-object cloud value gives an empty table, so nothing is written unless
        // clearPlayerPrefsBeforeLoad already wiped everything.
        Hashtable h = MiniJSON.jsonDecode(P31Prefs.getString("CloudSave")) as Hashtable ?? new Hashtable();

        foreach (string key in h.Keys)
        {
            ScDebug.Log(key);
            // Substring(2) drops the "s_", "i_" or "f_" prefix added by SendToCloud.
            string value = h[key].ToString();

            ScDebug.Log(value);
            //convert and save the values
            if (key.StartsWith("s"))
                PlayerPrefs.SetString(key.Substring(2), value);
            else if (key.StartsWith("i"))
                PlayerPrefs.SetInt(key.Substring(2), Int32.Parse(value));
            else if (key.StartsWith("f"))
                PlayerPrefs.SetFloat(key.Substring(2), Single.Parse(value));
        }

        // Prefs are saved, then the static game state is rebuilt from them, and only then are the
        // UI items refreshed from that state.
        PlayerPrefs.Save();
        SaveGame.ReloadFromPlayerPrefs();
        foreach (MetroSaveDataItem saveData in FindObjectsOfType(typeof(MetroSaveDataItem)))
        {
            saveData.Load();
            saveData.RefreshLinks();
        }
        foreach (MetroListDataItem item in FindObjectsOfType(typeof(MetroListDataItem)))
        {
            item.RefreshLinks();
        }
        MetroHeaderBar.Instance.UpdateBar();

    }
}
