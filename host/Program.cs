// The start of the game: builds the scenes in code, runs the player loop paced to the wall clock and turns typed
// lines into taps: `<object> <member> [argument]`, `key Escape`, `wait <seconds>`, `show`, `quit`.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

class Program
{
    static void Main() { Host.Run(Console.In); }
}

public static class Host
{
    /// <summary>
    /// Boots scene 0 and runs frames until `quit`, Application.Quit or the end of the input (after its waits).
    /// One line is carried out a frame; paced, a frame takes 0.02 s of real time.
    /// </summary>
    public static void Run(TextReader input, bool paced = true)
    {
        Scenes.Register();
        PlayerLoop.Boot(0);
        var lines = new ConcurrentQueue<string>();
        bool eof = false;
        var reader = new Thread(() =>
        {
            string l;
            while ((l = input.ReadLine()) != null) lines.Enqueue(l);
            eof = true;
        }) { IsBackground = true };
        reader.Start();
        var clock = Stopwatch.StartNew();
        long frames = 0, waitFrames = 0;
        while (!PlayerLoop.quit)
        {
            string line;
            if (waitFrames == 0 && lines.TryDequeue(out line))
            {
                var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w.Length > 0 && w[0] == "quit") break;
                if (w.Length == 2 && w[0] == "wait" && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float s))
                    waitFrames = (long)Math.Round(s / 0.02f);
                else Do(line);
            }
            else if (waitFrames == 0 && eof && lines.IsEmpty) break;
            try { PlayerLoop.Frame(); }
            catch (Exception e) { Console.WriteLine(e); }
            if (waitFrames > 0) waitFrames--;
            frames++;
            if (paced)
            {
                long ahead = frames * 20 - clock.ElapsedMilliseconds;
                if (ahead > 0) Thread.Sleep((int)ahead);
            }
        }
    }

    /// <summary>Carries out one typed line at once (`wait` runs its frames unpaced); errors are printed.</summary>
    public static void Do(string line)
    {
        var w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            if (w[0] == "show" && w.Length == 1)
            {
                foreach (var c in UnityEngine.Object.FindObjectsOfType<Behaviour>())
                    if (c.enabled && (c is Text || c is InputField))
                        Console.WriteLine(c.name + ": " + (c is Text t ? t.text : ((InputField)c).text));
            }
            else if (w[0] == "key" && w.Length == 2) Input.SimulateKeyUp((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
            else if (w[0] == "wait" && w.Length == 2) PlayerLoop.Run(float.Parse(w[1], CultureInfo.InvariantCulture));
            else if (w[0] == "quit" && w.Length == 1) PlayerLoop.quit = true;
            else if (w.Length >= 2) Tap(w[0], w[1], w.Length == 3 ? w[2] : null);
            else throw new Exception("unknown command");
        }
        catch (Exception e)
        {
            Console.WriteLine("error: " + line.Trim() + ": " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message);
        }
    }

    /// <summary>The object by tag, else by name (a copy's "(Clone)" may be left out), active objects first.</summary>
    public static GameObject Find(string name)
    {
        var all = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToList();
        var seen = new HashSet<GameObject>(all);
        for (int i = 0; i < all.Count; i++)
            foreach (Transform k in all[i].transform)
                if (seen.Add(k.gameObject)) all.Add(k.gameObject);
        return all.FirstOrDefault(g => g.tag == name) ?? all.FirstOrDefault(g => g.name == name || g.name == name + "(Clone)");
    }

    /// <summary>
    /// Calls the method, or sets (with an argument) or prints (without) the property or field, of the first of the
    /// object's components (then the object itself) that has it. A returned coroutine is started on its script.
    /// </summary>
    static void Tap(string who, string member, string arg)
    {
        var g = Find(who);
        if (g == null) throw new Exception("no object " + who);
        int n = arg == null ? 0 : 1;
        foreach (var target in g.GetComponents<Component>().Cast<object>().Append(g))
        {
            var type = target.GetType();
            foreach (var m in type.GetMethods().Where(m => m.Name == member && m.GetParameters().Length == n))
            {
                object[] args = null;
                if (n == 1 && !TryParse(arg, m.GetParameters()[0].ParameterType, out args)) continue;
                var r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
                else if (m.ReturnType != typeof(void)) Console.WriteLine(who + "." + member + " = " + r);
                return;
            }
            var p = type.GetProperty(member);
            var f = type.GetField(member);
            if (p == null && f == null) continue;
            var vt = p != null ? p.PropertyType : f.FieldType;
            if (n == 0) { Console.WriteLine(who + "." + member + " = " + (p != null ? p.GetValue(target) : f.GetValue(target))); return; }
            object[] v;
            if (!TryParse(arg, vt, out v)) throw new Exception("cannot read " + arg + " as " + vt.Name);
            if (p != null) p.SetValue(target, v[0]); else f.SetValue(target, v[0]);
            return;
        }
        throw new Exception("no member " + member + (n == 1 ? " taking one argument" : "") + " on " + who);
    }

    static bool TryParse(string s, Type t, out object[] value)
    {
        object v = null;
        var ci = CultureInfo.InvariantCulture;
        try
        {
            if (t == typeof(string) || t == typeof(object)) v = s;
            else if (t.IsEnum) v = Enum.Parse(t, s, true);
            else if (t == typeof(bool) || t.IsPrimitive) v = Convert.ChangeType(s, t, ci);
            else if (t == typeof(GameObject)) v = Find(s);
            else if (typeof(Component).IsAssignableFrom(t)) v = Find(s)?.GetComponents<Component>().FirstOrDefault(t.IsInstanceOfType);
        }
        catch (FormatException) { }
        catch (ArgumentException) { }
        value = new[] { v };
        return v != null;
    }
}
