using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene in a fresh save folder and drives it as a player would.</summary>
public abstract class GameTest
{
    protected static string dataPath;

    protected static Gamemanager game => Gamemanager.instance;
    protected static Player player => Gamemanager.instance.ActivePlayer;

    protected static string start(bool freshSave = true)
    {
        if (freshSave)
        {
            dataPath = Path.Combine(Path.GetTempPath(), "divetest-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        }
        return Host.start();
    }

    protected static string run(params string[] commands)
    {
        string status = "";
        foreach (string command in commands) status = Host.run(command);
        return status;
    }

    /// <summary>The README's sample dive from the lobby or the ready screen to the result.</summary>
    protected static string dive(string startButton = "Canvas/Lobby/Start", string airTap = "2.35")
    {
        return run("click " + startButton, "wait 2.3", "down", "up", "wait 1.5", "down", "up", "wait 3", "down", "up",
            "wait " + airTap, "down", "wait 4", "up", "wait 1");
    }

    protected static Text text(string path) => Scene.find(path).GetComponent<Text>();
    protected static bool shown(string path) => GameObject.Find(path) != null;
}
