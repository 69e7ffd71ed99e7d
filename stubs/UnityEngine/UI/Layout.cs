// Stand-in for Unity UI's layout system: the layout interfaces, LayoutElement, LayoutUtility (the
// preferred sizes that the elements report) and LayoutRebuilder, which runs the controllers of a
// RectTransform and its children at the end of the frame, or at once when forced.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }

    public interface ILayoutSelfController : ILayoutController { }

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    [RequireComponent(typeof(RectTransform))]
    public partial class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_PreferredHeight = -1f;
        [SerializeField] private float m_FlexibleWidth = -1f;
        [SerializeField] private float m_FlexibleHeight = -1f;
        [SerializeField] private int m_LayoutPriority = 1;

        public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; SetDirty(); } }
        public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; SetDirty(); } }
        public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; SetDirty(); } }
        public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; SetDirty(); } }
        public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; SetDirty(); } }
        public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; SetDirty(); } }
        public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; SetDirty(); } }
        public virtual int layoutPriority { get { return m_LayoutPriority; } set { m_LayoutPriority = value; SetDirty(); } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        protected void SetDirty()
        {
            if (IsActive()) LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }

    public static partial class LayoutUtility
    {
        public static float GetMinWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.minWidth, 0f); }
        public static float GetPreferredWidth(RectTransform rect)
        {
            return Mathf.Max(GetMinWidth(rect), GetLayoutProperty(rect, e => e.preferredWidth, 0f));
        }
        public static float GetFlexibleWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.flexibleWidth, 0f); }
        public static float GetMinHeight(RectTransform rect) { return GetLayoutProperty(rect, e => e.minHeight, 0f); }
        public static float GetPreferredHeight(RectTransform rect)
        {
            return Mathf.Max(GetMinHeight(rect), GetLayoutProperty(rect, e => e.preferredHeight, 0f));
        }
        public static float GetFlexibleHeight(RectTransform rect) { return GetLayoutProperty(rect, e => e.flexibleHeight, 0f); }

        public static float GetLayoutProperty(RectTransform rect, System.Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null) return 0f;
            float result = defaultValue;
            int priority = int.MinValue;
            foreach (var element in rect.GetComponents<ILayoutElement>())
            {
                var b = element as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                float value = property(element);
                if (value < 0f) continue;
                if (element.layoutPriority > priority)
                {
                    result = value;
                    priority = element.layoutPriority;
                }
                else if (element.layoutPriority == priority && value > result)
                {
                    result = value;
                }
            }
            return result;
        }
    }

    public partial class LayoutRebuilder : ICanvasElement
    {
        private readonly RectTransform m_ToRebuild;

        private LayoutRebuilder(RectTransform rect) { m_ToRebuild = rect; }

        public Transform transform { get { return m_ToRebuild; } }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null) return;
            CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(new LayoutRebuilder(rect));
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { new LayoutRebuilder(layoutRoot).Rebuild(CanvasUpdate.Layout); }

        public void Rebuild(CanvasUpdate executing)
        {
            if (executing != CanvasUpdate.Layout || m_ToRebuild == null) return;
            CalculateInputs(m_ToRebuild, true);
            SetLayout(m_ToRebuild, true);
            CalculateInputs(m_ToRebuild, false);
            SetLayout(m_ToRebuild, false);
        }

        private static void CalculateInputs(Transform t, bool horizontal)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (var child in t.ChildList.ToArray()) CalculateInputs(child, horizontal);
            foreach (var element in t.GetComponents<ILayoutElement>())
            {
                if (horizontal) element.CalculateLayoutInputHorizontal();
                else element.CalculateLayoutInputVertical();
            }
        }

        private static void SetLayout(Transform t, bool horizontal)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (var controller in t.GetComponents<ILayoutController>())
            {
                var b = controller as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                if (horizontal) controller.SetLayoutHorizontal();
                else controller.SetLayoutVertical();
            }
            foreach (var child in t.ChildList.ToArray()) SetLayout(child, horizontal);
        }

        public void LayoutComplete() { }

        public void GraphicUpdateComplete() { }

        public bool IsDestroyed() { return m_ToRebuild == null; }

        public override bool Equals(object obj)
        {
            var other = obj as LayoutRebuilder;
            return other != null && other.m_ToRebuild == m_ToRebuild;
        }

        public override int GetHashCode() { return m_ToRebuild != null ? m_ToRebuild.GetInstanceID() : 0; }
    }
}
