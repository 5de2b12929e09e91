using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine with the game's assets, prefabs and scenes (the example's
/// scene code) and a save folder of its own; a script's exception fails the test.
/// </summary>
public abstract class World : IDisposable
{
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    protected readonly Scenes Scenes;

    protected World()
    {
        Directory.CreateDirectory(Folder);
        Scenes = new Scenes(Folder);
    }

    /// <summary>A SaveFile on an object of its own; the first one writes the default save.</summary>
    protected SaveFile MakeSaveFile(PlayerHandler player, LevelSO levels)
    {
        GameObject go = new GameObject("Save");
        go.SetActive(false);
        SaveFile save = Scenes.Add<SaveFile>(go, ("playerHandler", player), ("levelHandler", levels));
        go.SetActive(true);
        return save;
    }

    /// <summary>The player on its floor, under the main camera; its Start runs on the next frame.</summary>
    protected GameObject MakePlayer(Vector3 position = default)
    {
        Scenes.MainCamera(Vector3.zero);
        GameObject player = Scenes.Player(position);
        Scenes.Ground(player);
        return player;
    }

    protected static PlayerControls.PlayerActions Actions(GameObject player) => player.GetComponent<PlayerMovement>().pc.Player;

    /// <summary>A field by name, private serialized ones included, as the inspector shows it.</summary>
    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    protected static bool Played(string path) => FMODUnity.RuntimeManager.oneShots.Exists(s => s.path == path);

    protected string[] SavedLines => File.ReadAllLines(Path.Combine(Folder, "saveFile.txt"));

    /// <summary>Loads a scene as the game does and runs the frame that fills it.</summary>
    protected void Load(string scene)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        Host.Frame();
    }

    public void Dispose()
    {
        Directory.Delete(Folder, true);
        Assert.Empty(Debug.errors);
    }
}
