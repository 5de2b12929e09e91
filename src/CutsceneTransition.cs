/*
 * Ends a cutscene by having the LevelManager load the next room, either after cutsceneTime seconds
 * or as soon as Escape is pressed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class CutsceneTransition : MonoBehaviour
{

    [SerializeField] private float cutsceneTime;

    private void Start()
    {
        StartCoroutine(RunCutscene());
    }


    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            EndCutscene();
        }
    }

    private void EndCutscene()
    {
        FindObjectOfType<LevelManager>().LoadNextRoom();
    }

    private IEnumerator RunCutscene()
    {
        yield return new WaitForSeconds(cutsceneTime);
        EndCutscene();
    }

}
