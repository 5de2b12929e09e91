/*
 * Runs the in-game pause menu. Pause switches between paused and running, setting the time scale,
 * the free-look camera object and the menu panel, and plays FMOD one-shots. Start takes the
 * PlayerHandler from BasePlayer, caches the free-look camera's base max speeds and fills the
 * widgets from the handler. Each frame, Update scales the cached speeds by the sliders, writes the
 * settings back to the handler, applies resolution changes, shows the panel for currentMenu and
 * sets the cursor from isPaused. MainMenu saves through SaveFile and then loads the MainMenu
 * scene.
 */
using System;
using Cinemachine;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class PauseMenu : MonoBehaviour
{
    public enum Menus {
        Main,
        Settings,
        Controls,
    }

    Menus currentMenu;
    
    [HideInInspector] public bool isPaused = false;
    [SerializeField] private GameObject pauseMenu;
    [SerializeField] private GameObject pauseMain;
    [SerializeField] private GameObject pauseSettings;
    [SerializeField] private GameObject freeLook;
    [SerializeField] private GameObject[] gifs;

    [Header("Settings")]
    float sensX;
    float sensY = 1f;
    [SerializeField] Slider xSensSlider;
    [SerializeField] Slider ySensSlider;
    [SerializeField] Slider masterVolSlider;
    [SerializeField] Slider musicVolSlider;
    [SerializeField] Slider sfxVolSlider;
    [SerializeField] Slider ambienceVolSlider;
    [SerializeField] TMP_Dropdown resolutionDropdown;
    
    
    
    
    [Header("Sounds")]
    [SerializeField] EventReference _pauseOpen;
    [SerializeField] EventReference _pauseClose;
    [SerializeField] EventReference _settingsButton;
    [SerializeField] EventReference _returnToMenu;

    private PlayerHandler handler;
    
    /// <summary>
    /// Starts at -1, which matches no dropdown index, so the first Update applies the stored
    /// resolution.
    /// </summary>
    private int prevResValue = -1;
    void Start()
    {
        handler = GetComponent<BasePlayer>()._handler;
        
        // One random gif is shown at start; resuming from pause picks a new one.
        gifs[Random.Range(0, gifs.Length)].SetActive(true);
        resolutionDropdown.value = (int)handler.resolution;
        
        // Cached before any Update runs, so that scaling is always relative to the original speed.
        sensX = freeLook.GetComponent<CinemachineFreeLook>().m_XAxis.m_MaxSpeed;
        sensY = freeLook.GetComponent<CinemachineFreeLook>().m_YAxis.m_MaxSpeed;
        masterVolSlider.value = handler.masterVolume;
        musicVolSlider.value = handler.musicVolume;
        sfxVolSlider.value = handler.sfxVolume;
        ambienceVolSlider.value = handler.ambienceVolume;
        xSensSlider.value = handler.xSens;
        ySensSlider.value = handler.ySens;
    }

    // Update is called once per frame
    void Update()
    {
        // Multiplying the cached base rather than the current speed keeps it from compounding each
        // frame: a base of 300 with a slider at 0.5 always gives 150.
        freeLook.GetComponent<CinemachineFreeLook>().m_XAxis.m_MaxSpeed = sensX * xSensSlider.value;
        freeLook.GetComponent<CinemachineFreeLook>().m_YAxis.m_MaxSpeed = sensY * ySensSlider.value;
        xSensSlider.transform.parent.GetChild(0).GetComponent<TMP_Text>().text = "X Sensitivity - " + xSensSlider.value.ToString("F2");
        ySensSlider.transform.parent.GetChild(0).GetComponent<TMP_Text>().text = "Y Sensitivity - " + ySensSlider.value.ToString("F2");
        
        //Update volume values
        
        handler.masterVolume = masterVolSlider.value;
        handler.musicVolume = musicVolSlider.value;
        handler.sfxVolume = sfxVolSlider.value;
        handler.ambienceVolume = ambienceVolSlider.value;

        handler.xSens = xSensSlider.value;
        handler.ySens = ySensSlider.value;
        
        
        int CurrentResolutionValue = resolutionDropdown.value;
        if (CurrentResolutionValue != prevResValue)
        {
            Debug.Log("Resolution Changed!");
            // Indices 0 to 3 map to fixed fullscreen resolutions, and any other index falls back
            // to 1920x1080.
            switch (CurrentResolutionValue)
            {
                case 0:
                    Screen.SetResolution(1280, 720, true);
                    handler.resolution = Resolutions.r_1280x720;
                    break;
                case 1:
                    Screen.SetResolution(1440, 900, true);
                    handler.resolution = Resolutions.r_1440x900;
                    break;
                case 2:
                    Screen.SetResolution(1920, 1080, true);
                    handler.resolution = Resolutions.r_1920x1080;
                    break;
                case 3:
                    Screen.SetResolution(2560, 1440, true);
                    handler.resolution = Resolutions.r_2560x1440;
                    break;
                default:
                    Screen.SetResolution(1920, 1080, true);
                    handler.resolution = Resolutions.r_1920x1080;
                    break;
            }

            prevResValue = CurrentResolutionValue;
        }

        // Menus.Controls has no case here, so while it is current neither panel is switched by
        // this block.
        switch (currentMenu)
        {
              case Menus.Main:
                pauseMain.SetActive(true);
                pauseSettings.SetActive(false);
                break;

              case Menus.Settings:
                pauseMain.SetActive(false);
                pauseSettings.SetActive(true);
                break;
        }

        // Reasserted every frame, so the cursor is free only while isPaused is true.
        if (isPaused)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    public void Pause()
    {
        // Resuming hides every active gif and activates a random one, restores time scale 1,
        // re-enables the free-look camera, hides the panel and resets the menu to Main.
        if (isPaused)
        {
            foreach (GameObject g in gifs)
            {
                if (g.activeSelf) g.SetActive(false);
            }
            gifs[Random.Range(0, gifs.Length)].SetActive(true);

            isPaused = false;
            Time.timeScale = 1;
            freeLook.SetActive(true);
            pauseMenu.SetActive(false);
            currentMenu = Menus.Main;
            PlayPauseClose();
        }
        else
        {
            PlayPauseOpen();
            isPaused = true;
            // A time scale of 0 freezes scaled-time gameplay while the menu is open.
            Time.timeScale = 0;
            freeLook.SetActive(false);
            pauseMenu.SetActive(true);
        }
    }

    public void MainMenu()
    {
        // Acts only while paused; the time scale is reset to 1 before the scene load because
        // Time.timeScale is global and carries across scenes.
        if (isPaused)
        {
            PlayReturnToMenu();
            isPaused = false;
            Time.timeScale = 1;
            GetComponent<SaveFile>().Save();
            SceneManager.LoadScene("MainMenu");
        }
    }

    public void ChangeMenuMain()
    {
        currentMenu = Menus.Main;
    }
    public void ChangeMenuSettings()
    {
        currentMenu = Menus.Settings;
    }

    public void PlayPauseOpen()
    {
        RuntimeManager.PlayOneShot(_pauseOpen);
    }

    public void PlayPauseClose()
    {
        RuntimeManager.PlayOneShot(_pauseClose);
    }
    
    public void PlaySettingsButton()
    {
        RuntimeManager.PlayOneShot(_settingsButton);
    }
    
    public void PlayReturnToMenu()
    {
        RuntimeManager.PlayOneShot(_returnToMenu);
    }
}
