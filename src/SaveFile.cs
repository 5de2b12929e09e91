using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Writes and reads settings, unlocked weapons and level order as one value per line; Save and
/// ReadSaveFile must keep exactly the same line order or every later field shifts.
/// </summary>
public class SaveFile : MonoBehaviour
{
    private string path;
    [SerializeField] private PlayerHandler playerHandler;
    [SerializeField] private LevelSO levelHandler;

    private void Awake()
    {
        // Without a file, defaults are applied and written at once so a later ReadSaveFile always
        // finds one.
        path = Application.persistentDataPath + "/saveFile.txt";
        if (!File.Exists(path)) // If the save file doesn't exist, run the following code:
        {
            //Player Handler Settings
            playerHandler.currentHealth = playerHandler.maxHealth;
            playerHandler.resolution = Resolutions.r_1920x1080;
            playerHandler.xSens = 1;
            playerHandler.ySens = 1;
            playerHandler.masterVolume = 1;
            playerHandler.musicVolume = 1;
            playerHandler.sfxVolume = 1;
            playerHandler.ambienceVolume = 1;
            playerHandler.weapons.Clear();
            playerHandler.weapons.Add(Weapons.Pencil);

            //Level Manager Settings
            levelHandler.levelIndex = 0;
            playerHandler.firstRunCompleted = false;
            playerHandler.hardMode = false;
            playerHandler.runDone = true;
            playerHandler.propellerMode = false;

            //At the end of the Awake function, the save file will be written.
            Save();
        }
    }
    private void OnApplicationQuit()
    {
        Save();
    }

    /// <summary>
    /// Before writing, an index at or past the level count marks the run as done and the first run
    /// as completed.
    /// </summary>
    public void Save()
    {
        // If the player has accessed more levels than there are in the list, meaning the run is done.
        if (levelHandler.levelIndex >= levelHandler.levelOrder.Count)
        {
            if (!playerHandler.firstRunCompleted) // If this is their first time finishing a run this playthrough.
            {
                playerHandler.firstRunCompleted = true;
            }
            // Since they accessed more levels than there are in the list, it means they have finished a run.
            playerHandler.runDone = true;
        }

        // StreamWriter replaces the whole file; if an exception occurs before Close, the writer is
        // left open.
        StreamWriter sw = new StreamWriter(path);
        //PlayerHandler Saving
        sw.WriteLine(playerHandler.currentHealth);
        // Resolution is stored as its enum number, which ReadSaveFile maps back through the switch
        // below.
        sw.WriteLine((int)playerHandler.resolution);
        sw.WriteLine(playerHandler.xSens);
        sw.WriteLine(playerHandler.ySens);
        sw.WriteLine(playerHandler.masterVolume);
        sw.WriteLine(playerHandler.musicVolume);
        sw.WriteLine(playerHandler.sfxVolume);
        sw.WriteLine(playerHandler.ambienceVolume);
        // Each weapon takes its own fixed line in this order, so adding a weapon means adding a
        // line in both methods at the same position.
        sw.WriteLine(playerHandler.weapons.Contains(Weapons.Pencil) ? "1" : "0"); // If pencil is in weapons, write 1, else 0
        sw.WriteLine(playerHandler.weapons.Contains(Weapons.Shotgun) ? "1" : "0");
        sw.WriteLine(playerHandler.weapons.Contains(Weapons.Ducky) ? "1" : "0");
        sw.WriteLine(playerHandler.propellerMode ? "1" : "0");
        //Level Handler Saving
        sw.WriteLine(levelHandler.levelIndex);
        // One line is written per level slot, so reading needs levelOrder to have the same count
        // as when saved.
        for (int i = 0; i < levelHandler.levelOrder.Count; i++)
        {
            if (string.IsNullOrEmpty(levelHandler.levelOrder[i])) // If the level name is null (empty)
            {
                // Empty names are stored as the text null and read back as a null entry, so an
                // empty name does not survive as empty.
                sw.WriteLine("null"); // Write null meaning there is no level for this position.
            }
            else // Else
            {
                sw.WriteLine(levelHandler.levelOrder[i]); // Write the level's name
            }
        }
        //Level Manager Saving
        sw.WriteLine(playerHandler.firstRunCompleted ? "1" : "0");
        sw.WriteLine(playerHandler.hardMode ? "1" : "0");
        sw.WriteLine(playerHandler.runDone ? "1" : "0");
        sw.Close();
    }

    public void ReadSaveFile()
    {
        using StreamReader sr = new StreamReader(path);
        //PlayerHandler Reading
        playerHandler.currentHealth = int.Parse(sr.ReadLine());
        int resolution = int.Parse(sr.ReadLine());
        switch (resolution)
        {
            case 0:
                Screen.SetResolution(1280, 720, true);
                playerHandler.resolution = Resolutions.r_1280x720;
                break;
            case 1:
                Screen.SetResolution(1440, 900, true);
                playerHandler.resolution = Resolutions.r_1440x900;
                break;
            case 2:
                Screen.SetResolution(1920, 1080, true);
                playerHandler.resolution = Resolutions.r_1920x1080;
                break;
            case 3:
                Screen.SetResolution(2560, 1440, true);
                playerHandler.resolution = Resolutions.r_2560x1440;
                break;
            // Any unknown stored number falls back to 1920x1080.
            default:
                Screen.SetResolution(1920, 1080, true);
                playerHandler.resolution = Resolutions.r_1920x1080;
                break;
        }
        playerHandler.xSens = float.Parse(sr.ReadLine());
        playerHandler.ySens = float.Parse(sr.ReadLine());
        playerHandler.masterVolume = float.Parse(sr.ReadLine());
        playerHandler.musicVolume = float.Parse(sr.ReadLine());
        playerHandler.sfxVolume = float.Parse(sr.ReadLine());
        playerHandler.ambienceVolume = float.Parse(sr.ReadLine());
        playerHandler.weapons.Clear();
        if (sr.ReadLine() == "1") // If line is 1, add pencil to Weapons
        {
            playerHandler.weapons.Add(Weapons.Pencil);
        }
        if (sr.ReadLine() == "1") // If line is 1, add shotgun to Weapons
        {
            playerHandler.weapons.Add(Weapons.Shotgun);
        }
        if (sr.ReadLine() == "1") // If line is 1, add ducky to Weapons
        {
            playerHandler.weapons.Add(Weapons.Ducky);
        }
        // Flags are true only for exactly "1"; anything else, including a missing line, reads as
        // false.
        playerHandler.propellerMode = sr.ReadLine() == "1"; // sets to true if line is 1, and false if line is anything else

        //Level Handler Reading
        levelHandler.levelIndex = int.Parse(sr.ReadLine()); // Reads and parses levelIndex
        for (int i = 0; i < levelHandler.levelOrder.Count; i++) // For each level in levelHandler.levelOrder, run the following code:
        {
            string levelName = sr.ReadLine();
            if (levelName == "null") // If it reads null, save level name to null
            {
                levelHandler.levelOrder[i] = null;
            }
            else // Else save the level name
            {
                levelHandler.levelOrder[i] = levelName;
            }
        }

        playerHandler.firstRunCompleted = sr.ReadLine() == "1"; // Sets to true if line is 1 and false if line is anything else
        playerHandler.hardMode = sr.ReadLine() == "1";
        playerHandler.runDone = sr.ReadLine() == "1";
        sr.Close();
    }
}
