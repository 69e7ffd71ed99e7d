// Stand-in for Unity's Transform and RectTransform: the hierarchy, local and world position, rotation
// and scale, sibling order, Find, and the RectTransform's anchors, pivot, size and rect, kept as values.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum Space
    {
        World,
        Self
    }

    public partial class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform m_parent;
        [NonSerialized] private List<Transform> m_children = new List<Transform>();
        private Vector3 m_localPosition = Vector3.zero;
        private Quaternion m_localRotation = Quaternion.identity;
        private Vector3 m_localScale = Vector3.one;

        internal List<Transform> ChildList { get { return m_children; } }

        public bool hasChanged { get; set; }

        #region Hierarchy

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null) t = t.m_parent;
                return t;
            }
        }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index) { return m_children[index]; }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent) return;
            if (p != null && p.IsChildOf(this)) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            Scene oldScene = gameObject.scene;
            Detach();
            if (p != null) AttachTo(p, -1);
            else gameObject.MoveToScene(oldScene);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 parentScale = m_parent != null ? m_parent.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive && !isActive) EngineLoop.Deactivate(gameObject);
            else if (!wasActive && isActive) EngineLoop.Activate(gameObject);
        }

        private static float Div(float a, float b) { return b == 0f ? a : a / b; }

        internal void Detach()
        {
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
                m_parent = null;
            }
            else
            {
                gameObject.MoveToScene(new Scene());
            }
        }

        internal void AttachTo(Transform p, int index)
        {
            if (m_parent == null) gameObject.MoveToScene(new Scene());
            m_parent = p;
            if (index < 0 || index > p.m_children.Count) p.m_children.Add(this);
            else p.m_children.Insert(index, this);
        }

        internal void TakeOver(Transform old)
        {
            m_localPosition = old.m_localPosition;
            m_localRotation = old.m_localRotation;
            m_localScale = old.m_localScale;
            m_children = old.m_children;
            foreach (var c in m_children) c.m_parent = this;
            m_parent = old.m_parent;
            if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(old)] = this;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.m_parent)
            {
                if (t == p) return true;
            }
            return false;
        }

        public int GetSiblingIndex() { return m_parent != null ? m_parent.m_children.IndexOf(this) : 0; }

        public void SetSiblingIndex(int index)
        {
            if (m_parent == null) return;
            var list = m_parent.m_children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var child in current.m_children)
                {
                    if (child.name == part) { next = child; break; }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public Transform FindChild(string n) { return Find(n); }

        public void DetachChildren()
        {
            foreach (var child in m_children.ToArray()) child.SetParent(null);
        }

        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        #endregion

        #region Position, rotation and scale

        public virtual Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public Vector3 TransformVector(Vector3 v) { return rotation * Vector3.Scale(lossyScale, v); }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

        public void LookAt(Transform target) { LookAt(target.position); }

        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }

        #endregion
    }

    public sealed partial class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        private Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_sizeDelta = new Vector2(100f, 100f);
        private Vector2 m_anchoredPosition = Vector2.zero;
        private float m_z;

        public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; Changed(); } }
        public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; Changed(); } }
        public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; Changed(); } }
        public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; Changed(); } }
        public Vector2 anchoredPosition { get { return m_anchoredPosition; } set { m_anchoredPosition = value; hasChanged = true; } }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_anchoredPosition.x, m_anchoredPosition.y, m_z); }
            set { anchoredPosition = value; m_z = value.z; }
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 p = AnchorReference() + m_anchoredPosition;
                return new Vector3(p.x, p.y, m_z);
            }
            set
            {
                m_anchoredPosition = (Vector2)value - AnchorReference();
                m_z = value.z;
                hasChanged = true;
            }
        }

        private Rect ParentRect()
        {
            var p = parent as RectTransform;
            return p != null ? p.rect : new Rect(0, 0, 0, 0);
        }

        private Vector2 AnchorReference()
        {
            if (!(parent is RectTransform)) return Vector2.zero;
            Rect pr = ParentRect();
            Vector2 a = new Vector2(Mathf.LerpUnclamped(m_anchorMin.x, m_anchorMax.x, m_pivot.x), Mathf.LerpUnclamped(m_anchorMin.y, m_anchorMax.y, m_pivot.y));
            return pr.min + Vector2.Scale(pr.size, a);
        }

        public Rect rect
        {
            get
            {
                Vector2 size;
                if (parent is RectTransform) size = Vector2.Scale(ParentRect().size, m_anchorMax - m_anchorMin) + m_sizeDelta;
                else if (gameObject.GetComponent(typeof(Canvas)) != null) size = new Vector2(Screen.width, Screen.height);
                else size = m_sizeDelta;
                return new Rect(-Vector2.Scale(m_pivot, size), size);
            }
        }

        public Vector2 offsetMin
        {
            get { return m_anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_sizeDelta -= offset;
                m_anchoredPosition += Vector2.Scale(offset, Vector2.one - m_pivot);
                Changed();
            }
        }

        public Vector2 offsetMax
        {
            get { return m_anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_sizeDelta += offset;
                m_anchoredPosition += Vector2.Scale(offset, m_pivot);
                Changed();
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = m_sizeDelta;
            sd[i] = size - ParentRect().size[i] * (m_anchorMax[i] - m_anchorMin[i]);
            sizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            Vector2 min = m_anchorMin, max = m_anchorMax, sd = m_sizeDelta, ap = m_anchoredPosition;
            min[axis] = anchor;
            max[axis] = anchor;
            sd[axis] = size;
            ap[axis] = end ? -inset - size * (1f - m_pivot[axis]) : inset + size * m_pivot[axis];
            m_anchorMin = min;
            m_anchorMax = max;
            m_anchoredPosition = ap;
            sizeDelta = sd;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void ForceUpdateRectTransforms() { }

        private void Changed()
        {
            hasChanged = true;
            if (gameObject != null) EngineLoop.DimensionsChanged(this);
        }
    }
}

namespace UnityEngine
{
    [System.Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        All = -1,
        AnchoredPositionX = 2,
        AnchoredPositionY = 4,
        AnchoredPosition = 6,
        AnchorMinX = 256,
        AnchorMinY = 512,
        AnchorMaxX = 1024,
        AnchorMaxY = 2048,
        Anchors = 3840,
        SizeDeltaX = 4096,
        SizeDeltaY = 8192,
        SizeDelta = 12288,
        PivotX = 16384,
        PivotY = 32768,
        Pivot = 49152
    }

    /// <summary>Marks which RectTransform values a layout drives; only the editor reads it.</summary>
    public partial struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }

        public void Clear() { }
    }
}
