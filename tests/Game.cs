using System;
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

    /// <summary>Runs frames until done, for at most the given seconds, and asserts it got done.</summary>
    public static void RunUntil(Func<bool> done, float seconds = 5)
    {
        for (int frame = 0; frame < seconds / 0.02f && !done(); frame++) Engine.Frame(0.02f);
        Assert.True(done());
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>A wave from the scene's WaveManager, as the scripts make them.</summary>
    public static Wave Wave(Vector3 origin, float angle, float width = 30, float lifetime = 1, bool ignoreCollisionEvents = false) =>
        WaveManager.wmanager.GenerateWave(origin, new Wave.WaveParams
        {
            angle = angle, width = width, speed = 3, maxLifetime = lifetime, power = 3, radius = 0.5f,
            ignoreCollisionEvents = ignoreCollisionEvents
        });
}
