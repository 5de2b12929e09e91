/*
 * Plans and loads a run's rooms. GenerateRooms puts one entry per level into levelOrder: null for
 * None, an unused random scene from the level's layout for Random, or the fixed scene for Curated.
 * It then loads the first room. After each load, levelIndex points one past the room just loaded,
 * and LoadRoom relies on that.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "Level Manager", menuName = "Game/Level Manager")]
public class LevelSO : ScriptableObject
{

    public int levelCount;
    public int layoutCount; 

    public List<Level> levels;
    public List<Layout> layouts;

    public List<string> levelOrder = new List<string>();

    public int levelIndex;

    /// <summary>
    /// One set serves every layout and carries over between GenerateRooms calls. Being a private
    /// HashSet, it is not serialized with the asset.
    /// </summary>
    private HashSet<string> usedScenes = new HashSet<string>();


    public void GenerateRooms()
    {
        levelOrder.Clear();
        levelIndex = 0;

        for(int i = 0; i < levels.Count; i++) 
        {
            switch (levels[i].roomType) 
            {
                case RoomType.None:
                    levelOrder.Add(null);
                    continue;
                case RoomType.Random: 
                    levelOrder.Add(GetUniqueRandomScene(levels[i].layoutIndex));
                    continue;
                case RoomType.Curated:
                    levelOrder.Add(levels[i].scene);
                    continue;
                default:
                    // Any other room type adds no entry, so later entries sit one index lower than
                    // their levels.
                    continue;   
            }
        }
        LoadNextRoom();
    }


    /// <summary>
    /// Example: layout scenes {A, B, C} with A and B used gives C. The next call finds none left,
    /// clears usedScenes (including other layouts' scenes) and picks from all three.
    /// </summary>
    private string GetUniqueRandomScene(int layoutIndex)
    {
        if(layouts[layoutIndex].scenes.Count == 0)
        {
            Debug.LogWarning("No scenes available in layout " + layoutIndex);
            return null;
        }

        // Create a filtered list of scenes that haven't been used yet
        List<string> availableScenes = new List<string>(layouts[layoutIndex].scenes);
        availableScenes.RemoveAll(scene => usedScenes.Contains(scene));

        // If no unique scenes remain, reset usedScenes (to reuse scenes)
        if (availableScenes.Count == 0)
        {
            usedScenes.Clear();
            availableScenes = new List<string>(layouts[layoutIndex].scenes);
        }

        // Pick a random scene and track it
        string chosenScene = availableScenes[Random.Range(0, availableScenes.Count)];
        usedScenes.Add(chosenScene);

        return chosenScene;
    }


    public void LoadRoom()
    {
        SceneManager.LoadScene(levelOrder[levelIndex - 1]);
    }

    public void LoadNextRoom()
    {
        // The end check uses levels.Count. Example with levelOrder [null, X]: index 0 is skipped
        // to 1, X loads and the index becomes 2, and the next call loads MainMenu.
        if (levelIndex >= levels.Count)
        {
            SceneManager.LoadScene("MainMenu");
            return;
        }
        if(!string.IsNullOrEmpty(levelOrder[levelIndex]))
        {
            SceneManager.LoadScene(levelOrder[levelIndex]);
            levelIndex++;
        }
        else
        {
            levelIndex++;
            LoadNextRoom();
        }

    }
}
