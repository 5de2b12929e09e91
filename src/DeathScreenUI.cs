/*
 * Death-screen buttons either reset the player for a new run (new level, Pencil as the only
 * weapon, full health) and save, or save and open the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using FMODUnity;

public class DeathScreenUI : MonoBehaviour
{
    [SerializeField] private PlayerHandler handler;
    [SerializeField] private GameObject quitCanvas;
    [SerializeField] private GameObject transitionPrefab;
    [SerializeField] private EventReference _returnToMenu, _playButton;

    void Start()
    {
        // Unlock and show the cursor so the buttons can be clicked.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    public void NewGame()
    {
        RuntimeManager.PlayOneShot(_playButton);
        FindObjectOfType<LevelManager>().Generate();
        handler.weapons.Clear();
        handler.weapons.Add(Weapons.Pencil);
        handler.runDone = false;
        handler.currentHealth = handler.maxHealth;
        // Needs a SaveFile component on this same GameObject.
        this.GetComponent<SaveFile>().Save();
    }
    public void MainMenu()
    {
        RuntimeManager.PlayOneShot(_returnToMenu);
        this.GetComponent<SaveFile>().Save();
        // Saving comes first because loading this scene replaces the current one.
        SceneManager.LoadScene("MainMenu");
    }

}
