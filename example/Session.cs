/*
 * Drives one scripted run against the built scenes and returns a log of what it observed. Frames
 * advance through Host, and each wait is capped at 600 frames, so a stalled scene ends the loop
 * instead of hanging. The log then records the level order, the blackboard's health changes, the
 * HUD text and the save file as read from disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A short session played as a user would: New Game on the main menu, then the pencil at the first
/// room's blackboard until it is gone. Returns what it printed.
/// </summary>
public static class Session
{
    public static List<string> Play(string saveFolder)
    {
        List<string> lines = new List<string>();
        Scenes scenes = new Scenes(saveFolder);
        SceneManager.LoadScene("MainMenu");
        Host.Run(0.5f);

        CameraSwitching menu = Object.FindObjectOfType<CameraSwitching>();
        menu.NewGame();
        menu.MoveToStartGame();
        // Waits for the scene change that NewGame and MoveToStartGame lead to, for at most 600
        // frames.
        for (int i = 0; i < 600 && SceneManager.GetActiveScene().name == "MainMenu"; i++) Host.Frame();
        // Slots that are still null print as (empty).
        lines.Add("Room order: " + string.Join(", ", scenes.Levels.levelOrder.Select(s => s ?? "(empty)")));
        lines.Add("Entered: " + SceneManager.GetActiveScene().name);
        Host.Run(0.2f);

        RangedEnemyAI enemy = Object.FindObjectOfType<RangedEnemyAI>();
        EnemyHandler health = enemy.handler;
        // Points the FreeLook at the body's centre, 1.5 up from the blackboard's root; the brain
        // copies this rotation onto the main camera.
        GameObject.Find("FreeLook").transform.LookAt(enemy.colliderB.transform.position + Vector3.up * 1.5f);
        PlayerControls controls = Object.FindObjectOfType<PlayerMovement>().pc;
        // Pressed once and released only after the loop.
        controls.Player.RangedAttack.Press();
        int last = health.currentHealth;
        lines.Add("Blackboard health: " + last);
        // Ends early once enemy compares equal to null, as a destroyed object does.
        for (int i = 0; i < 600 && enemy != null; i++)
        {
            Host.Frame();
            if (health.currentHealth != last)
            {
                last = health.currentHealth;
                lines.Add("Pencil hit, blackboard health: " + last);
            }
        }
        controls.Player.RangedAttack.Release();
        Host.Frame();
        lines.Add(enemy == null ? "Blackboard destroyed" : "Blackboard still standing");
        lines.Add("HUD enemy count: " + GameObject.Find("EnemyText").GetComponent<TMP_Text>().text);
        lines.Add("Save file:");
        lines.AddRange(File.ReadAllLines(Path.Combine(saveFolder, "saveFile.txt")));
        return lines;
    }
}
