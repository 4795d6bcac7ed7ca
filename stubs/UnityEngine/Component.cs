// Plain stand-in for the engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public bool CompareTag(string tag) => go.tag == tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool on = true, awoken, live;
        public bool enabled { get => on; set { if (on != value) { on = value; PlayerLoop.Refresh(this); } } }
        public bool isActiveAndEnabled => on && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        /// <summary>
        /// On an inactive object this stub returns null silently, where Unity also logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => go.activeInHierarchy ? PlayerLoop.StartCoroutine(this, routine) : null;
        public void StopAllCoroutines() { foreach (var c in PlayerLoop.routines) if (c.owner == this) c.done = true; }
    }
}
