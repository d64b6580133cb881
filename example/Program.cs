// The host, doing the engine's part: it builds the scene, runs the frames, and turns typed
// commands into touches and button clicks. After each command it prints what a player would
// see and what the stand-in services were sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Every down and up touch is raised at this one point, so no command gives a position.
    /// </summary>
    static readonly Vector2 screenCentre = new Vector2(540, 960);
    /// <summary>
    /// For each record name, how many entries status has already printed. news reads and updates
    /// it, so each block shows only what was added since the previous status.
    /// </summary>
    static readonly Dictionary<string, int> seen = new Dictionary<string, int>();

    public static void Main()
    {
        Console.WriteLine(start());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines are skipped, since an all-space command splits into no words and run
            // reads words[0].
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            Console.WriteLine(run(line));
        }
    }

    /// <summary>Loads the scene and runs its first frame, as the engine starts the game.</summary>
    public static string start()
    {
        Scene.Build();
        // Only the printed counts restart here; news also starts over on any record that has
        // shrunk.
        seen.Clear();
        Loop.Frame();
        return status();
    }

    /// <summary>click PATH, down, up or wait SECONDS; returns the status block.</summary>
    public static string run(string command)
    {
        // The split gives at most two words, so a click path stays whole: "click
        // Canvas/Lobby/Start" gives "click" and "Canvas/Lobby/Start".
        string[] words = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "click":
                // GameObject.Find skips inactive objects, so a button on a hidden panel reports as
                // not shown.
                GameObject target = words.Length > 1 ? GameObject.Find(words[1]) : null;
                Button button = target == null ? null : target.GetComponent<Button>();
                if (button == null) return "no button shown at " + (words.Length > 1 ? words[1] : "?") + "\n" + status();
                button.onClick.Invoke();
                break;
            case "down":
            case "up":
                Lean.Touch.LeanTouch.raise(words[0] == "down", screenCentre);
                break;
            case "wait":
                // Invariant culture makes "0.5" parse the same in every locale.
                Loop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            default:
                return "commands: click PATH, down, up, wait SECONDS";
        }
        return status();
    }

    static string status()
    {
        var game = Gamemanager.instance;
        var player = game.ActivePlayer;
        var text = new StringBuilder();
        text.Append($"state {game.gameState}, mode {game.gameMode}, stage {game.map.activeStage}");
        if (player != null) text.Append($", player {player.playerState}, jump {player.jumpState}, height {player.transform.position.y:0.0}");
        text.AppendLine();
        var shown = new List<string>();
        var buttons = new List<string>();
        walk(Scene.find("Canvas").transform, "Canvas", shown, buttons);
        text.AppendLine("  shown: " + string.Join(" | ", shown));
        text.AppendLine("  buttons: " + string.Join(" ", buttons));
        news(text, "sounds", AudioSource.played);
        news(text, "events", Facebook.Unity.FB.loggedEvents);
        news(text, "ads", AdManager.Instance.shown);
        news(text, "leaderboard", Social.reportedScores);
        news(text, "urls", Application.openedURLs);
        news(text, "exceptions", Loop.exceptions.ConvertAll(e => e.ToString()));
        // The trailing newline is trimmed because Main's WriteLine adds its own.
        return text.ToString().TrimEnd();
    }

    static void walk(Transform t, string path, List<string> shown, List<string> buttons)
    {
        // Returning before the children hides a whole inactive branch, such as the closed
        // SettingsPanel and its three buttons.
        if (!t.gameObject.activeSelf) return;
        var label = t.GetComponent<Text>();
        // Substring(7) drops "Canvas/", so "Canvas/InGame/FlipCount" is listed as
        // "InGame/FlipCount: 0". Empty labels are left out.
        if (label != null && label.text.Length > 0) shown.Add(path.Substring(7) + ": " + label.text);
        // Buttons keep their full path, the form click takes.
        if (t.GetComponent<Button>() != null) buttons.Add(path);
        for (int i = 0; i < t.childCount; i++) walk(t.GetChild(i), path + "/" + t.GetChild(i).name, shown, buttons);
    }

    /// <summary>What a stand-in recorded since the last status.</summary>
    static void news(StringBuilder text, string name, List<string> record)
    {
        seen.TryGetValue(name, out int from);
        // A record shorter than the saved count starts from 0, which keeps GetRange's count from
        // going negative.
        if (record.Count < from) from = 0;
        // With 2 already printed and 5 recorded, GetRange(2, 3) prints entries 2 to 4.
        if (record.Count > from) text.AppendLine($"  {name}: " + string.Join(", ", record.GetRange(from, record.Count - from)));
        seen[name] = record.Count;
    }
}
