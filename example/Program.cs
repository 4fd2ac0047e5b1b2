// The host: builds the night scene as level 0, then steps frames with the input lines it reads,
// printing the log, every UI Text that comes into view or changes, and once a second the position
// of what the camera follows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    static readonly Dictionary<Text, string> shown = new Dictionary<Text, string>();
    static float nextFollowPrint;

    public static int Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        bool touch = args.Contains("--touch");
        Engine.Load(() => NightScene.Build(touch));
        Print();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
            switch (w[0])
            {
                case "wait": for (int i = (int)Math.Round(F(1) * Engine.FrameRate); i > 0 && !Engine.quit; i--) Step(); break;
                case "press": Input.Press(w[1]); break;
                case "release": Input.Release(w[1]); break;
                case "axis": Input.SetAxis(w[1], F(2)); break;
                case "mouse": Input.mousePosition = new Vector3(F(1), F(2), 0); break;
                case "stick": GameObject.Find(w[1]).GetComponent<CNJoystick>().Touch(F(2), F(3)); break;
                case "click":
                    string[] call = w[2].Split('.');
                    Component target = GameObject.Find(w[1]).GetComponent(call[0]);
                    target.GetType().GetMethod(call[1], Type.EmptyTypes).Invoke(target, null);
                    Print();
                    break;
                default: Console.WriteLine("unknown input: " + line); break;
            }
        }
        // Plays on until the game stands still (the Restart screen, or the menu's pause) or quits.
        while (!Engine.quit && Time.timeScale > 0) Step();
        return 0;
    }

    static void Step()
    {
        Engine.Step();
        Print();
    }

    static void Print()
    {
        var inView = new HashSet<Text>(UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled));
        foreach (Text text in shown.Keys.Where(t => !inView.Contains(t)).ToList()) shown.Remove(text);
        foreach (Text text in inView)
            if (!shown.TryGetValue(text, out string before) || before != text.text)
            {
                shown[text] = text.text;
                Console.WriteLine("{0,7:0.00} {1}: {2}", Time.time, Path(text.transform), text.text);
            }
        Camera camera = Camera.main;
        Transform followed = camera != null ? camera.GetComponent<Camera2DFollow>().target : null;
        if (Time.time >= nextFollowPrint && followed != null)
        {
            Console.WriteLine("{0,7:0.00} {1} at {2}", Time.time, followed.name, followed.position);
            nextFollowPrint = Mathf.Floor(Time.time) + 1;
        }
    }

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
}
