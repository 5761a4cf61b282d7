using System.Collections;
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// Class to save and load from player prefs and savegame.
/// </summary>
public class SaveGame
{
    public static bool initialized;

    public static bool enemiesPreVisible = true;
    public static GameManager.GameDifficulty enemyDiff = GameManager.GameDifficulty.Easy;
    public static float slowdownAmount = 1.0f;
    public static int outerViewCone = 40;
    public static int innerViewCone = 25;
    public static int maxPathLength = 10;

    public const int saveGameVersion = 5;

    public static void Init()
    {
        // Runs once per session. The flag is set before any work, so a nested call returns
        // immediately.
        if (initialized)
        {
            return;
        }

        initialized = true;

        // Patching runs before synchronize and before anything is read from the prefs.
        PatchSaveGame();
        P31Prefs.synchronize();

        LocStrings.Init();
        ReloadFromPlayerPrefs();
    }

    public static void PatchSaveGame()
    {
        // The save game no longer needs any patch
    }

    /// <summary>
    /// Reads the data from the players prefs into the game. Should be used after changing or reseting save game.
    /// </summary>
    public static void ReloadFromPlayerPrefs()
    {
        // Order matters: characters attach to teams[T - 1], and the inventory must load after
        // both.
        PlayerValues.loadPlayerInfo();
        PlayerValues.loadTeamsFromSaveGame();
        PlayerValues.loadCharactersFromSaveGame();
        PlayerValues.loadInventoryFromSaveGame();
    }

    /// <summary>
    /// Saves all the player values to player prefs. Make sure you've purchased everything you can.
    /// Then call this.
    /// </summary>
    public static void SaveToPlayerPrefs()
    {
        Debug.Log("About to save player info");
        PlayerValues.savePlayerInfo();
        Debug.Log("Saved player info.");

        // Inventory states are written before characters and teams.
        PlayerValues.saveInventoryToSaveGame();
        Debug.Log("Saved inventory.");

        PlayerValues.saveCharactersToSaveGame();
        Debug.Log("Saved characters.");

        PlayerValues.saveTeamsToSaveGame();
        Debug.Log("Saved teams.");

        // PlayerPrefs.Save flushes every Set call above to disk.
        PlayerPrefs.Save();
        Debug.Log("Save.");
    }

}
