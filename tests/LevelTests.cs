/*
 * Tests the LevelSO held by Scenes.Levels. GenerateRooms fills levelOrder from the layouts and
 * slot types, while LoadNextRoom and LoadRoom move levelIndex and load the matching scene. The
 * loaded scene becomes active after the next Host.Frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : World
{
    LevelSO Levels => Scenes.Levels;

    [Fact]
    public void GenerateRoomsFillsEachSlotByItsTypeAndLoadsTheFirstRoom()
    {
        // Inserting a Random slot at index 2 yields the order [null, two distinct layout rooms, a
        // random room, BossRoom].
        Levels.levels.Insert(2, new Level { roomType = RoomType.Random, layoutIndex = 0 });
        Levels.GenerateRooms();
        // Generation leaves levelIndex at 2 while loading levelOrder[1], so the index sits one
        // past the room just entered.
        Assert.Equal(2, Levels.levelIndex);
        Host.Frame();

        List<string> order = Levels.levelOrder;
        Assert.Null(order[0]);
        Assert.Equal(new HashSet<string> { "Room1", "Room2" }, new HashSet<string> { order[1], order[2] });
        Assert.Contains(order[3], new[] { "Room1", "Room2" });
        Assert.Equal("BossRoom", order[4]);
        Assert.Equal(order[1], SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ALayoutWithNoScenesGivesAnEmptySlotAndAWarning()
    {
        // A layout with no scenes leaves its slots null and logs a warning naming the layout.
        Levels.layouts[0].scenes.Clear();
        Levels.GenerateRooms();
        Assert.Equal(new string[] { null, null, null, "BossRoom" }, Levels.levelOrder);
        Assert.Contains("Warning: No scenes available in layout 0", Debug.logs);
    }

    [Fact]
    public void LoadNextRoomSkipsEmptySlotsAndLoadsTheMainMenuPastTheEnd()
    {
        MakeSaveFile(Scenes.Handler, Levels);
        Levels.levelOrder = new List<string> { "Room1", null, null, "BossRoom" };
        Levels.levelIndex = 1;
        // Starting from index 1, the null slots 1 and 2 are skipped. BossRoom at slot 3 loads and
        // the index becomes 4.
        Levels.LoadNextRoom();
        Assert.Equal(4, Levels.levelIndex);
        Host.Frame();
        Assert.Equal("BossRoom", SceneManager.GetActiveScene().name);

        // Moving past the last slot loads MainMenu.
        Levels.LoadNextRoom();
        Host.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LoadRoomReloadsTheRoomLastEntered()
    {
        Levels.levelOrder = new List<string> { "Room1", "Room2" };
        // Index 2 reloads levelOrder[1], which is Room2.
        Levels.levelIndex = 2;
        Levels.LoadRoom();
        Host.Frame();
        Assert.Equal("Room2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LevelManagerSavesThroughThePlayerBeforeMovingOn()
    {
        Load("Room1");
        Levels.levelOrder = new List<string> { "Room1", "Room2", "BossRoom" };
        Levels.levelIndex = 1;
        Object.FindObjectOfType<LevelManager>().LoadNextRoom();
        Assert.Equal("1", SavedLines[12]);
        Host.Frame();
        Assert.Equal(("Room2", 2), (SceneManager.GetActiveScene().name, Levels.levelIndex));
    }
}
