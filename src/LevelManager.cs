/*
 * Scene-side entry point that forwards room generation and loading to the assigned LevelSO.
 * LoadNextRoom first saves through the SaveFile on the object tagged Player, so progress is stored
 * before the scene changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    [SerializeField] private LevelSO levelManager;   
    
    public void Generate()
    {
        levelManager.GenerateRooms();
    }

    public void LoadNextRoom()
    {
        StartCoroutine(DelaySave());
        GameObject.FindGameObjectWithTag("Player").GetComponent<SaveFile>().Save();
        levelManager.LoadNextRoom();
    }

    public IEnumerator DelaySave()
    {
        yield return null;  
    }
    public void LoadRoom()
    {
        levelManager.LoadRoom();

    }

}
