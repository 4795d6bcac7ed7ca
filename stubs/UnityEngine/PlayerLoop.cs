// Plain stand-in for the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal static List<MonoBehaviour> mbs = new List<MonoBehaviour>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<(Object o, float t)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        static List<Behaviour> pending;
        static Action scene;
        static bool reload;
        static int frame;
        static float fixedTime, last;

        public static void Run(Action scene0)
        {
            scene = scene0;
            Load();
            TextConsole.Start();
            for (;;) { RunFrame(); TextConsole.After(); TextConsole.Before(); }
        }

        static void Load()
        {
            var p = pending = new List<Behaviour>();
            scene();
            pending = null;
            foreach (var b in p) Refresh(b);
        }

        internal static void LoadScene() => reload = true;

        public static void RunFrame()
        {
            float start = Time.realtimeSinceStartup, dt = Math.Min(start - last, 1 / 3f), target = Time.time + dt * Time.timeScale;
            last = start;
            frame++;
            void Now() { Time.time = target; Time.deltaTime = dt * Time.timeScale; }
            Now();
            Starts();
            while (Time.fixedDeltaTime > 0 && fixedTime + Time.fixedDeltaTime <= target)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.time = fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics.Step();
                Resume(0);
            }
            Now();
            Starts();
            Each("Update");
            Resume(1);
            Each("LateUpdate");
            // OnGUI runs once per frame here, where Unity calls it once for each GUI event, often
            // several times a frame.
            Each("OnGUI");
            Resume(2);
            Destroys();
            Input.EndFrame();
            all.RemoveAll(g => g.dead);
            mbs.RemoveAll(m => m.dead);
            if (reload)
            {
                reload = false;
                foreach (var g in all.ToArray()) if (g.transform.parent0 == null) Kill(g);
                all.Clear(); mbs.Clear(); routines.Clear(); doomed.Clear();
                Load();
            }
            // With no target set, frames are paced to 60 a second, whereas Unity on desktop then
            // runs as fast as it can unless vsync limits it.
            int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            float wait = start + 1f / fps - Time.realtimeSinceStartup;
            if (wait > 0) Thread.Sleep((int)(wait * 1000));
        }

        internal static void Quit()
        {
            foreach (var m in mbs.ToArray()) if (m && m.awoken) Send(m, "OnApplicationQuit");
            // Exits right after OnApplicationQuit, without the OnDisable and OnDestroy calls Unity
            // makes as it tears the scene down.
            Environment.Exit(0);
        }

        static void Starts()
        {
            foreach (var m in mbs.ToArray())
                if (!m.started && m && m.awoken && m.isActiveAndEnabled)
                {
                    m.started = true;
                    if (Send(m, "Start") is IEnumerator e) StartCoroutine(m, e);
                }
            Destroys();
        }

        // As the engine's delayed calls: what Start destroyed is gone before the fixed steps and coroutines.
        static void Destroys()
        {
            for (int i = 0; i < doomed.Count; i++)
                if (doomed[i].t <= Time.time) { var o = doomed[i].o; doomed.RemoveAt(i--); Kill(o); }
        }

        static void Each(string msg)
        {
            foreach (var m in mbs.ToArray()) if (m.started && m && m.isActiveAndEnabled) Send(m, msg);
        }

        internal static object Send(Component c, string name, params object[] args)
        {
            var t = c.GetType();
            if (!cache.TryGetValue((t, name, args.Length), out var m))
            {
                for (var x = t; m == null && x != typeof(Component); x = x.BaseType)
                    foreach (var mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        int n = mi.GetParameters().Length;
                        if (mi.Name == name && (n == args.Length || n == 0)) { m = mi; break; }
                    }
                cache[(t, name, args.Length)] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); return null; }
        }

        internal static void Refresh(GameObject g)
        {
            foreach (var c in g.comps.ToArray()) if (c is Behaviour b) Refresh(b);
            foreach (var k in g.transform.kids.ToArray()) Refresh(k.go);
        }

        internal static void Refresh(Behaviour b)
        {
            if (pending != null) { pending.Add(b); return; }
            if (!b) return;
            bool act = b.go.activeInHierarchy;
            if (act && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
            bool now = b && b.on && b.go.activeInHierarchy;
            if (now != b.live) { b.live = now; Send(b, now ? "OnEnable" : "OnDisable"); }
            if (!act && b is MonoBehaviour m) m.StopAllCoroutines();
        }

        static void Kill(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                foreach (var k in g.transform.kids.ToArray()) Kill(k.go);
                foreach (var c in g.comps.ToArray()) Gone(c);
                g.transform.parent0?.kids.Remove(g.transform);
                g.dead = true;
            }
            else if (o is Transform) { }
            else if (o is Component c) { c.go.comps.Remove(c); Gone(c); }
            else o.dead = true;
        }

        static void Gone(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.live) { b.live = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
            }
            c.dead = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(e);
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception x) { Console.Error.WriteLine(x); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator n) { c.stack.Push(n); continue; }
                c.wait = y;
                c.frame = frame;
                if (y is WaitForSeconds w) c.until = Time.time + w.s;
                return;
            }
        }

        static void Resume(int phase)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                var w = c.wait;
                if (phase == 0 ? w is WaitForFixedUpdate : phase == 2 ? w is WaitForEndOfFrame :
                    !(w is WaitForFixedUpdate || w is WaitForEndOfFrame) && c.frame < frame && !(w is WaitForSeconds && Time.time < c.until) && !(w is Coroutine k && !k.done))
                    Step(c);
            }
            routines.RemoveAll(c => c.done);
        }
    }
}
