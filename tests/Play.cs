using System;
using System.IO;
using System.Text;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, on a save file of its own, and plays command lines.
/// </summary>
public class Play
{
    public readonly string prefsPath;
    public ApplicationManager app;

    public Play(string prefsPath = null)
    {
        this.prefsPath = prefsPath ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prefs_" + Guid.NewGuid().ToString("N") + ".txt");
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", this.prefsPath);
        EngineHost.Seed(1);
        app = Scene.build();
        Commands.frames(2);
    }

    /// <summary>
    /// A new run of the player on the same save.
    /// </summary>
    public Play restart()
    {
        return new Play(prefsPath);
    }

    public string run(params string[] lines)
    {
        var output = new StringBuilder();
        foreach (var line in lines) output.Append(Commands.run(line));
        return output.ToString();
    }

    public string look()
    {
        return Commands.run("look");
    }

    public Game game => app.getGame();
    public Board board => app.getBoard();
}
