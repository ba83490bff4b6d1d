/*
 * Shared harness for the tests. A module initializer points the data path at a temporary folder
 * for each process, deletes it at exit and registers the scenes before any test runs. Start resets
 * Host, writes a fixed save and loads a scene; Level does this for Antehall Scene and then runs
 * 0.2 seconds. Do feeds text commands to one shared Driver, and the lookup helpers find live
 * objects by type or name. Test parallelization is turned off because all tests share this static
 * state.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the example's scenes on the engine stand-in and drives them as the start does.</summary>
static class Game
{
    /// <summary>
    /// The process id gives each test process its own save folder.
    /// </summary>
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "slender-tests-" + Environment.ProcessId);
    /// <summary>
    /// TEST_LOG is read on every line, so Driver output is printed only while it equals 1.
    /// </summary>
    public static readonly Driver Driver = new Driver(s => { if (Environment.GetEnvironmentVariable("TEST_LOG") == "1") Console.WriteLine(s); });

    [ModuleInitializer]
    internal static void Setup()
    {
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", DataPath);
        // Only an IOException from the delete is swallowed.
        AppDomain.CurrentDomain.ProcessExit += (_, _) => { try { Directory.Delete(DataPath, true); } catch (IOException) { } };
        // Clearing Host.Output silences Host unless TEST_LOG is 1.
        if (Environment.GetEnvironmentVariable("TEST_LOG") != "1") Host.Output = null;
        Scenes.Register();
    }

    /// <summary>
    /// Reads save.dat afresh on each access, so it shows the latest write.
    /// </summary>
    public static string SaveFile => File.ReadAllText(Path.Combine(DataPath, "save.dat"));

    /// <summary>A fresh run from the named scene, with the save's flags as given.</summary>
    public static void Start(string scene, bool tutorialCompleted = true, string language = "English")
    {
        // Set on every start, so a language left by an earlier test does not carry over.
        Environment.SetEnvironmentVariable("UNITY_LANGUAGE", language);
        Host.Reset();
        SaveManager.TutorialCompleted = tutorialCompleted;
        SaveManager.Rated = true;
        SaveManager.VolumeSfx = 1f;
        SaveManager.VolumeMusic = 0.5f;
        SaveManager.Sensitivity = 0.8f;
        // Saved before the scene loads, so each run begins from these fixed settings and an empty
        // collection.
        SaveManager.CollectedItems.Clear();
        SaveManager.Save();
        Host.LoadNow(scene);
    }

    public static void Level(bool tutorialCompleted = true)
    {
        Start("Antehall Scene", tutorialCompleted);
        Host.Run(0.2f);
    }

    public static void Do(params string[] commands)
    {
        foreach (var c in commands) Driver.Execute(c);
    }

    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// Returns null when no name matches; Active is only that null check.
    /// </summary>
    public static GameObject Named(string name) =>
        Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    public static bool Active(string name) => Named(name) != null;

    /// <summary>
    /// First throws if no UILabel has the name.
    /// </summary>
    public static string Label(string name) => Object.FindObjectsOfType<UILabel>().First(l => l.name == name).text;

    /// <summary>Puts the player a step from the target toward its room's middle, facing it, and taps it on the screen.</summary>
    public static void TapFrom(Vector3 target, float distance)
    {
        var player = Find<PlayerScript>();
        var flat = new Vector3(target.x, player.transform.position.y, target.z);
        // Rooms are split at 6 on x and on z. For example, a target at x 8, z 2 gets its middle at
        // 9, 3.
        var middle = new Vector3(target.x < 6 ? 3 : 9, flat.y, target.z < 6 ? 3 : 9);
        // With distance 1.2 from 8, 2 toward 9, 3, the player lands at about 8.85, 2.85.
        var from = flat + (middle - flat).normalized * distance;
        player.transform.position = from;
        // Only the yaw of the look toward the target is kept, so the body stays upright.
        player.transform.rotation = Quaternion.Euler(0, Quaternion.LookRotation(flat - from).eulerAngles.y, 0);
        var eye = Camera.main.transform.position;
        // Pitches the camera by atan2 of the eye's height above the target over the flat distance;
        // a positive x angle tilts the view down toward the target.
        Camera.main.transform.localRotation = Quaternion.Euler(Mathf.Rad2Deg * MathF.Atan2(eye.y - target.y, distance), 0, 0);
        var screen = Camera.main.WorldToScreenPoint(target);
        Do($"tap {screen.x} {screen.y}");
    }
}
