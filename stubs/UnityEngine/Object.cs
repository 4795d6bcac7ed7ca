// Plain stand-in for the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool dead;
        string n = "";
        public string name
        {
            get => this is Component c ? c.gameObject.n : n;
            set { if (this is Component c) c.gameObject.n = value; else n = value; }
        }
        static bool Alive(Object o) => (object)o != null && !o.dead;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object x, Object y) => (object)x == null || (object)y == null ? !Alive(x) && !Alive(y) : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (obj) PlayerLoop.doomed.Add((obj, Time.time + t)); }
        public static T Instantiate<T>(T original) where T : Object => Clone.Make(original, null, true, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone.Make(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone.Make(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone.Make(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone.Make(original, parent, true, position, rotation);
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var g in PlayerLoop.all)
                if (g && g.activeInHierarchy)
                {
                    if (g is T x) r.Add(x);
                    foreach (var c in g.comps) if (c is T y) r.Add(y);
                }
            return r.ToArray();
        }
    }
}
