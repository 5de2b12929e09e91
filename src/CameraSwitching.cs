/*
 * Runs the main menu by giving one Cinemachine virtual camera priority 10 and the rest 0, so the
 * view blends to that camera, and by showing or hiding the credits and quit panels around each
 * move. Start sets the cursor, reads the save and sets the hard-mode toggle. Update waits for the
 * main camera to reach the start-game camera, then builds a new run or reloads the saved room,
 * depending on whether NewGame or ContinueGame was pressed last. Quitting fades in a panel and
 * saves before the application closes.
 */
using Cinemachine;
using FMOD.Studio;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CameraSwitching : MonoBehaviour
{
    // References for Cameras
    [SerializeField] private CinemachineVirtualCamera playCamera;
    [SerializeField] private CinemachineVirtualCamera optionsCamera;
    [SerializeField] private CinemachineVirtualCamera quitCamera;
    [SerializeField] private CinemachineVirtualCamera startGameCamera;
    [SerializeField] private CinemachineVirtualCamera credtisCamera;

    // References for UI
    [SerializeField] private GameObject creditsCanvas;
    [SerializeField] private GameObject quitCanvas;
    [SerializeField] private GameObject continueButton;
    [SerializeField] private GameObject transitionPrefab;
    [SerializeField] private GameObject hardModeToggle;

    private bool newGame;
    private bool continueGame; 

    private Camera mainCamera;

    private float startTime;

    [SerializeField] private PlayerHandler handler;

    void Start()
    {
        playCamera.Priority = 10;

        optionsCamera.Priority = 0;

        quitCamera.Priority = 0;

        startGameCamera.Priority = 0;

        credtisCamera.Priority = 0;

        mainCamera = Camera.main;

        // Set cursor as default
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;


        creditsCanvas.SetActive(false);

        GetComponent<SaveFile>().ReadSaveFile();

        // ReadSaveFile runs first, so the toggle takes handler.hardMode after the save is read.
        // Update copies the toggle back into handler.hardMode every frame, so without this line
        // the first frame would overwrite the stored setting with the toggle's default.
        hardModeToggle.GetComponent<Toggle>().isOn = handler.hardMode;

        // Disable quit canvas
        quitCanvas.SetActive(false);

        // Set fade material to fully see-through
        quitCanvas.transform.GetChild(1).GetComponent<Image>().material.SetFloat("_SeeThroughAmount", 0);

    }

    // Move to options, disable credits UI.


    public void MoveToOptions()
    {
        playCamera.Priority = 0;

        optionsCamera.Priority = 10;

        quitCamera.Priority = 0;

        startGameCamera.Priority = 0;

        credtisCamera.Priority= 0;

        // Set credits UI off

        CancelInvoke("LoadCreditsUI");
        // LoadCreditsUI is cancelled just above, so leaving credits within 1.85 s of MoveToCredits
        // does not make the panel appear over this view later.
        creditsCanvas.SetActive(false);
    }

    public void MoveToQuit()
    {


        // The prefab is parented to the main camera's transform so it moves with the view.
        Instantiate(transitionPrefab, mainCamera.transform);


        // Enable Quit UI, as we will see it throughout the sequence
        quitCanvas.SetActive(true);
        startTime = Time.time;
        // QuitGame fires after 3 s, when FadeIn's value has reached InverseLerp(t0, t0 + 6, t0 +
        // 3) = 0.5.
        StartCoroutine(FadeIn());
        Invoke("QuitGame", 3f);
    }

    /// <summary>
    /// Writes the second child's material property after each frame's rendering. InverseLerp
    /// clamps, so the value rises from 0 to 1 over 6 seconds and then stays at 1.
    /// </summary>
    private IEnumerator FadeIn()
    {

        while(true)
        {
            yield return new WaitForEndOfFrame();
            quitCanvas.transform.GetChild(1).GetComponent<Image>().material.SetFloat("_SeeThroughAmount", Mathf.InverseLerp(startTime, startTime + 6, Time.time));
        }

    }

    public void MoveToPlay()
    {
        playCamera.Priority = 10;

        optionsCamera.Priority = 0;

        quitCamera.Priority = 0;

        startGameCamera.Priority = 0;

        credtisCamera.Priority = 0;

        // Set UI off

        CancelInvoke("LoadCreditsUI");
        creditsCanvas.SetActive(false);
    }

    public void MoveToStartGame()
    {
        playCamera.Priority = 0;

        optionsCamera.Priority = 0;

        quitCamera.Priority = 0;

        startGameCamera.Priority = 10;

        credtisCamera.Priority= 0;

        // Set UI off

        CancelInvoke("LoadCreditsUI");
        creditsCanvas.SetActive(false);
    }

    public void MoveToCredits()
    {

        playCamera.Priority = 0;

        optionsCamera.Priority = 0;

        quitCamera.Priority = 0;

        startGameCamera.Priority= 0;

        credtisCamera.Priority = 10;

        // Delay is 0.35 + 1.5 = 1.85 s. The other Move methods cancel this call by its name, so
        // that string must stay LoadCreditsUI.
        Invoke("LoadCreditsUI", 0.35f + 1.5f);
    }

    void LoadCreditsUI()
    {
        creditsCanvas.SetActive(true);
    }


    void QuitGame()
    {

        // Save file, we want the user to have retained their settings after quitting.
        GetComponent<SaveFile>().Save();
        Application.Quit();
    }

    void Update()
    {
        // Unity's Vector3 == counts nearly equal positions as equal, so this is true once the
        // blend lands on the start-game camera, and it stays true every frame while the camera
        // stays there.
        if (mainCamera.transform.position == startGameCamera.transform.position)
        {
            if (newGame)
            {

                // Generate builds the room order and calls SceneManager.LoadScene for the first
                // room. That load completes in the next frame, so the resets and Save below still
                // run in this frame.
                FindObjectOfType<LevelManager>().Generate();

                // Reset Weapons
                handler.weapons.Clear();
                handler.weapons.Add(Weapons.Pencil);

                // Reset Health
                handler.runDone = false;
                handler.currentHealth = handler.maxHealth;

                GetComponent<SaveFile>().Save();
            }
            else if (continueGame)
            {
                GetComponent<SaveFile>().Save();
                // Save runs before ReadSaveFile. LoadRoom then reloads levelOrder[levelIndex - 1],
                // the room LoadNextRoom loaded most recently.
                GetComponent<SaveFile>().ReadSaveFile();
                FindObjectOfType<LevelManager>().LoadRoom();
            }


        }


        // Only make continueGame Visible, if there is a run to continue
        if(!handler.runDone)
        {
            continueButton.SetActive(true);
        }
        else
        {
            continueButton.SetActive(false);
        }

        // The toggle is only offered after a completed first run, yet its state is copied into
        // handler.hardMode every frame, even while it is hidden.
        if (handler.firstRunCompleted)
        {
            hardModeToggle.SetActive(true);
        }
        else hardModeToggle.SetActive(false);

        if (hardModeToggle.GetComponent<Toggle>().isOn)
        {
            handler.hardMode = true;
        }
        else handler.hardMode = false;
    }

    /// <summary>
    /// Only the flags are set here. The run itself starts in Update once the main camera reaches
    /// the start-game camera.
    /// </summary>
    public void NewGame()
    {
        continueGame = false;
        newGame = true;

    }

    public void ContinueGame()
    {
        continueGame = true;
        newGame = false;
    }



}
