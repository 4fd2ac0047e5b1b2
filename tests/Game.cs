using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Builds the night scene as the example does, with a PlayerPrefs file of its own, and drives it.
static class Game
{
    public static void New(int seed = 1, bool touch = false)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "donuts-prefs-" + Guid.NewGuid() + ".txt"));
        UnityEngine.Random.InitState(seed);
        Reload(touch);
    }

    // A fresh scene on the same PlayerPrefs.
    public static void Reload(bool touch = false) => Engine.Load(() => NightScene.Build(touch));

    // A new scene with the story skipped: the night has begun, with enemies spawning or none.
    public static void Night(int seed = 1, bool enemies = true, bool touch = false)
    {
        New(seed, touch);
        if (!enemies) GameMaster.instance.maxEnemiesOnMap = -1;
        Tap("Cancel");
    }

    // A press that is down for one frame, one with a fixed step (or, onFixedStep false, one with
    // none), then the frames until a fixed step has used what Update latched.
    public static void Tap(string name, bool onFixedStep = true)
    {
        while (Time.fixedTime + Time.fixedDeltaTime > Time.time + 1 / 60f + 1e-4f == onFixedStep) Engine.Step();
        Input.Press(name);
        Engine.Step();
        Input.Release(name);
        for (float fixedTime = Time.fixedTime; Time.timeScale > 0 && Time.fixedTime == fixedTime;) Engine.Step();
    }

    public static void Run(float seconds) => Engine.Run(seconds);

    // The mouse over a point of the world, as the main camera sees it now.
    public static void Aim(Vector3 at)
    {
        Vector3 camera = Camera.main.transform.position;
        Input.mousePosition = new Vector3(640 + (at.x - camera.x) * 72, 360 + (at.y - camera.y) * 72, 0);
    }
    public static GameObject Find(string path) => GameObject.Find(path);
    public static T Get<T>(string path) => GameObject.Find(path).GetComponent<T>();
    public static string Text(string path) => Get<UnityEngine.UI.Text>(path).text;
    public static GameObject Player => GameObject.FindGameObjectWithTag("Player");
}
