// Shared helpers for the job tests and rule tests: start a scene as a player does, hold input for frames, find objects, check the log.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    // Resets the engine with a fresh data folder (or the given one, to start again on saved data), loads the scene, runs a frame.
    // paced: frames at real time (needed whenever something shoots: Combat times shots with a real clock); false runs them at once.
    public static string Start(string scene, string data = null, int seed = 0, bool paced = true)
    {
        // Number text formats and parses the same on every machine, whatever its locale.
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        Host.Paced = paced;
        Scenes.Register();
        // Each run gets a new GUID-named folder, so no test starts on another's saved data; pass
        // the returned path back to resume it.
        data ??= Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Host.Reset(data);
        Host.Seed(seed);
        Host.LoadScene(scene);
        Host.RunFrames(1);
        return data;
    }

    // Runs n frames holding the keys (and mouse buttons Mouse0..2), then releases them.
    public static void Frames(int n, params KeyCode[] held)
    {
        foreach (var k in held) Host.SetKey(k, true);
        Host.RunFrames(n);
        foreach (var k in held) Host.SetKey(k, false);
    }

    // Presses the keys for one frame, then runs one more frame released.
    public static void Press(params KeyCode[] keys) { Frames(1, keys); Host.RunFrames(1); }

    // Presses a button of a gamepad for one frame, then runs one more frame released.
    public static void PadPress(PlayerIndex index, string button)
    {
        GamePad.SetButton(index, button, true);
        Host.RunFrames(1);
        GamePad.SetButton(index, button, false);
        Host.RunFrames(1);
    }

    // Clicks an active button or toggle by object name (or label text); fails the test if none.
    public static void Click(string name)
    {
        Assert.True(Host.Click(name), "no active button or toggle " + name);
        Host.RunFrames(1);
    }

    // The component T on the last live object named name (active or not), or the first live T anywhere when name is null.
    public static T Find<T>(string name = null) where T : class
        => Host.Objects.Where(o => o && (name == null || o.name == name)).Select(o => o.GetComponent<T>()).LastOrDefault(c => c != null);

    /// <summary>
    /// `o &amp;&amp;` uses Unity's bool conversion, which is false for destroyed objects, so those
    /// are skipped. Null when nothing matches.
    /// </summary>
    public static GameObject Object(string name) => Host.Objects.LastOrDefault(o => o && o.name == name);
    /// <summary>
    /// True if any object of that name is active, even when others of the same name are not.
    /// </summary>
    public static bool Active(string name) => Host.Objects.Any(o => o && o.name == name && o.activeInHierarchy);
    /// <summary>
    /// Null when no Text is found under that name.
    /// </summary>
    public static string Text(string name) => Find<Text>(name)?.text;

    // World point to screen pixel while the camera sits at the origin (survival): 640 + 72x, 360 + 72y.
    public static void Aim(float x, float y) => Host.MousePosition = new Vector3(640 + 72 * x, 360 + 72 * y, 0);

    /// <summary>
    /// On failure the message holds the whole log, one entry per line.
    /// </summary>
    public static void NoExceptions() => Assert.True(Host.ExceptionCount == 0, string.Join("\n", Host.Log));
}
