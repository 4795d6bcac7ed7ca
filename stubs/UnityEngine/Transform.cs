// Plain stand-in for the engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform parent0;
        internal List<Transform> kids = new List<Transform>();
        internal Transform() { }
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x != 0 ? a.x / b.x : 0, b.y != 0 ? a.y / b.y : 0, b.z != 0 ? a.z / b.z : 0);
        /// <summary>
        /// Internal here; Unity exposes lossyScale publicly.
        /// </summary>
        internal Vector3 lossyScale => parent0 == null ? ls : Mul(parent0.lossyScale, ls);
        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value.Norm(); }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value.x, value.y, value.z); }
        public Vector3 position
        {
            get => parent0 == null ? lp : parent0.TransformPoint(lp);
            set => lp = parent0 == null ? value : parent0.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent0 == null ? lr : parent0.rotation * lr;
            set => lr = (parent0 == null ? value : Quaternion.Inverse(parent0.rotation) * value).Norm();
        }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 TransformPoint(Vector3 p)
        {
            p = lp + lr * Mul(ls, p);
            return parent0 == null ? p : parent0.TransformPoint(p);
        }
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parent0 != null) p = parent0.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - lp), ls);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(float x, float y, float z) => TransformPoint(new Vector3(x, y, z)) - position;
        public void Translate(float x, float y, float z, Space relativeTo)
        {
            var v = new Vector3(x, y, z);
            position += relativeTo == Space.Self ? TransformDirection(v) : v;
        }
        public void Rotate(Vector3 axis, float angle) => lr = (lr * Quaternion.AngleAxis(angle, axis)).Norm();
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
        public Transform parent { get => parent0; set => SetParent(value); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            Vector3 pos = position, sc = lossyScale;
            var rot = rotation;
            bool was = go.activeInHierarchy;
            parent0?.kids.Remove(this);
            parent0 = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                ls = p == null ? sc : Div(sc, p.lossyScale);
            }
            if (was != go.activeInHierarchy) PlayerLoop.Refresh(go);
        }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        /// <summary>
        /// A root gives 0 and SetSiblingIndex leaves a root where it is, unlike Unity, which orders
        /// root transforms within their scene.
        /// </summary>
        public int GetSiblingIndex() => parent0 == null ? 0 : parent0.kids.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parent0 == null) return;
            var k = parent0.kids;
            k.Remove(this);
            k.Insert(Mathf.Clamp(index, 0, k.Count), this);
        }
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < kids.Count; i++) yield return kids[i];
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }
        public Vector2 sizeDelta;
        /// <summary>
        /// Centres the rect and sizes it by sizeDelta alone, as if the anchors met at one point and
        /// the pivot were centred; Unity's rect also depends on anchors and pivot.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
