// Plain stand-in for the engine: the text renderer, driven by console commands on standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    static class TextConsole
    {
        static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        static string echo;
        static float until;

        internal static void Start()
        {
            if (Array.IndexOf(Environment.GetCommandLineArgs(), "-batchmode") >= 0) return;
            new System.Threading.Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Enqueue(l); }) { IsBackground = true }.Start();
            foreach (var m in PlayerLoop.mbs.ToArray()) if (m && m.awoken) PlayerLoop.Send(m, "OnApplicationFocus", true);
        }

        internal static void After()
        {
            if (echo == null || Time.realtimeSinceStartup < until) return;
            Console.WriteLine("> " + echo);
            echo = null;
        }

        internal static void Before()
        {
            if (echo != null || !lines.TryDequeue(out var line) || line.Length == 0) return;
            echo = line;
            int i = line.IndexOf(' ');
            string cmd = i < 0 ? line : line.Substring(0, i), arg = i < 0 ? "" : line.Substring(i + 1);
            string err = null;
            switch (cmd)
            {
                case "look": Look(); break;
                case "click":
                    var s = Find(arg, x => x is Button || x is Toggle);
                    if (s == null) err = "no button " + arg;
                    else if (!s.interactable) err = "not interactable: " + arg;
                    else
                    {
                        if (EventSystem.current) EventSystem.current.SetSelectedGameObject(s.gameObject);
                        // An exception in a button's handler is logged, as the engine does, and the game goes on.
                        try { if (s is Button b) b.onClick.Invoke(); else ((Toggle)s).isOn = !((Toggle)s).isOn; }
                        catch (Exception e) { err = e.ToString(); }
                    }
                    break;
                case "type":
                    i = arg.IndexOf(' ');
                    string name = i < 0 ? arg : arg.Substring(0, i);
                    if (Find(name, x => x is InputField) is InputField f)
                    {
                        if (EventSystem.current) EventSystem.current.SetSelectedGameObject(f.gameObject);
                        f.text = i < 0 ? "" : arg.Substring(i + 1);
                    }
                    else err = "no input field " + name;
                    break;
                case "key":
                case "hold":
                case "release":
                    if (!Enum.TryParse(arg, true, out KeyCode k)) err = "no key " + arg;
                    else if (cmd == "key") Input.Tap(k);
                    else if (cmd == "hold") Input.Hold(k);
                    else Input.Release(k);
                    break;
                case "mouse":
                    var m = arg.Split(' ');
                    if (m.Length == 2 && float.TryParse(m[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float mx) && float.TryParse(m[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float my))
                    {
                        Input.axes["Mouse X"] = mx;
                        Input.axes["Mouse Y"] = my;
                    }
                    else err = "not a mouse move: " + arg;
                    break;
                case "wait":
                    if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float w)) until = Time.realtimeSinceStartup + w;
                    else err = "not a number: " + arg;
                    break;
                case "quit":
                    After();
                    PlayerLoop.Quit();
                    break;
                default: err = "unknown command " + cmd; break;
            }
            if (err != null) Console.WriteLine(err);
        }

        static IEnumerable<GameObject> Walk(GameObject g)
        {
            if (!g || !g.activeInHierarchy) yield break;
            yield return g;
            foreach (var k in g.transform.kids.ToArray())
                foreach (var x in Walk(k.go)) yield return x;
        }

        static IEnumerable<GameObject> Walk()
        {
            foreach (var g in PlayerLoop.all.ToArray())
                if (g && g.transform.parent0 == null)
                    foreach (var x in Walk(g)) yield return x;
        }

        static Selectable Sel(GameObject g)
        {
            foreach (var s in g.GetComponents<Selectable>())
                if ((s is Button || s is Toggle || s is InputField) && s.isActiveAndEnabled) return s;
            return null;
        }

        static Text Label(GameObject g) => g.GetComponentInChildren<Text>();

        static Selectable Find(string name, Func<Selectable, bool> kind)
        {
            foreach (var c in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                foreach (var g in Walk())
                    if (Sel(g) is Selectable s && kind(s) && (string.Equals(g.name, name, c) || string.Equals(Label(g)?.text, name, c))) return s;
            return null;
        }

        static string Q(string s) => "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";

        static void Look()
        {
            var skip = new HashSet<Text>();
            foreach (var g in Walk())
            {
                var s = Sel(g);
                var t = g.GetComponent<Text>();
                if (s != null)
                {
                    var l = Label(g);
                    if (l != null) skip.Add(l);
                    string kind = s is Button ? "[Button] " : s is Toggle ? "[Toggle] " : "[Input] ", on = s is Toggle o ? o.isOn ? " on" : " off" : "";
                    Console.WriteLine(kind + g.name + on + " " + Q(s is InputField f ? f.text : l?.text) + (s.interactable ? "" : " (disabled)"));
                }
                else if (t != null && t.isActiveAndEnabled && !skip.Contains(t)) Console.WriteLine("[Text] " + g.name + " " + Q(t.text) + (t.color == Color.white ? "" : " #" + ColorUtility.ToHtmlStringRGB(t.color)));
            }
        }
    }
}
