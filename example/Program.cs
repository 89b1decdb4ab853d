/*
 * Builds the mission scene and drives it from the command line the way the engine would. Main
 * stores the mode and level in PlayerPrefs, points Engine.sceneBuilder at MissionScene.Build and
 * loads scene 1. The builder must be set before that load, since LoadLevel calls it and then sends
 * Awake. Each later argument is one step: a button press, an enemy kill, a quit, or a run of
 * frames. After every step, Report prints the scene's state, and the prefs the run left behind are
 * printed at the end.
 */
using System;
using System.Globalization;
using System.Linq;
using FyberPlugin;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene 1, the mission scene, in its plainest form: the objects that LevelControl looks up. Any
/// other scene, such as the menu (0), is left empty.
/// </summary>
public static class MissionScene
{
    public static void Build(int index)
    {
        // Any other index, such as the menu (0) loaded by Home or Next, leaves the scene with no
        // objects, so Report prints "empty".
        if (index != 1)
        {
            return;
        }
        GameObject player = new GameObject("Player");
        // The gun sits under Player/FPSmain, and all three are active, because GameObject.Find in
        // Report only finds objects that are active up the whole chain.
        Child(Child(player, "FPSmain", true), "M24_Gun", true).AddComponent<Gun>();
        GameObject canvas = new GameObject("Canvas");
        // Text_1 to Text_10 start hidden; the tests expect only the one matching the opened level
        // to be shown after load.
        for (int i = 1; i <= 10; i++)
        {
            Child(canvas, "Text_" + i, false);
        }
        foreach (string name in new[] { "Mission Text", "Slider", "4x", "8x", "ScopeText" })
        {
            Child(canvas, name, true);
        }
        // Components are added in this order, and Send walks them in that order, so Awake reaches
        // ShowAds before LevelControl.
        GameObject manager = new GameObject("GameManager");
        manager.AddComponent<AudioSource>();
        manager.AddComponent<ShowAds>();
        LevelControl control = manager.AddComponent<LevelControl>();
        control.Player = player;
        control.text = Child(canvas, "Timer", true).AddComponent<Text>();
        control.GameOver = Child(canvas, "GameOver", false);
        control.GameWin = Child(canvas, "GameWin", false);
        control.PausePanel = Child(canvas, "PausePanel", false);
        control.PauseButton = Child(canvas, "PauseButton", true);
        control.Levels = new GameObject[10];
        // Each level starts inactive, so its enemies are not found by tag until that level is
        // shown.
        for (int i = 0; i < 10; i++)
        {
            control.Levels[i] = new GameObject("Level_" + (i + 1));
            control.Levels[i].SetActive(false);
            // Two enemies per level, so the last-enemy case can be reached by two kills.
            Child(control.Levels[i], "Enemy", true).tag = "Enemy";
            Child(control.Levels[i], "Enemy", true).tag = "Enemy";
        }
    }

    /// <summary>
    /// SetActive sets only the child's own flag; the child counts as active only if every parent is
    /// active too.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, bool active)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.SetActive(active);
        return child;
    }
}

/// <summary>
/// Does the engine's part: stores the menu's pick, loads the mission scene, runs frames and presses
/// the buttons, printing the scene's state after each step.
/// </summary>
public static class Program
{
    private const string Usage = "usage: dotnet run --project example -- MODE LEVEL [wait=SECONDS | kill | pause | resume | restart | home | next | quit] ...";

    public static int Main(string[] args)
    {
        // Both a mode and an integer level are required; otherwise the usage is printed and the
        // exit code is 2.
        if (args.Length < 2 || !int.TryParse(args[1], out int level))
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        Engine.sceneBuilder = MissionScene.Build;
        // The pick is stored before the load, so the scene's Awake can read it.
        PlayerPrefs.SetString("Mode", args[0]);
        PlayerPrefs.SetInt("Level", level);
        Application.LoadLevel(1);
        Report("load");
        foreach (string step in args.Skip(2))
        {
            // The controller is looked up again at each step because restart, home and next reload
            // the scene. After home, it is null, and later button steps do nothing.
            LevelControl control = GameObject.Find("GameManager")?.GetComponent<LevelControl>();
            switch (step)
            {
                case "kill":
                    // Deactivates the first active Enemy only; with two per level, two kills are
                    // needed to clear one.
                    GameObject.FindWithTag("Enemy")?.SetActive(false);
                    break;
                case "pause":
                    control?.PauseBtn();
                    break;
                case "resume":
                    control?.Resume();
                    break;
                case "restart":
                    control?.Restart();
                    break;
                case "home":
                    control?.Home();
                    break;
                case "next":
                    control?.Next();
                    break;
                case "quit":
                    Engine.Quit();
                    break;
                default:
                    // For example, wait=35.1 runs Math.Round(35.1 / 0.02) = 1755 frames of 0.02
                    // seconds each.
                    if (!step.StartsWith("wait=") || !float.TryParse(step.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    {
                        Console.Error.WriteLine("unknown step: " + step);
                        Console.Error.WriteLine(Usage);
                        return 2;
                    }
                    Engine.Run(seconds);
                    break;
            }
            Report(step);
            // Steps after quit are ignored.
            if (step == "quit")
            {
                break;
            }
        }
        string[] flags = { "Show", "MissionZero", "MissionOne", "MissionTwo", "MissionThree", "MissionFour", "MissionSix", "MissionSeven", "MissionEight", "MissionNine", "MissionTen" };
        // Only flags that are set to a non-empty value and level_N keys that are nonzero are
        // printed.
        Console.WriteLine("prefs: Mode=" + PlayerPrefs.GetString("Mode") + " Level=" + PlayerPrefs.GetInt("Level")
            + string.Concat(flags.Where(key => PlayerPrefs.GetString(key) != "").Select(key => " " + key + "=" + PlayerPrefs.GetString(key)))
            + string.Concat(Enumerable.Range(1, 10).Select(n => "level_" + n).Where(key => PlayerPrefs.GetInt(key) != 0).Select(key => " " + key + "=" + PlayerPrefs.GetInt(key))));
        return 0;
    }

    private static void Report(string step)
    {
        // The canvas is found only while scene 1 is loaded.
        GameObject canvas = GameObject.Find("Canvas");
        string state = "empty";
        if (canvas)
        {
            // "shown" lists the canvas's direct children whose own flag is active.
            state = "timer " + canvas.transform.Find("Timer").GetComponent<Text>().text
                + " | clip " + GameObject.Find("M24_Gun").GetComponent<Gun>().Clip
                + " | shown " + string.Join(", ", canvas.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.gameObject.name))
                + " | enemies " + GameObject.FindGameObjectsWithTag("Enemy").Length;
        }
        Console.WriteLine(step + ": scene " + Application.loadedLevel + " | " + state + " | timeScale " + Time.timeScale + " | interstitials " + Interstitial.shown);
    }
}
