/*
 * Runs child objects as waves in order. Each child is a wave, all are deactivated at Start, and
 * the current one is activated whenever no cooldown is running. A wave counts as cleared when it
 * has no children left, which starts a real-time cooldown and advances to the next wave. After the
 * last wave the spawner disables itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaveSpawning : MonoBehaviour
{
    public float waveCooldown;
    public bool allWavesCleared;
    private bool nextWaveReady = true;
    private List<GameObject> waveList;
    private int currentWave = 0;
    private bool waveCooldownActive = false;

    // Start is called before the first frame update
    void Start()
    {
        waveList = new List<GameObject>();

        foreach (Transform child in transform)
        {
            waveList.Add(child.gameObject);
            child.gameObject.SetActive(false);
        }

        StartWave(currentWave);
    }

    private void Update()
    {
        StartWave(currentWave);
        // Inactive waves still count their children, so an unstarted wave is not taken for
        // cleared.
        if (waveList[currentWave].transform.childCount == 0 && !allWavesCleared)
        {
            waveList[currentWave].SetActive(false);
            nextWaveReady = false;
            StartCoroutine(WaveCooldown());
            currentWave++;
        }

        if (currentWave >= waveList.Count)
        {
            currentWave = waveList.Count;
            allWavesCleared = true;
        }

        if (allWavesCleared)
        {
            gameObject.SetActive(false);
        }
    }

    public void StartWave(int index)
    {
        if (!allWavesCleared && !waveCooldownActive && nextWaveReady)
        {
            waveList[index].SetActive(true);
        }
    }

    private IEnumerator WaveCooldown()
    {
        waveCooldownActive = true;
        // Realtime wait, so the cooldown still runs when timeScale is 0.
        yield return new WaitForSecondsRealtime(waveCooldown);
        nextWaveReady = true;
        waveCooldownActive = false;
    }

}
