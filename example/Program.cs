// The game's start: builds the scenes, loads the start scene and runs frames on a script (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XInputDotNetPure;

public static class Program
{
    /// <summary>
    /// frame counts the frames run so far. logged counts the Host.Log entries already printed, so
    /// Flush prints each entry once.
    /// </summary>
    static int frame, logged;
    /// <summary>
    /// For each pad number, the controls held by its last pad line, which the next pad line for
    /// that number releases.
    /// </summary>
    static readonly Dictionary<int, List<string>> padHeld = new Dictionary<int, List<string>>();

    public static int Main(string[] args)
    {
        // With invariant culture, numbers parse and print with '.' whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string scene = "main", data = null, script = null;
        int? seed = null;
        for (int i = 0; i < args.Length; i++)
            switch (args[i])
            {
                // Each option takes the next argument through ++i. Any other argument is the
                // script path, and the last one given wins.
                case "--scene": scene = args[++i]; break;
                case "--data": data = Path.GetFullPath(args[++i]); break;
                case "--seed": seed = int.Parse(args[++i]); break;
                case "--fast": Host.Paced = false; break;
                case "-h": case "--help":
                    Console.WriteLine("usage: Example [--scene main|survival|story] [--data DIR] [--seed N] [--fast] [SCRIPT]   (script from stdin without SCRIPT)");
                    return 0;
                default: script = args[i]; break;
            }
        // Scenes are registered before the host is reset and a scene is loaded. The seed, if
        // given, is applied between the two.
        Scenes.Register();
        Host.Reset(data);
        if (seed.HasValue) Host.Seed(seed.Value);
        Host.LoadScene(scene);
        // Prints what the log collected while loading, stamped with frame 0.
        Flush();
        // The script comes from the named file, or from standard input when none was given.
        using (var reader = script == null ? Console.In : new StreamReader(script))
        {
            string line;
            int n = 0;
            while ((line = reader.ReadLine()) != null && !Host.QuitRequested)
            {
                n++;
                // Text after '#' is dropped. A null separator splits on any whitespace, so blank
                // and comment-only lines give no tokens and are skipped.
                var t = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (t.Length == 0) continue;
                // Only format, argument and index errors are reported, with the script line
                // number, after which the next line runs. For example, "abc" in the frame count
                // gives a FormatException.
                try { Run(t); }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
                { Console.WriteLine($"script line {n}: {line.Trim()}: {e.Message}"); }
            }
        }
        Flush();
        // Printed only when a quit request ended the run.
        if (Host.QuitRequested) Console.WriteLine($"[frame {frame}] Application.Quit");
        return 0;
    }

    static void Run(string[] t)
    {
        // The named commands run without advancing time. Any other line is a frame count followed
        // by key names.
        switch (t[0])
        {
            case "show": Show(); return;
            case "mouse": Host.MousePosition = new Vector3(F(t[1]), F(t[2]), 0); return;
            case "click":
                // The words after "click" are joined back with single spaces, so labels may
                // contain spaces.
                if (!Host.Click(string.Join(" ", t.Skip(1)))) Console.WriteLine($"[frame {frame}] click: no active button or toggle '{string.Join(" ", t.Skip(1))}'");
                Flush();
                return;
            case "slide":
                // The last matching active slider in Host.Objects is used. A slider that is not
                // interactable is left unchanged without a message.
                var s = Host.Objects.LastOrDefault(o => o.name == t[1] && o.activeInHierarchy && o.GetComponent<Slider>() != null)?.GetComponent<Slider>();
                if (s == null) Console.WriteLine($"[frame {frame}] slide: no active slider '{t[1]}'");
                else if (s.interactable) s.value = F(t[2]);
                return;
            case "pad": Pad(int.Parse(t[1]), t.Skip(2).ToArray()); return;
        }
        int frames = int.Parse(t[0]);
        // Key names are parsed without regard to case. For example, "30 space rightarrow" holds
        // Space and RightArrow for 30 frames.
        var keys = t.Skip(1).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToList();
        foreach (var k in keys) Host.SetKey(k, true);
        // The UI axes of the project's input settings: the arrow keys.
        Host.SetAxis("Horizontal_UI", (keys.Contains(KeyCode.RightArrow) ? 1 : 0) - (keys.Contains(KeyCode.LeftArrow) ? 1 : 0));
        Host.SetAxis("Vertical_UI", (keys.Contains(KeyCode.UpArrow) ? 1 : 0) - (keys.Contains(KeyCode.DownArrow) ? 1 : 0));
        // Log lines are flushed after each frame, so they carry the frame they appeared in. A quit
        // request stops the loop early.
        for (int i = 0; i < frames && !Host.QuitRequested; i++) { Host.Frame(); frame++; Flush(); }
        // Keys and UI axes are released after the batch, so keys are held only for the frames of
        // their own line.
        foreach (var k in keys) Host.SetKey(k, false);
        Host.SetAxis("Horizontal_UI", 0);
        Host.SetAxis("Vertical_UI", 0);
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // pad K connect|disconnect, or pad K BUTTON... (held until the next pad K line); sticks LeftStick=X,Y RightStick=X,Y, triggers LeftTrigger=V RightTrigger=V.
    static void Pad(int k, string[] what)
    {
        // Pad numbers start at 1, so pad 1 maps to PlayerIndex.One. A connect or disconnect line
        // leaves the held controls as they are.
        var p = (PlayerIndex)(k - 1);
        if (what.Length == 1 && what[0] == "connect") { GamePad.Connect(p); return; }
        if (what.Length == 1 && what[0] == "disconnect") { GamePad.Disconnect(p); return; }
        // Controls from this pad's previous line are released first: sticks go back to 0,0,
        // triggers to 0, and buttons up.
        if (padHeld.TryGetValue(k, out var old))
            foreach (var b in old)
                if (b.EndsWith("Stick=")) GamePad.SetThumbStick(p, b.StartsWith("Left"), 0, 0);
                else if (b.EndsWith("Trigger=")) GamePad.SetTrigger(p, b.StartsWith("Left"), 0);
                else GamePad.SetButton(p, b, false);
        var held = padHeld[k] = new List<string>();
        foreach (var w in what)
        {
            var kv = w.Split('=');
            if (kv.Length == 1) { GamePad.SetButton(p, w, true); held.Add(w); continue; }
            // For example, "LeftStick=0.5,-1" sets the left stick to (0.5, -1). A stick given one
            // value has y set to 0.
            var v = kv[1].Split(',').Select(F).ToArray();
            if (kv[0].EndsWith("Stick")) GamePad.SetThumbStick(p, kv[0].StartsWith("Left"), v[0], v.Length > 1 ? v[1] : 0);
            else if (kv[0].EndsWith("Trigger")) GamePad.SetTrigger(p, kv[0].StartsWith("Left"), v[0]);
            else throw new ArgumentException("unknown pad control " + kv[0]);
            // Sticks and triggers are stored with a trailing '=' so the release step can tell them
            // apart from buttons.
            held.Add(kv[0] + "=");
        }
    }

    // New lines of the game's log (exceptions), as they appear.
    static void Flush()
    {
        for (; logged < Host.Log.Count; logged++) Console.WriteLine($"[frame {frame}] {Host.Log[logged].TrimEnd()}");
    }

    /// <summary>
    /// Prints x and y only, with at most two decimals, such as "(2.5, 0)".
    /// </summary>
    static string V(Vector3 v) => $"({v.x:0.##}, {v.y:0.##})";

    // What a player sees: open panels, the canvas' texts, sliders, toggles and images (and the selected control), the camera,
    // the background, the aim lines, the actors, power-ups and the music.
    static void Show()
    {
        Console.WriteLine($"== frame {frame} (t {Time.time:0.00}s{(Time.timeScale == 0 ? ", time stopped" : "")}) scene {Host.CurrentScene} ==");
        // The implicit bool conversion of UnityEngine.Object drops destroyed objects as well as
        // null ones.
        var live = Host.Objects.Where(o => o && o.activeInHierarchy).ToList();
        Console.WriteLine("panels: " + string.Join(", ", live.Where(o => o.tag == "Panel").Select(o => o.name))
            + (Manager.UI?.CurrentPanel != null ? $" (current {Manager.UI.CurrentPanel.name})" : ""));
        var canvas = GameObject.Find("Canvas");
        // Each child of the canvas is printed by Ui.
        if (canvas) foreach (Transform c in canvas.transform) Ui(c, "  ");
        if (Camera.main != null)
            Console.WriteLine($"camera at {V(Camera.main.transform.position)} size {Camera.main.orthographicSize:0.##}");
        var bg = live.FirstOrDefault(o => o.name == "Background")?.GetComponent<SpriteRenderer>();
        if (bg != null) Console.WriteLine($"background alpha {bg.color.a:0.##}");
        if (Manager.Game?.playerAimLine != null)
            Console.WriteLine($"aim lines: player {(Manager.Game.playerAimLine.activeInHierarchy ? "shown" : "hidden")}, buddy {(Manager.Game.buddyAimLine.activeInHierarchy ? "shown" : "hidden")}");
        foreach (var o in live)
        {
            // Actors print as their concrete type with health and armor. Objects without an Actor
            // are printed only if they hold a PowerUp or an Item.
            var a = o.GetComponent<Actor>();
            if (a != null)
                Console.WriteLine($"{a.GetType().Name} {o.name} at {V(o.transform.position)} health {a.Health:0.#}/{a.MaxHealth} armor {a.Armor:0.#}/{a.MaxArmor}{(a.IsDead ? " dead" : "")}");
            else if (o.GetComponent<PowerUp>() != null || o.GetComponent<Item>() != null)
                Console.WriteLine($"{(o.GetComponent<PowerUp>() != null ? "PowerUp" : "Item")} {o.name} at {V(o.transform.position)}");
        }
        var m = Manager.Audio?.Music;
        if (m != null)
            Console.WriteLine($"music: {m.clip?.name ?? "none"} {(m.isPlaying ? "playing" : "stopped")} volume {m.volume:0.##}{(m.mute ? " muted" : "")}"
                + $" (master {Manager.Audio.MasterVolume:0.##} music {Manager.Audio.MusicVolume:0.##} sound {Manager.Audio.SoundVolume:0.##}{(Manager.Audio.SoundOn ? "" : " sound off")})");
    }

    static void Ui(Transform t, string indent)
    {
        var o = t.gameObject;
        // Inactive objects and their children are skipped. So is a Text directly under a Button,
        // whose text already appears on the button's own line.
        if (!o.activeSelf || t.parent.GetComponent<Button>() != null && o.GetComponent<Text>() != null) return;
        var parts = new List<string>();
        var text = o.GetComponent<Text>();
        if (text != null) parts.Add($"\"{text.text}\"");
        var s = o.GetComponent<Slider>();
        if (s != null) parts.Add($"slider {s.value:0.##}/{s.maxValue:0.##}");
        var tg = o.GetComponent<Toggle>();
        if (tg != null) parts.Add("toggle " + (tg.isOn ? "on" : "off"));
        var img = o.GetComponent<Image>();
        // Fill images are left out, since the slider line already gives the value.
        if (img != null && o.name != "Fill") parts.Add($"image {img.sprite?.name ?? "-"}{(img.color.a < 1 ? $" alpha {img.color.a:0.##}" : "")}");
        var sel = o.GetComponent<Selectable>();
        if (sel is Button) parts.Add($"button \"{o.GetComponentInChildren<Text>()?.text}\"");
        if (sel != null && !sel.interactable) parts.Add("(disabled)");
        if (sel != null && EventSystem.current?.currentSelectedGameObject == o) parts.Add("[selected]");
        var anim = o.GetComponent<Animator>();
        if (anim != null && !string.IsNullOrEmpty(anim.CurrentState)) parts.Add("anim " + anim.CurrentState);
        // Objects with nothing to show are not printed unless they are panels. Their children then
        // keep the same indent instead of going one step deeper.
        bool shown = parts.Count > 0 || o.tag == "Panel";
        if (shown) Console.WriteLine($"{indent}{o.name}: {string.Join(" ", parts)}");
        foreach (Transform c in t) Ui(c, shown ? indent + "  " : indent);
    }
}
