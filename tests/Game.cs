using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Builds the night scene as the example does, with a PlayerPrefs file of its own, and drives it.
static class Game
{
    public static void New(int seed = 1)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "donuts-prefs-" + Guid.NewGuid() + ".txt"));
        UnityEngine.Random.InitState(seed);
        Reload();
    }

    // A fresh scene on the same PlayerPrefs.
    public static void Reload(bool touch = false) => Engine.Load(() => NightScene.Build(touch));

    // A new scene with the story skipped: the night has begun, with enemies spawning or none.
    public static void Night(int seed = 1, bool enemies = true)
    {
        New(seed);
        if (!enemies) GameMaster.instance.maxEnemiesOnMap = -1;
        Tap("Cancel");
    }

    public static void Tap(string name)
    {
        Input.Press(name);
        Engine.Step();
        Input.Release(name);
    }

    public static void Run(float seconds) => Engine.Run(seconds);
    public static GameObject Find(string path) => GameObject.Find(path);
    public static T Get<T>(string path) => GameObject.Find(path).GetComponent<T>();
    public static string Text(string path) => Get<UnityEngine.UI.Text>(path).text;
    public static GameObject Player => GameObject.FindGameObjectWithTag("Player");
}
