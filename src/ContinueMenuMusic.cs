/*
 * When this object is destroyed, it stops the assigned FMOD event instance at once and releases
 * it.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class ContinueMenuMusic : MonoBehaviour
{
    public EventInstance mainMenuMusicInstance;

    private void OnDestroy()
    {
        mainMenuMusicInstance.stop(STOP_MODE.IMMEDIATE);
        mainMenuMusicInstance.release();
    }

}
