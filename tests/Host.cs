/*
 * Runs the game in-process: each Host points GAME_DATA at its own folder and resets time, pause
 * and input state. It then registers the scenes, loads one at once and feeds commands to
 * Program.Run while capturing console output. RunProcess starts the program as a child process on
 * the same folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Common;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts a scene as the example does, in a fresh save folder, and runs typed commands.</summary>
public class Host
{
    /// <summary>
    /// A new GUID-named folder under the temp directory for each Host, so saves start empty.
    /// </summary>
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    public Host(string scene = "MechnicsScene", string dataPath = null)
    {
        // Passing an earlier Host's DataPath reopens its saves.
        DataPath = dataPath ?? DataPath;
        Environment.SetEnvironmentVariable("GAME_DATA", DataPath);
        Time.timeScale = 1;
        GameEventManager.Resume(null);
        // Time scale, pause and held keys carry over between Hosts in one process, so they are
        // reset before the scene loads.
        Run("release a", "release d", "release space", "unmouse", "untouch");
        Scenes.RegisterAll();
        Capture(() => Engine.LoadSceneNow(scene));
    }

    /// <summary>
    /// Console.Out is restored even if the action throws, though the captured text is then not
    /// returned.
    /// </summary>
    public static string Capture(Action action)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return writer.ToString();
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Run(params string[] commands) => Capture(() =>
    {
        foreach (var command in commands) Program.Run(command);
    });

    public T Find<T>(string name) where T : Component => GameObject(name).GetComponent<T>();

    public static bool Active(string name) => GameObject(name)?.activeInHierarchy == true;

    /// <summary>The mini-game's score as its UI shows it.</summary>
    public static int Score() => int.Parse(GameObject("Score").GetComponent<UnityEngine.UI.Text>().text);

    public static GameObject GameObject(string name)
    {
        // Inactive objects count too. The first match by name wins, and no match gives null, which
        // Active reads as false.
        foreach (var t in Resources.FindObjectsOfTypeAll<Transform>())
            if (t.name == name) return t.gameObject;
        return null;
    }

    /// <summary>Runs the example program itself, a new process, with the same save folder.</summary>
    public string RunProcess(string input, string scene = "MechnicsScene")
    {
        var info = new ProcessStartInfo("dotnet", "\"" + typeof(Program).Assembly.Location + "\" " + scene)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
        };
        info.Environment["GAME_DATA"] = DataPath;
        using (var process = Process.Start(info))
        {
            process.StandardInput.Write(input);
            // Closing standard input ends the child's command stream before its output is read to
            // the end.
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }
}
