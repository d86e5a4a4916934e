// Starts the game as the example host does (GameStart.Boot, then the engine's frame loop) in a fresh
// save folder, runs the host's typed commands and keeps what the game printed.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameSession : IDisposable
{
    public readonly string Folder;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    public GameSession(string folder = null)
    {
        Folder = folder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_FOLDER", Folder);
        Console.SetOut(log);
        Host.Reset();
        GameStart.Boot();
        Host.Frame();
    }

    public string Log => log.ToString();

    /// <summary>Runs host commands; returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        int start = log.GetStringBuilder().Length;
        foreach (string command in commands) HostCommands.Execute(command, log);
        return log.ToString().Substring(start);
    }

    public void AssertNoException() => Assert.DoesNotContain("Exception:", Log);

    /// <summary>Runs the program itself as a separate process on a save folder (a real restart).</summary>
    public static string RunProgram(string folder, params string[] commands)
    {
        string file = Path.GetTempFileName();
        File.WriteAllLines(file, commands);
        var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Start.dll") + "\" \"" + file + "\"")
        { RedirectStandardOutput = true, UseShellExecute = false };
        info.Environment["GAME_FOLDER"] = folder;
        using (Process p = Process.Start(info))
        {
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Host.Reset();
    }
}
