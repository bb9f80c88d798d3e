using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One game as the host starts it: a fresh save folder, scene 0 built by the host, the player loop run unpaced.</summary>
public class Game : IDisposable
{
    public readonly string save = Path.Combine(Path.GetTempPath(), "dragracing-test-" + Guid.NewGuid().ToString("N"));
    public readonly string relay = Path.Combine(Path.GetTempPath(), "dragracing-relay-" + Guid.NewGuid().ToString("N"));

    public Game(string player = "")
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", save);
        Environment.SetEnvironmentVariable("PLAY_GAMES_RELAY", relay);
        Environment.SetEnvironmentVariable("PLAY_GAMES_PLAYER", player);
        Start();
    }

    public GameController gc { get { return GameController.instance; } }

    /// <summary>Starts the game again on the same save, as a player does after closing it.</summary>
    public void Start()
    {
        PlayerLoop.Reset();
        // A new process would start without the race listeners (plain classes) of the last run.
        OnlineMultiManager.sInstance = null;
        NearbyMessageListener.sInstance = null;
        Scenes.Register();
        PlayerLoop.Boot(0);
        PlayerLoop.Run(4);
    }

    /// <summary>Typed lines, as the host takes them.</summary>
    public void Do(params string[] lines) { foreach (var l in lines) Host.Do(l); }

    public void Wait(float seconds) { PlayerLoop.Run(seconds); }

    /// <summary>What the game prints while the action runs.</summary>
    public string Log(Action action)
    {
        var o = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try { action(); } finally { Console.SetOut(o); }
        return w.ToString();
    }

    /// <summary>The text of the active Text named so.</summary>
    public string Text(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == name).text;
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(save, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        try { Directory.Delete(relay, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }
}
