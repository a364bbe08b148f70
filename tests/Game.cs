using BatGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game as the engine does: scenes through Scenes, frames of 0.02 s.</summary>
static class Game
{
    /// <summary>A reset world with the scene loaded and its scripts started.</summary>
    public static void Load(string scene)
    {
        Scenes.Setup();
        SceneManager.LoadScene(scene);
        Run(0.04f);
    }

    public static void Run(float seconds)
    {
        for (int frame = 0; frame < Mathf.CeilToInt(seconds / 0.02f - 0.001f); frame++) Engine.Frame(0.02f);
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
}
