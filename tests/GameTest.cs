using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene in a fresh save folder and drives it as a player would;
/// after each test, no message of the game may have thrown.</summary>
public abstract class GameTest : IDisposable
{
    protected static Gamemanager game => Gamemanager.instance;
    protected static Player player => Gamemanager.instance.ActivePlayer;

    protected static string start(bool freshSave = true)
    {
        if (freshSave)
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "divetest-" + Guid.NewGuid().ToString("N")));
        }
        return Host.start();
    }

    protected static string run(params string[] commands)
    {
        string status = "";
        foreach (string command in commands)
        {
            status = Host.run(command);
            Assert.DoesNotContain("no button shown", status);
        }
        return status;
    }

    /// <summary>The README's sample dive, from the lobby's or the ready screen's start to the result.</summary>
    protected static string dive(string startButton = "Canvas/Lobby/Start", string airTap = "2.35")
    {
        return run("click " + startButton, "wait 2.3", "down", "up", "wait 1.5", "down", "up", "wait 3", "down", "up",
            "wait " + airTap, "down", "wait 4", "up", "wait 1");
    }

    /// <summary>Walks off the board's end: a fail.</summary>
    protected static string walkOff(string startButton = "Canvas/Lobby/Start") => run("click " + startButton, "wait 6");

    protected static string next() => run("click Canvas/Result/Controller/Next", "wait 0.5");

    protected static Text text(string path) => Scene.find(path).GetComponent<Text>();
    protected static bool shown(string path) => GameObject.Find(path) != null;
    protected static string save() => File.ReadAllText(AppConst.CONST.SAVE_PATH);

    public void Dispose() => Assert.Empty(Loop.exceptions);
}
