/*
 * The start: a console program that plays the engine's part for this game and no more. It
 * registers the game's scenes and prefabs (built in code, blank placeholder art), loads the first
 * scene, runs the frame loop on simulated time, turns typed commands into touches and keys, and
 * prints the log and what the screen shows. Run(input, output, args) is the whole loop, so tests
 * drive the real start in-process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds one run's settings and the scene list printed by the last frame; Run builds one, calls
/// Start once, then feeds it one Execute per input line.
/// </summary>
public class GameHost
{
    /// <summary>
    /// The rate at which wait turns seconds into frames: wait 1.5 runs ceil(1.5 × 30) = 45 frames,
    /// and wait 0.01 runs ceil(0.3) = 1.
    /// </summary>
    public const int FramesPerSecond = 30;

    readonly TextWriter output;
    readonly int width;
    readonly int height;
    readonly int seed;
    readonly string saveFolder;
    /// <summary>
    /// Empty until the first Frame, so that frame prints every loaded scene.
    /// </summary>
    string lastScenes = string.Empty;

    /// <summary>
    /// Only stores the settings; nothing reaches the engine until Start.
    /// </summary>
    public GameHost(TextWriter output, int width = 1024, int height = 768, int seed = 0, string saveFolder = "save")
    {
        this.output = output;
        this.width = width;
        this.height = height;
        this.seed = seed;
        this.saveFolder = saveFolder;
    }

    /// <summary>
    /// The exit code comes from Run: 0 after a normal end, 2 after bad arguments.
    /// </summary>
    public static int Main(string[] args)
    {
        return Run(Console.In, Console.Out, args);
    }

    /// <summary>
    /// Parses [--screen WxH] [--seed N] [--save DIR], starts the game and runs one command a line
    /// until quit, Escape or the end of the input.
    /// </summary>
    public static int Run(TextReader input, TextWriter output, string[] args)
    {
        int width = 1024, height = 768, seed = 0;
        string save = "save";
        // Options are read in pairs, so a trailing option with no value is ignored: args
        // ["--seed"] never enters the loop and keeps seed 0. An unknown option prints the usage
        // and returns 2 before the engine is touched.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--screen":
                    // "800X600" becomes ["800", "600"]; both parts must be present and numeric,
                    // otherwise the index or int.Parse throws out of Run.
                    string[] size = args[i + 1].ToLowerInvariant().Split('x');
                    width = int.Parse(size[0], CultureInfo.InvariantCulture);
                    height = int.Parse(size[1], CultureInfo.InvariantCulture);
                    break;
                case "--seed":
                    seed = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                    break;
                case "--save":
                    save = args[i + 1];
                    break;
                default:
                    output.WriteLine("Usage: [--screen WxH] [--seed N] [--save DIR]");
                    return 2;
            }
        }
        GameHost host = new GameHost(output, width, height, seed, save);
        host.Start();
        string line;
        // The empty body is intended: the loop stops at end of input or as soon as Execute returns
        // false, whether from quit or from an engine quit request.
        while ((line = input.ReadLine()) != null && host.Execute(line))
        {
        }
        output.Flush();
        return 0;
    }

    /// <summary>
    /// The save folder exists before Engine.Reset receives its path. Prefabs and scene builders are
    /// in place before Splash is loaded, and the closing Frame runs Splash's first frame so its
    /// scene line prints at once.
    /// </summary>
    public void Start()
    {
        Directory.CreateDirectory(saveFolder);
        Engine.Reset(width, height, saveFolder, seed);
        Engine.Log = output;
        Prefabs.Build();
        Scenes.Register();
        Application.LoadLevel("Splash");
        Frame();
    }

    /// <summary>Runs one command; false once the game has quit.</summary>
    public bool Execute(string line)
    {
        List<string> words = Split(line);
        // A blank line is skipped without running a frame.
        if (words.Count == 0)
        {
            return true;
        }
        // Every command except quit runs at least one Frame, so time advances even on a misspelt
        // command.
        switch (words[0].ToLowerInvariant())
        {
            case "look":
                Frame();
                Look();
                break;
            case "tap":
                // The press is held for one frame and released before the next, so scripts see the
                // down and up on separate frames. An unresolved target still gets the trailing
                // frame.
                if (words.Count == 2 && Resolve(words[1], out Vector2 tapPoint))
                {
                    Engine.SetPointer(tapPoint.x, tapPoint.y, true);
                    Frame();
                    Engine.SetPointer(tapPoint.x, tapPoint.y, false);
                }
                Frame();
                break;
            case "drag":
                if (words.Count == 3 && Resolve(words[1], out Vector2 from) && Resolve(words[2], out Vector2 to))
                {
                    Engine.SetPointer(from.x, from.y, true);
                    Frame();
                    // Moves in eighths after one frame at the start point. Dragging 0,0 to 80,40
                    // visits 10,5, 20,10 … 80,40, releases there and runs one more frame: ten
                    // frames in all.
                    for (int step = 1; step <= 8; step++)
                    {
                        Vector2 at = from + (to - from) * (step / 8f);
                        Engine.SetPointer(at.x, at.y, true);
                        Frame();
                    }
                    Engine.SetPointer(to.x, to.y, false);
                }
                Frame();
                break;
            case "key":
                // The name is matched to KeyCode ignoring case, so "escape" works; any other
                // KeyCode name is accepted too.
                if (words.Count == 2 && Enum.TryParse(words[1], true, out KeyCode key))
                {
                    Engine.PressKey(key);
                }
                else
                {
                    output.WriteLine("Keys: Escape, Menu");
                }
                Frame();
                break;
            case "wait":
                float seconds = 0;
                // After a bad argument seconds is 0, so the command still waits the minimum of one
                // frame. Negative values also give one frame.
                if (words.Count != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    output.WriteLine("wait SECONDS");
                }
                int frames = Math.Max(1, (int)Math.Ceiling(seconds * FramesPerSecond));
                // Stops early once a frame raises a quit request.
                for (int i = 0; i < frames && !Engine.QuitRequested; i++)
                {
                    Frame();
                }
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("Commands: look, tap TARGET, drag TARGET TARGET, key Escape|Menu, wait SECONDS, quit");
                Frame();
                break;
        }
        // Reports quit requests raised by any frame this command ran, for example after key
        // Escape.
        return !Engine.QuitRequested;
    }

    void Frame()
    {
        Engine.Frame();
        string scenes = string.Join(", ", Engine.LoadedScenes);
        if (scenes != lastScenes)
        {
            // When the new list extends the old one, only the added scenes print: going from
            // "Night" to "Night, Menu" prints Menu alone. A replaced list, such as "Night"
            // becoming "Daylight", prints every scene.
            foreach (string scene in Engine.LoadedScenes.Skip(lastScenes.Length == 0 || !scenes.StartsWith(lastScenes) ? 0 : lastScenes.Split(", ").Length))
            {
                output.WriteLine("Scene: " + scene);
            }
            lastScenes = scenes;
        }
        if (Engine.QuitRequested)
        {
            output.WriteLine("Quit.");
        }
    }

    /// <summary>Prints the loaded scenes and mode, then each control, text, texture and object on screen.</summary>
    void Look()
    {
        // "-" stands for the mode while no Globals instance exists.
        string mode = Globals.Instance == null ? "-" : Globals.Instance.CurrentGameMode.ToString();
        output.WriteLine("Scenes: " + string.Join(", ", Engine.LoadedScenes) + " | Mode: " + mode);
        foreach (DrawnControl control in Engine.Controls)
        {
            // Values show to two decimals, positions as whole pixels with the origin at bottom
            // left, matching what tap accepts.
            string value = control.Value.HasValue ? " = " + Format(control.Value.Value) : string.Empty;
            output.WriteLine(control.Kind + " \"" + Escape(control.Text) + "\"" + value + " at " + Format(Centre(control)));
        }
        foreach (GUIElement element in Elements())
        {
            GUIText text = element as GUIText;
            output.WriteLine((text != null ? "GUIText " : "GUITexture ") + element.name
                + (text != null ? " \"" + Escape(text.text) + "\"" : string.Empty) + " at " + Format(element.GetScreenRect().center));
        }
        foreach (KeyValuePair<GameObject, Vector2> seen in WorldObjects())
        {
            output.WriteLine("Object " + seen.Key.name + " at " + Format(seen.Value));
        }
    }

    static IEnumerable<GUIElement> Elements()
    {
        // Resolve uses the same filter, so any element name that look prints can be tapped.
        return Engine.SceneObjects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.GetComponents<GUIElement>())
            .Where(e => e.enabled);
    }

    /// <summary>Active objects with a collider or an enabled renderer whose centre the main camera sees.</summary>
    static IEnumerable<KeyValuePair<GameObject, Vector2>> WorldObjects()
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            yield break;
        }
        // Iterates over a snapshot taken before the loop.
        foreach (GameObject o in Engine.SceneObjects.Where(o => o.activeInHierarchy).ToList())
        {
            Collider collider = o.GetComponent<Collider>();
            Renderer renderer = o.GetComponent<Renderer>();
            // An object needs an enabled collider or an enabled renderer to be listed.
            if ((collider == null || !collider.enabled) && (renderer == null || !renderer.enabled))
            {
                continue;
            }
            // Uses the centre of the collider's bounds when it has one; for a renderer-only
            // object, its transform position.
            Vector3 centre = collider != null && collider.enabled ? collider.bounds.center : o.transform.position;
            Vector3 point = camera.WorldToScreenPoint(centre);
            // z > 0 keeps points in front of the camera; x and y must lie on screen, edges
            // included.
            if (point.z > 0 && point.x >= 0 && point.x <= Screen.width && point.y >= 0 && point.y <= Screen.height)
            {
                yield return new KeyValuePair<GameObject, Vector2>(o, new Vector2(point.x, point.y));
            }
        }
    }

    /// <summary>
    /// A target is X,Y in screen pixels (origin bottom left), w:X,Z on the ground through the main
    /// camera, or the name of a control, a GUI element or an object in view.
    /// </summary>
    bool Resolve(string target, out Vector2 point)
    {
        point = Vector2.zero;
        // "w:3,4" and "3,4" both split into "3" and "4"; a name without a comma yields a single
        // part and falls through to name matching.
        string[] parts = target.StartsWith("w:") ? target.Substring(2).Split(',') : target.Split(',');
        if (parts.Length == 2 && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float a)
            && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float b))
        {
            if (!target.StartsWith("w:"))
            {
                point = new Vector2(a, b);
                return true;
            }
            // Without a main camera, a w: target is looked up as a literal name instead.
            if (Camera.main != null)
            {
                // The ground is the plane y = 0, so w:X,Z projects the world point (X, 0, Z).
                Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(a, 0, b));
                point = new Vector2(screen.x, screen.y);
                return true;
            }
        }
        // The first match wins, in this order: button text, then GUI element, then visible object,
        // each compared ignoring case. Labels are skipped so that text a label shares with a
        // button does not take the tap.
        foreach (DrawnControl control in Engine.Controls)
        {
            if (string.Equals(control.Text, target, StringComparison.OrdinalIgnoreCase) && control.Kind != "Label")
            {
                point = Centre(control);
                return true;
            }
        }
        foreach (GUIElement element in Elements())
        {
            if (string.Equals(element.name, target, StringComparison.OrdinalIgnoreCase))
            {
                point = element.GetScreenRect().center;
                return true;
            }
        }
        foreach (KeyValuePair<GameObject, Vector2> seen in WorldObjects())
        {
            if (string.Equals(seen.Key.name, target, StringComparison.OrdinalIgnoreCase))
            {
                point = seen.Value;
                return true;
            }
        }
        output.WriteLine("No target: " + target);
        return false;
    }

    static Vector2 Centre(DrawnControl control)
    {
        // Flips the control rect's downward y into bottom-left pixels: Rect(100, 50, 200, 40) on a
        // 768-high screen gives 200, 698.
        return new Vector2(control.Rect.x + control.Rect.width / 2f, Screen.height - (control.Rect.y + control.Rect.height / 2f));
    }

    static string Format(float value)
    {
        return Math.Round(value, 2).ToString(CultureInfo.InvariantCulture);
    }

    static string Format(Vector2 point)
    {
        // Math.Round rounds halves to even, so 2.5 prints as 2.
        return Math.Round(point.x).ToString(CultureInfo.InvariantCulture) + "," + Math.Round(point.y).ToString(CultureInfo.InvariantCulture);
    }

    static string Escape(string text)
    {
        // Null text prints as empty, and newlines are shown as \n so each item stays on one output
        // line.
        return (text ?? string.Empty).Replace("\n", "\\n");
    }

    /// <summary>Splits a command into words; "double quotes" keep a name with spaces together.</summary>
    static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        string rest = line.Trim();
        while (rest.Length > 0)
        {
            int end;
            if (rest[0] == '"')
            {
                // An unclosed quote runs to the end of the line.
                end = rest.IndexOf('"', 1);
                end = end < 0 ? rest.Length : end;
                words.Add(rest.Substring(1, end - 1));
                // Steps past the closing quote; when the quote was unclosed, end passes the length
                // and the rest becomes empty.
                end++;
            }
            else
            {
                // Only spaces separate unquoted words; a tab stays inside a word.
                end = rest.IndexOf(' ');
                end = end < 0 ? rest.Length : end;
                words.Add(rest.Substring(0, end));
            }
            rest = end >= rest.Length ? string.Empty : rest.Substring(end).TrimStart();
        }
        // tap takes one target, so `tap Start Game` is rejoined as "Start Game" with single
        // spaces, without needing quotes.
        if (words.Count > 2 && words[0].ToLowerInvariant() == "tap")
        {
            words = new List<string> { words[0], string.Join(" ", words.Skip(1)) };
        }
        return words;
    }
}
