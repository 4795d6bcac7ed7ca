// Plain stand-in for the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Clone
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static readonly object skip = new object();

        internal static T Make<T>(T original, Transform parent, bool world, Vector3? pos, Quaternion? rot) where T : Object
        {
            var src = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var g = Copy(src, map);
            g.name = src.name + "(Clone)";
            var t = g.transform;
            if (parent != null) { t.parent0 = parent; parent.kids.Add(t); }
            if (pos != null) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (world) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
            foreach (var p in map)
                if (p.Key is Component c)
                    foreach (var f in Fields(c.GetType()))
                    {
                        var v = Val(f.GetValue(c), map, 0);
                        if (v != skip) f.SetValue(p.Value, v);
                    }
            PlayerLoop.Refresh(g);
            return (T)map[original];
        }

        static GameObject Copy(GameObject s, Dictionary<Object, Object> map)
        {
            var g = new GameObject(s.name) { active = s.active, layer = s.layer, tag = s.tag, isStatic = s.isStatic };
            Transform a = s.transform, b = a is RectTransform ? g.Rect() : g.transform;
            b.lp = a.lp; b.lr = a.lr; b.ls = a.ls;
            map[s] = g;
            map[a] = b;
            foreach (var x in s.comps)
                if (x != a)
                {
                    var c = (Component)Activator.CreateInstance(x.GetType(), true);
                    if (x is Behaviour e) ((Behaviour)c).on = e.on;
                    g.Attach(c);
                    map[x] = c;
                }
            foreach (var k in a.kids)
            {
                var t = Copy(k.go, map).transform;
                t.parent0 = b;
                b.kids.Add(t);
            }
            return g;
        }

        static FieldInfo[] Fields(Type t)
        {
            if (!fields.TryGetValue(t, out var r))
            {
                var l = new List<FieldInfo>();
                for (var x = t; x != typeof(object) && x != typeof(Transform) && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component); x = x.BaseType)
                    foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (x.Assembly == typeof(Object).Assembly || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly) l.Add(f);
                fields[t] = r = l.ToArray();
            }
            return r;
        }

        static object Val(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: case ValueType _: return v;
                // Delegates are copied, and any target that was cloned is rebound to its clone.
                // Unity does not serialize delegate fields, so its copies keep only what
                // construction sets.
                case Delegate d:
                    Delegate r = null;
                    foreach (var x in d.GetInvocationList())
                        r = Delegate.Combine(r, x.Target is Object p && map.TryGetValue(p, out var q) ? Delegate.CreateDelegate(x.GetType(), q, x.Method) : x);
                    return r;
            }
            var t = v.GetType();
            if (depth > 10) return skip;
            if (v is Array a)
            {
                if (t.GetElementType().IsValueType) return a.Clone();
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Or(Val(a.GetValue(i), map, depth + 1)), i);
                return n;
            }
            if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var e in l) n.Add(Or(Val(e, map, depth + 1)));
                return n;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return skip;
            var c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in Fields(t))
            {
                var x = Val(f.GetValue(v), map, depth + 1);
                if (x != skip) f.SetValue(c, x);
            }
            return c;
        }

        static object Or(object v) => v == skip ? null : v;
    }
}
