/*
 * Checks that a SaveFile in a fresh folder first writes the default save, then that Save followed
 * by ReadSaveFile on blank objects restores every player, level and screen field. It also checks
 * that a level index past the end of the level order is saved as a finished run.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SaveFileTests : World
{
    [Fact]
    public void FirstRunWritesTheDefaultsAndSaveThenReadGivesEveryFieldBack()
    {
        PlayerHandler handler = Scenes.Handler;
        handler.currentHealth = 4;
        handler.weapons.Add(Weapons.Shotgun);
        SaveFile save = MakeSaveFile(handler, Scenes.Levels);
        // The twenty expected lines are the default save, written when MakeSaveFile enables the
        // first SaveFile in this test's empty folder.
        Assert.Equal(new[] { "10", "2", "1", "1", "1", "1", "1", "1", "1", "0", "0", "0", "0", "null", "null", "null", "null", "0", "0", "1" }, SavedLines);

        handler.currentHealth = 7;
        handler.resolution = Resolutions.r_1440x900;
        handler.xSens = 0.5f;
        handler.ySens = 1.5f;
        handler.masterVolume = 0.2f;
        handler.musicVolume = 0.3f;
        handler.sfxVolume = 0.4f;
        handler.ambienceVolume = 0.6f;
        handler.weapons = new List<Weapons> { Weapons.Pencil, Weapons.Ducky };
        handler.propellerMode = true;
        handler.hardMode = true;
        handler.runDone = false;
        handler.firstRunCompleted = true;
        // The null middle entry checks that a missing room survives the round trip as null and not
        // as an empty name.
        Scenes.Levels.levelOrder = new List<string> { "Room1", null, "BossRoom" };
        Scenes.Levels.levelIndex = 1;
        save.Save();

        // A new PlayerHandler and LevelSO are used for the read, so every asserted value must have
        // come from the file and not from the objects saved above.
        PlayerHandler player = ScriptableObject.CreateInstance<PlayerHandler>();
        player.maxHealth = 10;
        player.weapons = new List<Weapons>();
        LevelSO levels = ScriptableObject.CreateInstance<LevelSO>();
        // Three placeholder entries, the same count as the saved order; the read is expected to
        // replace each one, including with null.
        levels.levelOrder = new List<string> { "", "", "" };
        MakeSaveFile(player, levels).ReadSaveFile();

        Assert.Equal((7, Resolutions.r_1440x900, 0.5f, 1.5f), (player.currentHealth, player.resolution, player.xSens, player.ySens));
        Assert.Equal((0.2f, 0.3f, 0.4f, 0.6f), (player.masterVolume, player.musicVolume, player.sfxVolume, player.ambienceVolume));
        Assert.Equal(new[] { Weapons.Pencil, Weapons.Ducky }, player.weapons);
        Assert.Equal((true, true, false, true), (player.propellerMode, player.hardMode, player.runDone, player.firstRunCompleted));
        Assert.Equal(1, levels.levelIndex);
        Assert.Equal(new[] { "Room1", null, "BossRoom" }, levels.levelOrder);
        // Reading applies the saved resolution to the screen, so r_1440x900 becomes a 1440 by 900
        // full-screen mode.
        Assert.Equal((1440, 900, true), (Screen.width, Screen.height, Screen.fullScreen));
    }

    [Fact]
    public void AnIndexPastTheOrderSavesTheRunAsDoneAndTheFirstRunAsCompleted()
    {
        // The save is made before the fields are changed, so the first-run default file is already
        // written and Save overwrites it.
        SaveFile save = MakeSaveFile(Scenes.Handler, Scenes.Levels);
        Scenes.Handler.runDone = false;
        Scenes.Levels.levelOrder = new List<string> { "Room1", "Room2" };
        // Index 2 equals the count of a two-room order, so it points one past the last room.
        Scenes.Levels.levelIndex = 2;
        save.Save();
        Assert.True(Scenes.Handler.runDone);
        Assert.True(Scenes.Handler.firstRunCompleted);
        // Only the last three saved lines are checked, since the rest depend on the handler's
        // other fields.
        Assert.Equal(new[] { "1", "0", "1" }, SavedLines[^3..]);
    }
}
