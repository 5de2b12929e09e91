/*
 * Keeps one menu music event playing across scenes through a static instance shared by every copy
 * of this component. The first copy to run Initialize creates and starts the event, and later
 * copies destroy themselves and leave it playing. Each frame the bus volumes are copied from the
 * handler, and the active scene index decides what happens to the music. Scene 1 hands the
 * instance to a ContinueMenuMusic object, any index above 2 stops it, and scenes 0 and 2 keep it
 * going.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using UnityEngine.SceneManagement;

public class MainMenuMusic : MonoBehaviour
{
    [SerializeField]
    private EventReference _mainMenuMusic;
    [SerializeField]
    private EventReference _playButton;
    [SerializeField]
    private EventReference _settingsButton;
    /// <summary>
    /// Static, so it outlives any single copy and lets later copies detect that music is already
    /// running.
    /// </summary>
    private static FMOD.Studio.EventInstance mainMenuMusicInstance;
    private Camera mainCamera;
    [SerializeField]
    private PlayerHandler handler;
    /// <summary>
    /// Decides whether OnDestroy stops the music; it is cleared wherever the instance must keep
    /// playing after this object goes.
    /// </summary>
    bool needsToDisable = true;
    public bool StaysOnLoad;

    private void Awake()
    {
        mainCamera = Camera.main;
        StartCoroutine(Initialize());
        // Deactivating the object also halts the Initialize coroutine just started, so no music is
        // created.
        if(_mainMenuMusic.IsNull)
        {
            gameObject.SetActive(false);
        }

        if(StaysOnLoad)
        {
            needsToDisable = false;
            DontDestroyOnLoad(gameObject);
        }
    }

    private IEnumerator Initialize()
    {
        // Waits one frame before checking or creating the shared instance.
        yield return null;
        if (!mainMenuMusicInstance.isValid())
        {
            mainMenuMusicInstance = RuntimeManager.CreateInstance(_mainMenuMusic);
            mainMenuMusicInstance.set3DAttributes(RuntimeUtils.To3DAttributes(mainCamera.transform.position));
            mainMenuMusicInstance.start();
        }
        else
        {
            // The instance belongs to the first copy, so this one leaves it playing.
            needsToDisable = false;
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        // Bus volumes are reapplied every frame, so volume changes in the handler take effect
        // immediately.
        Bus masterBus = RuntimeManager.GetBus("bus:/");
        Bus musicBus = RuntimeManager.GetBus("bus:/Music");
        Bus sfxBus = RuntimeManager.GetBus("bus:/SFX");
        Bus ambienceBus = RuntimeManager.GetBus("bus:/Ambience");
        if (masterBus.isValid())
        {
            masterBus.setVolume(handler.masterVolume);
        }
        else
        {
            Debug.LogWarning("Master Bus Not Found!");
        }
        if (musicBus.isValid())
        {
            musicBus.setVolume(handler.musicVolume);
        }
        else
        {
            Debug.LogWarning("Music Bus Not Found!");
        }
        if(sfxBus.isValid())
        {
            sfxBus.setVolume(handler.sfxVolume);
        }
        else
        {
            Debug.LogWarning("SFX Bus Not Found!");
        }
        if (ambienceBus.isValid())
        {
            ambienceBus.setVolume(handler.ambienceVolume);
        }
        else
        {
            Debug.LogWarning("Ambience Bus Not Found!");
        }
        if (SceneManager.GetActiveScene().buildIndex == 1)
        {
            GameObject continueMusic = Instantiate(new GameObject());
            continueMusic.AddComponent<ContinueMenuMusic>();
            continueMusic.GetComponent<ContinueMenuMusic>().mainMenuMusicInstance = mainMenuMusicInstance;
            needsToDisable = false;
            // release lets FMOD free the event once it stops but does not stop it, so the music
            // keeps playing under the new owner.
            mainMenuMusicInstance.release();
            Destroy(gameObject);
        }
        else if (SceneManager.GetActiveScene().buildIndex > 2)
        {
            mainMenuMusicInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            mainMenuMusicInstance.release();
            Destroy(gameObject);
        }
    }
    private void OnDestroy()
    {
        if(needsToDisable )
        {
            mainMenuMusicInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            mainMenuMusicInstance.release();
        }

    }

    public void PlayStartButton()
    {
        RuntimeManager.PlayOneShot(_playButton);
    }

    public void SettingsButton()
    {
        RuntimeManager.PlayOneShot(_settingsButton);
    }

    public void MakeDontDestroy()
    {
    }
}
