using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh game for each test, driven through the host's command runner; saves go to a
/// temporary home folder.
/// </summary>
public class Game
{
    static Game()
    {
        string home = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
    }

    public readonly CommandRunner Runner = new CommandRunner();

    public Game(string scene = CommandRunner.FirstScene)
    {
        Runner.Start(scene);
    }

    /// <summary>Runs commands, one a line; returns what the last one printed.</summary>
    public string Do(params string[] commands)
    {
        string output = "";
        foreach (var command in commands)
        {
            output = Runner.Execute(command);
            Assert.False(output.StartsWith("error"), command + ": " + output);
        }
        return output;
    }

    public string Scene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    public static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>The main screen with a repeatable chance, past the first morning's telegram.</summary>
    public static Game MainScreen(int seed = 7)
    {
        UnityEngine.Random.InitState(seed);
        var game = new Game("main_screen");
        game.Do("wait 0.5", "click Telegram/Send");
        return game;
    }

    /// <summary>Runs frames until done (asked every 0.1 s), at most the seconds given.</summary>
    public bool Until(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += 0.1f)
            Do("wait 0.1");
        return done();
    }

    public static T Get<T>(string path) where T : Component
    {
        return CommandRunner.Resolve(path).GetComponent<T>();
    }

    public static string Text(string path)
    {
        return Get<UnityEngine.UI.Text>(path).text;
    }
}
