// Plain stand-in for the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool active = true;
        public Transform transform { get; private set; }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws for a tag not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Attach(transform = new Transform());
            PlayerLoop.all.Add(this);
        }
        internal void Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour m) PlayerLoop.mbs.Add(m);
        }
        internal RectTransform Rect()
        {
            if (transform is RectTransform r) return r;
            var t = transform;
            r = new RectTransform { lp = t.lp, lr = t.lr, ls = t.ls, parent0 = t.parent0, kids = t.kids, go = this };
            if (t.parent0 != null) t.parent0.kids[t.parent0.kids.IndexOf(t)] = r;
            foreach (var k in r.kids) k.parent0 = r;
            comps[0] = transform = r;
            t.dead = true;
            return r;
        }
        public T AddComponent<T>() where T : Component
        {
            if (typeof(T) == typeof(RectTransform)) return Rect() as T;
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            if (typeof(T).Namespace == "UnityEngine.UI") Rect();
            if (c is Behaviour b) PlayerLoop.Refresh(b);
            return c;
        }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent0 == null || transform.parent0.go.activeInHierarchy);
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) PlayerLoop.Refresh(this);
        }
        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t && c) return t;
            return default;
        }
        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (var c in comps) if (c is T t && c) r.Add(t);
            return r.ToArray();
        }
        internal T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent0)
                if (t.go.activeInHierarchy && t.go.GetComponent<T>() is T c) return c;
            return default;
        }
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var c = GetComponent<T>();
            if (c != null) return c;
            foreach (var k in transform.kids)
                if ((c = k.go.GetComponentInChildren<T>()) != null) return c;
            return default;
        }
        internal T[] GetComponentsInChildren<T>()
        {
            var r = new List<T>();
            Collect(r);
            return r.ToArray();
        }
        void Collect<T>(List<T> r)
        {
            if (!activeInHierarchy) return;
            r.AddRange(GetComponents<T>());
            foreach (var k in transform.kids) k.go.Collect(r);
        }
    }
}
