/*
 * Drives the menu-side components. CameraSwitching moves between virtual cameras and starts,
 * continues or quits a run. MainMenuSettings and PauseMenu keep their UI controls in step with the
 * shared handler. The tests also cover the menu music objects, the cutscene and the death screen.
 * Scenes are loaded with Load and read back through SceneManager after a frame, and saves are
 * checked line by line through SavedLines.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : World
{
    /// <summary>
    /// Waits one frame after loading MainMenu before looking up CameraSwitching.
    /// </summary>
    CameraSwitching LoadMenu()
    {
        Load("MainMenu");
        Host.Frame();
        return Object.FindObjectOfType<CameraSwitching>();
    }

    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void EachMoveGivesItsCameraPriorityAndTheQuitMoveFadesSavesAndQuits()
    {
        CameraSwitching menu = LoadMenu();
        var options = Field<CinemachineVirtualCamera>(menu, "optionsCamera");
        GameObject credits = Field<GameObject>(menu, "creditsCanvas"), quit = Field<GameObject>(menu, "quitCanvas");
        menu.MoveToOptions();
        Host.Frame();
        // The options camera gets priority 10 and all four others 0. A frame later the main camera
        // sits at the options camera.
        Assert.Equal(new[] { 0, 10, 0, 0, 0 }, Object.FindObjectsOfType<CinemachineVirtualCamera>().Select(c => c.Priority));
        Assert.Equal(options.transform.position, Camera.main.transform.position);

        menu.MoveToCredits();
        // The credits canvas appears between 1.8 and 1.9 s after MoveToCredits, and MoveToPlay
        // hides it at once.
        Host.Run(1.8f);
        Assert.False(credits.activeSelf);
        Host.Run(0.1f);
        Assert.True(credits.activeSelf);
        menu.MoveToPlay();
        Assert.False(credits.activeSelf);

        Scenes.Levels.levelIndex = 2;
        menu.MoveToQuit();
        Assert.True(quit.activeSelf);
        Assert.Equal(1, Camera.main.transform.childCount);
        Host.Run(1.5f);
        // Partway through the quit fade, _SeeThroughAmount is compared with 0.25 to one decimal
        // place.
        Assert.Equal(0.25f, quit.transform.GetChild(1).GetComponent<Image>().material.GetFloat("_SeeThroughAmount"), 1);
        Assert.False(Host.Quit);
        Host.Run(1.6f);
        // The quit happens between 1.5 s and 3.1 s after MoveToQuit.
        Assert.True(Host.Quit);
        Assert.Equal("2", SavedLines[12]);
    }

    [Fact]
    public void NewGameStartsAFreshRunOnceTheCameraReachesTheStartGameCamera()
    {
        CameraSwitching menu = LoadMenu();
        Scenes.Handler.weapons.Add(Weapons.Shotgun);
        Scenes.Handler.currentHealth = 4;
        menu.NewGame();
        menu.MoveToStartGame();
        // The scene is still MainMenu after one frame; the first room loads on the second frame.
        Host.Frame();
        Assert.Equal("MainMenu", Scene);
        Host.Frame();
        Assert.Equal(Scenes.Levels.levelOrder[1], Scene);
        Assert.Equal(new[] { Weapons.Pencil }, Scenes.Handler.weapons);
        Assert.Equal((10, false), (Scenes.Handler.currentHealth, Scenes.Handler.runDone));
        Assert.Equal(("10", "2", "0"), (SavedLines[0], SavedLines[12], SavedLines[^1]));
    }

    [Fact]
    public void ContinueAfterARestartReloadsTheSavedRoomAndTheButtonsFollowTheSave()
    {
        CameraSwitching menu = LoadMenu();
        Assert.False(Field<GameObject>(menu, "hardModeToggle").activeSelf);
        menu.NewGame();
        menu.MoveToStartGame();
        Host.Run(0.05f);
        string room = Scene;

        // A new Scenes over the same Folder models a restart, and the reloaded menu must show the
        // continue button from the save.
        Scenes restarted = new Scenes(Folder);
        menu = LoadMenu();
        GameObject toggle = Field<GameObject>(menu, "hardModeToggle");
        Assert.True(Field<GameObject>(menu, "continueButton").activeSelf);
        Assert.False(toggle.activeSelf);
        // The hard-mode toggle stays hidden until firstRunCompleted is set. Switching it on sets
        // hardMode.
        restarted.Handler.firstRunCompleted = true;
        toggle.GetComponent<Toggle>().isOn = true;
        Host.Frame();
        Assert.True(toggle.activeSelf);
        Assert.True(restarted.Handler.hardMode);

        menu.ContinueGame();
        menu.MoveToStartGame();
        Host.Run(0.05f);
        // Continue reloads the same room with levelIndex 2.
        Assert.Equal((room, 2), (Scene, restarted.Levels.levelIndex));
    }

    [Fact]
    public void SettingsShowTheHandlerAfterATenthOfASecondThenWriteBackEachFrame()
    {
        LoadMenu();
        MainMenuSettings settings = Object.FindObjectOfType<MainMenuSettings>();
        Scenes.Handler.musicVolume = 0.5f;
        Scenes.Handler.xSens = 1.5f;
        Scenes.Handler.resolution = Resolutions.r_2560x1440;
        Scenes.Handler.propellerMode = true;
        Slider music = Field<Slider>(settings, "musicVolSlider"), xSens = Field<Slider>(settings, "xSensSlider");
        TMP_Dropdown resolution = Field<TMP_Dropdown>(settings, "resolutionDropdown");
        Toggle propeller = Field<Toggle>(settings, "propellerToggle");
        // After 0.12 s the controls show the handler's values: r_2560x1440 is dropdown index 3 and
        // sets the screen width to 2560. Propeller mode gives jumpPower 12.5 and gravity 0.2.
        Host.Run(0.12f);
        Assert.Equal((0.5f, 1.5f, 3, true), (music.value, xSens.value, resolution.value, propeller.isOn));
        Assert.Equal((2560, 12.5f, 0.2f), (Screen.width, Scenes.Handler.jumpPower, Scenes.Handler.gravity));
        // The sensitivity label uses two decimals.
        Assert.Equal("X Sensitivity - 1.50", xSens.transform.parent.GetChild(0).GetComponent<TMP_Text>().text);

        music.value = 0.25f;
        // Dropdown index 7 maps to 1920x1080.
        resolution.value = 7;
        propeller.isOn = false;
        Host.Frame();
        Assert.Equal(0.25f, RuntimeManager.busVolumes["bus:/Music"]);
        Assert.Equal((1920, 1080, Resolutions.r_1920x1080), (Screen.width, Screen.height, Scenes.Handler.resolution));
        // Turning propeller mode off writes jumpPower 0 and gravity 1.75 back to the handler.
        Assert.Equal((false, 0f, 1.75f), (Scenes.Handler.propellerMode, Scenes.Handler.jumpPower, Scenes.Handler.gravity));
    }

    [Fact]
    public void MenuMusicPlaysOnceIsHandedOnInTheCutsceneAndStopsInARoom()
    {
        Scenes.MainCamera(new Vector3(1, 2, 3));
        // The first menu music starts its event at the main camera's position.
        Scenes.MenuMusic(Scenes.Event("event:/Music/MainMenu"));
        Host.Run(0.05f);
        var music = RuntimeManager.Instances.Single();
        Assert.Equal(("event:/Music/MainMenu", true, new Vector3(1, 2, 3)), (music.path, music.started, music.position));
        MainMenuMusic second = Scenes.MenuMusic(Scenes.Event("event:/Music/MainMenu"));
        Host.Run(0.05f);
        // A second copy destroys itself. A copy with staysOnLoad false is destroyed too, and
        // neither stops the running instance.
        Assert.True(second == null);
        MainMenuMusic local = Scenes.MenuMusic(Scenes.Event("event:/Music/MainMenu"), staysOnLoad: false);
        Host.Run(0.05f);
        Assert.Equal((true, false), (local == null, music.stopped));
        // A MenuMusic with no event ends up inactive.
        Assert.False(Scenes.MenuMusic(default).gameObject.activeSelf);
        Scenes.Handler.sfxVolume = 0.3f;
        Host.Frame();
        // The SFX bus follows the handler's sfxVolume after a frame.
        Assert.Equal(0.3f, RuntimeManager.busVolumes["bus:/SFX"]);

        MakeSaveFile(Scenes.Handler, Scenes.Levels);
        Load("Cutscene");
        Host.Frame();
        // The cutscene swaps MainMenuMusic for ContinueMenuMusic and keeps the music playing;
        // loading DeathScene stops it.
        Assert.NotNull(Object.FindObjectOfType<ContinueMenuMusic>());
        Assert.Null(Object.FindObjectOfType<MainMenuMusic>());
        Assert.False(music.stopped);
        Load("DeathScene");
        Assert.True(music.stopped);

        Scenes.MenuMusic(Scenes.Event("event:/Music/MainMenu"));
        Host.Run(0.05f);
        Load("Room1");
        Host.Frame();
        // Entering a room stops the newest music instance and removes MainMenuMusic.
        Assert.True(RuntimeManager.Instances.Last().stopped);
        Assert.Null(Object.FindObjectOfType<MainMenuMusic>());
    }

    [Fact]
    public void EscapePausesAndResumesAndThePauseSettingsDriveTheGame()
    {
        GameObject player = MakePlayer();
        PauseMenu pause = player.GetComponent<PauseMenu>();
        GameObject freeLook = Field<GameObject>(pause, "freeLook"), menu = Field<GameObject>(pause, "pauseMenu");
        Host.Frame();
        // MainMenu called while not paused leaves the active scene name at "".
        pause.MainMenu();
        Host.Frame();
        Assert.Equal("", Scene);

        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        // Escape pauses: timeScale becomes 0, the FreeLook is disabled, the menu is shown and the
        // cursor is freed.
        Assert.Equal((true, 0f, false, true), (pause.isPaused, Time.timeScale, freeLook.activeSelf, menu.activeSelf));
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        pause.ChangeMenuSettings();
        Field<Slider>(pause, "xSensSlider").value = 2;
        Field<Slider>(pause, "ambienceVolSlider").value = 0.4f;
        Field<TMP_Dropdown>(pause, "resolutionDropdown").value = 0;
        Host.Frame();
        Assert.True(Field<GameObject>(pause, "pauseSettings").activeSelf);
        // A sensitivity of 2 gives a FreeLook max speed of 600. Ambience goes to 0.4 and dropdown
        // index 0 gives a width of 1280.
        Assert.Equal(600, freeLook.GetComponent<CinemachineFreeLook>().m_XAxis.m_MaxSpeed);
        Assert.Equal((0.4f, 1280), (RuntimeManager.busVolumes["bus:/Ambience"], Screen.width));

        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        // A second Escape resumes, relocks the cursor and returns to pauseMain with exactly one
        // gif active.
        Assert.Equal((false, 1f, true, false), (pause.isPaused, Time.timeScale, freeLook.activeSelf, menu.activeSelf));
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        Assert.True(Field<GameObject>(pause, "pauseMain").activeSelf);
        Assert.Single(Field<GameObject[]>(pause, "gifs"), g => g.activeSelf);

        pause.Pause();
        pause.MainMenu();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("0", SavedLines[1]);
        Host.Frame();
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void TheCutsceneLoadsTheNextRoomAfterItsTimeOrOnEscape()
    {
        MakeSaveFile(Scenes.Handler, Scenes.Levels);
        Scenes.Levels.levelOrder = new List<string> { "Cutscene", "Room1", null, "BossRoom" };
        Scenes.Levels.levelIndex = 1;
        Load("Cutscene");
        // From levelIndex 1 the cutscene is still showing at 4.9 s. By 5.1 s it has loaded Room1
        // and the index is 2.
        Host.Run(4.9f);
        Assert.Equal("Cutscene", Scene);
        Host.Run(0.2f);
        Assert.Equal(("Room1", 2), (Scene, Scenes.Levels.levelIndex));

        Scenes.Levels.levelIndex = 1;
        Load("Cutscene");
        // Escape skips the wait and loads Room1 on the next frame.
        Host.PressKey(KeyCode.Escape);
        Host.Frame();
        Assert.Equal("Room1", Scene);
    }

    [Fact]
    public void TheDeathScreenStartsAFreshRunOrGoesBackToTheMenu()
    {
        MakeSaveFile(Scenes.Handler, Scenes.Levels);
        Load("DeathScene");
        Host.Frame();
        // The death screen frees and shows the cursor.
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        DeathScreenUI death = Object.FindObjectOfType<DeathScreenUI>();
        Scenes.Handler.weapons.Add(Weapons.Ducky);
        Scenes.Handler.currentHealth = 2;
        // NewGame resets weapons, health and runDone, saves, and loads levelOrder[1] a frame
        // later.
        death.NewGame();
        Assert.Equal(new[] { Weapons.Pencil }, Scenes.Handler.weapons);
        Assert.Equal((10, false), (Scenes.Handler.currentHealth, Scenes.Handler.runDone));
        Assert.Equal(("2", "0"), (SavedLines[12], SavedLines[^1]));
        Host.Frame();
        Assert.Equal(Scenes.Levels.levelOrder[1], Scene);

        Load("DeathScene");
        Scenes.Handler.xSens = 0.3f;
        Object.FindObjectOfType<DeathScreenUI>().MainMenu();
        Assert.Equal("0.3", SavedLines[2]);
        Host.Frame();
        Assert.Equal("MainMenu", Scene);
    }
}
