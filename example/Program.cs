/*
 * Drives a whole session with no player at the keyboard. Each step sets input, clicks a button or
 * fires a trigger, then Run advances fixed frames so the scripts can react. Setup comes first
 * because its Reset drops every sceneLoaded handler, and the logging handler added after it has to
 * survive. Main returns 0 only if the session ends on the Credits scene.
 */
using System;
using BatGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part for one short session: the title, the Sandbox with its two levels, then the credits.
/// </summary>
static class Program
{
    static LevelData built;

    static void Run(float seconds)
    {
        // Advances the game in 0.02-second frames, so 0.5 seconds is about 25 frames and 2 seconds
        // about 100. It stops early once Application.isPlaying goes false.
        for (int frame = 0; frame < Mathf.CeilToInt(seconds / 0.02f) && Application.isPlaying; frame++)
        {
            Engine.Frame(0.02f);
            var map = GameObject.Find("Tilemap")?.GetComponent<Tilemap>();
            // Compares against the last LevelData reported, by reference. Each level switch, the
            // first build included, prints exactly once.
            if (map != null && map.data != built)
            {
                built = map.data;
                Console.WriteLine($"== Level built: {built.name}, {built.width}x{built.height} tiles, {map.entities.Count} entities");
            }
        }
    }

    static int Main()
    {
        Scenes.Setup();
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"== Scene loaded: {scene.name}");
        SceneManager.LoadScene("_Scenes/Main_Menu");
        Run(0.5f);

        Console.WriteLine("-- The player clicks Start");
        GameObject.Find("StartButton").GetComponent<Button>().onClick.Invoke();
        Run(0.5f);

        Console.WriteLine("-- The player aims at the amplifier and clicks");
        Engine.SetMouse(GameObject.Find("Amplifier").transform.position);
        Engine.PressKey(KeyCode.Mouse0);
        Run(2);

        Console.WriteLine("-- The player flies right");
        var bat = GameObject.Find("Bat");
        Engine.SetAxis("Horizontal", 1);
        Run(0.5f);
        Engine.SetAxis("Horizontal", 0);
        Console.WriteLine($"   the bat is at {bat.transform.position}");

        // Repeats for as long as the Sandbox stays active. Each pass looks up the current
        // tilemap's goal again and sends it the bat's collider, so one pass is made for each level
        // reached.
        while (Application.isPlaying && SceneManager.GetActiveScene().name == "Sandbox")
        {
            Console.WriteLine("-- The bat enters the goal");
            var goal = GameObject.Find("Tilemap").GetComponent<Tilemap>().goalZone;
            goal.gameObject.SendMessage("OnTriggerEnter2D", bat.GetComponent<Collider2D>());
            Run(0.5f);
        }
        Run(0.5f);
        return SceneManager.GetActiveScene().name == "Credits" ? 0 : 1;
    }
}
