// Stand-in for Unity's Transform and RectTransform: the hierarchy and local/world pose, computed from the parent
// chain as Unity does (world = parent.TransformPoint(local)). Not Unity; only the members the game and host call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the parent chain and the local pose in fields and works out world position, rotation
    /// and scale by walking up through the parents. SetParent keeps the world pose when asked to,
    /// then switches the GameObject's tree active or inactive if its state in the hierarchy
    /// changed. Space names only Self here, while Unity also defines World, so Rotate's world
    /// branch is reached only through a cast value.
    /// </summary>
    public enum Space { Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 r = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return m_Parent is null ? r : m_Parent.TransformPoint(r);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 l = m_Parent is null ? p : m_Parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(m_LocalRotation) * (l - m_LocalPosition), m_LocalScale);
        }
        static Vector3 Div(Vector3 a, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : a.x / s.x, s.y == 0f ? 0f : a.y / s.y, s.z == 0f ? 0f : a.z / s.z);
        }
        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (!(t.m_Parent is null)) t = t.m_Parent; return t; } }
        public int childCount { get { return m_Children.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }
        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (!(parent is null) && parent.m_Destroyed) parent = null;
            if (ReferenceEquals(parent, m_Parent)) return;
            if (!(parent is null) && parent.IsChildOf(this)) { Debug.LogError("Cannot make a transform a child of itself or of its descendants."); return; }
            GameObject go = m_GameObject;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if (!(m_Parent is null)) m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if (!(parent is null)) parent.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                m_LocalScale = parent is null ? ws : Div(ws, parent.lossyScale);
            }
            bool now = go.activeInHierarchy;
            if (!was && now) go.ActivateTree();
            else if (was && !now) go.DeactivateTree();
        }
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; !(t is null); t = t.m_Parent) if (ReferenceEquals(t, parent)) return true;
            return false;
        }
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (var part in name.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.m_Children) if (c.m_GameObject.m_Name == part) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }

        List<Transform> Siblings { get { return m_Parent is null ? null : m_Parent.m_Children; } }
        /// <summary>
        /// A root transform keeps its place here, whereas Unity reorders root objects within their
        /// scene.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            var s = Siblings;
            if (s == null) return;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public IEnumerator GetEnumerator() { return new Enumerator(this); }
        sealed class Enumerator : IEnumerator
        {
            readonly Transform m_T; int m_I = -1;
            public Enumerator(Transform t) { m_T = t; }
            public object Current { get { return m_T.GetChild(m_I); } }
            public bool MoveNext() { return ++m_I < m_T.childCount; }
            public void Reset() { m_I = -1; }
        }
    }

    /// <summary>
    /// Anchors are not modelled: anchoredPosition is the local x and y, and rect is sizeDelta
    /// placed around the pivot. In Unity the rect matches this only when the anchors meet at one
    /// point, and anchoredPosition matches only when that point also lies at the parent's pivot.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        internal RectTransform() { }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Rect rect { get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); } }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
