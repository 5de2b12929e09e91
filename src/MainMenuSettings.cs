/*
 * Binds the main-menu settings widgets to a PlayerHandler in two phases. After a short delay it
 * copies the handler's stored volumes, sensitivities, resolution and propeller mode into the
 * widgets. From then on, each frame it writes the widget values back into the handler. A
 * resolution change reaches the screen only when the dropdown index differs from the last one
 * applied. The propeller toggle also sets the handler's jump power and gravity.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuSettings : MonoBehaviour
{
    [Header("Menu/ Scene References")]
    [SerializeField] private PlayerHandler handler;
    
    [Header("Settings")]
    [SerializeField] Slider xSensSlider;
    [SerializeField] Slider ySensSlider;
    [SerializeField] Slider masterVolSlider;
    [SerializeField] Slider musicVolSlider;
    [SerializeField] Slider sfxVolSlider;
    [SerializeField] Slider ambienceVolSlider;
    [SerializeField] TMP_Dropdown resolutionDropdown;
    [SerializeField] Toggle propellerToggle;
    
    private bool paramSet;
    
    private void Start()
    {
        // Throwing here stops DelayedStart from running, so paramSet stays false and Update
        // returns early on every frame.
        if (handler == null)
        {
            throw new System.NullReferenceException("Handler not set");
        }

        StartCoroutine(DelayedStart());
    }

    IEnumerator DelayedStart()
    {
        // Handler values are read only after a 0.1 second wait, and Update does nothing until
        // then.
        yield return new WaitForSeconds(0.1f);
        resolutionDropdown.value = (int)handler.resolution;
        masterVolSlider.value = handler.masterVolume;
        musicVolSlider.value = handler.musicVolume;
        sfxVolSlider.value = handler.sfxVolume;
        ambienceVolSlider.value = handler.ambienceVolume;
        xSensSlider.value = handler.xSens;
        ySensSlider.value = handler.ySens;
        propellerToggle.isOn = handler.propellerMode;
        // Set last so that Update writes back only once every widget holds the handler's values;
        // otherwise the widgets' initial values would be copied into the handler first.
        paramSet = true;
    }
    
    /// <summary>
    /// Starts at -1, which no dropdown index equals, so the first active Update applies the loaded
    /// resolution to the screen once.
    /// </summary>
    private int prevResValue = -1;
    void Update()
    {
        if (!paramSet) return;
        //Menu text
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

        // Runs every frame, so the toggle keeps overwriting the handler's jump power (12.5 or 0)
        // and gravity (0.2 or 1.75).
        if (propellerToggle.isOn)
        {
            handler.propellerMode = true;
            handler.jumpPower = 12.5f;
            handler.gravity = 0.2f;
        }
        else
        {
            handler.propellerMode = false;
            handler.jumpPower = 0;
            handler.gravity = 1.75f;

        }
    }
}
