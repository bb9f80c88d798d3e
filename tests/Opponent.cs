using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The second game: the host run as its own process, with its own save, signed in as another player and meeting the
/// test's game through the same relay. Typed lines go to its input; what it prints is kept.
/// </summary>
public class Opponent : IDisposable
{
    readonly Process host;
    readonly StringBuilder output = new StringBuilder();
    readonly string save = Path.Combine(Path.GetTempPath(), "dragracing-test-" + Guid.NewGuid().ToString("N"));

    public Opponent(Game g, string player)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
        };
        start.Environment["PERSISTENT_DATA_PATH"] = save;
        start.Environment["PLAY_GAMES_PLAYER"] = player;
        start.Environment["PLAY_GAMES_RELAY"] = g.relay;
        host = Process.Start(start);
        host.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        host.BeginOutputReadLine();
        Until("Purchasing: store initialised", 20);
    }

    public string Output { get { lock (output) return output.ToString(); } }

    public void Do(params string[] lines)
    {
        foreach (var l in lines) host.StandardInput.WriteLine(l);
        host.StandardInput.Flush();
    }

    /// <summary>Runs the test's game paced to the wall clock, as the host runs, until the opponent prints `text` (after `from`).</summary>
    public void Until(string text, float seconds, int from = 0)
    {
        Live(seconds, () => Output.IndexOf(text, from) >= 0);
        Assert.True(Output.IndexOf(text, from) >= 0, "the opponent did not print \"" + text + "\":\n" + Output);
    }

    /// <summary>The value of a member of the opponent's object, as its host prints it.</summary>
    public string Ask(string obj, string member)
    {
        string key = obj + "." + member + " = ";
        int from = Output.Length;
        Do(obj + " " + member);
        Until(key, 5, from);
        string o = Output;
        int i = o.IndexOf(key, from) + key.Length;
        return o.Substring(i, o.IndexOf('\n', i) - i).TrimEnd('\r');
    }

    /// <summary>Typed lines on the test's game, its waits paced to the wall clock.</summary>
    public static void Play(params string[] lines)
    {
        foreach (var l in lines)
            if (l.StartsWith("wait ")) Live(float.Parse(l.Substring(5), System.Globalization.CultureInfo.InvariantCulture));
            else Host.Do(l);
    }

    /// <summary>Frames of the test's game paced to the wall clock, for at most `seconds` or until `done`.</summary>
    public static void Live(float seconds, Func<bool> done = null)
    {
        var clock = Stopwatch.StartNew();
        for (int i = 1; i <= Math.Round(seconds / 0.02f) && (done == null || !done()); i++)
        {
            PlayerLoop.Frame();
            long ahead = i * 20 - clock.ElapsedMilliseconds;
            if (ahead > 0) Thread.Sleep((int)ahead);
        }
    }

    public void Dispose()
    {
        try { host.Kill(true); host.WaitForExit(); } catch (InvalidOperationException) { }
        host.Dispose();
        try { Directory.Delete(save, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }
}
