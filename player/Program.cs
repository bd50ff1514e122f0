// The host's part of what Unity does for the game: sets the engine stand-in's paths, builds the scene
// (Scene.cs) and runs frames in game time while reading commands, one a line, from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Opencoding.Console;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 1f / 30f;

    public static int Main(string[] args)
    {
        Start(args);
        // As a person would, let the boot end (at most 30 s of game time) before the first command.
        for (float t = 0f; t < 30f && GameManager.Instance.LoadingScreen.activeSelf; t += FrameTime)
        {
            Host.Step(FrameTime);
        }
        // One more frame, so the home menu's buttons have started.
        Host.Step(FrameTime);
        Host.Output.Write(DescribeScreen());
        RunCommands(Console.In);
        return 0;
    }

    /// <summary>
    /// Sets the paths (--data DIR, default ./save) and builds the scene.
    /// </summary>
    public static void Start(string[] args)
    {
        string dataDir = "save";
        int dataIdx = Array.IndexOf(args, "--data");
        if (dataIdx >= 0 && dataIdx + 1 < args.Length)
        {
            dataDir = args[dataIdx + 1];
        }
        dataDir = Path.GetFullPath(dataDir);
        string streamingDir = Path.Combine(dataDir, "StreamingAssets");
        Directory.CreateDirectory(streamingDir);
        Host.SetPaths(Path.Combine(FindRepoRoot(), "src", "Resources"), dataDir, streamingDir);
        Scene.Build();
    }

    static string FindRepoRoot()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (File.Exists(Path.Combine(dir.FullName, "Game.sln")))
                {
                    return dir.FullName;
                }
            }
        }
        throw new DirectoryNotFoundException("No folder with Game.sln above " + Directory.GetCurrentDirectory());
    }

    public static void RunCommands(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            if (!RunCommand(line.Trim()))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Runs one command; false on quit. Input commands run two frames, so their effect shows.
    /// </summary>
    public static bool RunCommand(string line)
    {
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return true;
        }
        string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
        Host.Output.WriteLine("> " + line);
        switch (words[0])
        {
            case "quit":
                return false;
            case "wait":
                float seconds;
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    goto default;
                }
                Host.Run(seconds);
                break;
            case "tap":
                Host.QueueTap();
                Steps(2);
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(arg, true, out key))
                {
                    goto default;
                }
                Host.QueueKey(key);
                Steps(2);
                break;
            case "click":
                Host.Step(FrameTime, () => Click(arg));
                Steps(1);
                break;
            case "app":
                // As a phone sends the app to the background and brings it back.
                if (arg != "pause" && arg != "resume")
                {
                    goto default;
                }
                bool background = arg == "pause";
                if (background)
                {
                    Host.SendApplicationFocus(false);
                }
                Host.SendApplicationPause(background);
                if (!background)
                {
                    Host.SendApplicationFocus(true);
                }
                Steps(2);
                break;
            case "console":
                DebugConsole.RunCommand(arg);
                Steps(2);
                break;
            case "screen":
                Host.Output.Write(DescribeScreen());
                break;
            default:
                Host.Output.WriteLine("unknown command: " + line + " (wait S, tap, key NAME, click NAME, app pause|resume, console COMMAND ARGS, screen, quit)");
                break;
        }
        return true;
    }

    static void Steps(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Step(FrameTime);
        }
    }

    /// <summary>
    /// Pointer down, up and onClick on the active, interactable button of that name; else an OnGUI button.
    /// </summary>
    static void Click(string name)
    {
        Button button = Host.AllGameObjects
            .Where(go => string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase) && go.activeInHierarchy)
            .Select(go => go.GetComponent<Button>())
            .FirstOrDefault(b => b != null && b.enabled && b.IsInteractable());
        if (button == null)
        {
            Host.QueueGuiClick(name);
            return;
        }
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        foreach (IPointerDownHandler handler in button.GetComponents<IPointerDownHandler>())
        {
            handler.OnPointerDown(pointer);
        }
        foreach (IPointerUpHandler handler in button.GetComponents<IPointerUpHandler>())
        {
            handler.OnPointerUp(pointer);
        }
        button.onClick.Invoke();
    }

    /// <summary>
    /// The active screens and popups, each with the texts, numbers and buttons shown in it.
    /// </summary>
    public static string DescribeScreen()
    {
        StringBuilder sb = new StringBuilder();
        foreach (GameObject screen in Scene.Screens.Where(s => s != null && s.activeInHierarchy))
        {
            List<string> items = new List<string>();
            Describe(screen.transform, items, true);
            sb.AppendLine("[" + screen.name + "] " + string.Join(" | ", items));
        }
        return sb.ToString();
    }

    static void Describe(Transform t, List<string> items, bool isRoot, bool inButton = false)
    {
        if (!t.gameObject.activeSelf || (!isRoot && Scene.Screens.Contains(t.gameObject)))
        {
            return;
        }
        Button button = t.GetComponent<Button>();
        if (button != null)
        {
            // A button shows as (Name: its label), with (disabled) when it cannot be clicked.
            List<string> label = new List<string>();
            foreach (Transform child in t)
            {
                Describe(child, label, false, true);
            }
            items.Add("(" + t.name + (label.Count > 0 ? " " + string.Join(" ", label) : "") + (button.IsInteractable() ? "" : ", disabled") + ")");
            return;
        }
        Text text = t.GetComponent<Text>();
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
        {
            items.Add((inButton ? "" : t.name + " ") + "\"" + text.text.Replace("\n", " ") + "\"");
        }
        BitmapDigitDisplay digits = t.GetComponent<BitmapDigitDisplay>();
        if (digits != null && !string.IsNullOrEmpty(digits.TextValue))
        {
            items.Add((inButton ? "" : t.name + " ") + digits.TextValue);
        }
        foreach (Transform child in t)
        {
            Describe(child, items, false, inButton);
        }
    }
}
