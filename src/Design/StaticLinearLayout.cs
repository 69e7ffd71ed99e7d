/*
 * Positions this object's RectTransform children one after another along a single axis, either
 * rightward or downward, and can resize the object to the total length. Layout walks the children
 * in order and keeps a running offset. For each child it adds the leading padding, takes the
 * offset as the child's anchored position, then adds the child's size along that axis and the
 * trailing padding. Downward offsets are negative because anchored y grows upward, so the total is
 * made absolute before resizing. Children whose world rectangle misses this object's rectangle can
 * be deactivated on Awake, after Layout, or once on the next Update.
 */
using MelriLor;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Allows adaption of existing vertical or horizontal layout groups, but for a STATIC object at design time.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class StaticLinearLayout : MonoBehaviour {

    /// <summary>
    /// Values come back already signed for the direction. Top-to-bottom gaps are negated so they
    /// push children down along anchored y, and the left-to-right cross-axis offset is -Top for the
    /// same reason. Any direction not matched gives 0.
    /// </summary>
    [Serializable]
    public class GridLayoutPadding {
        public int Top;
        public int Left;
        public int Right;
        public int Bottom;

        public float First(GridLayoutDirection direction) {
            switch (direction) {
                case GridLayoutDirection.LeftToRight: return Left;
                case GridLayoutDirection.TopToBottom: return -Top;
            }

            return 0.0f;
        }

        public float Last(GridLayoutDirection direction) {
            switch (direction) {
                case GridLayoutDirection.LeftToRight: return Right;
                case GridLayoutDirection.TopToBottom: return -Bottom;
            }

            return 0.0f;
        }

        /// <summary>
        /// Cross-axis offset written to every child. For example, Top = 5 with LeftToRight sets
        /// each child's anchored y to -5.
        /// </summary>
        public float MinorAxis(GridLayoutDirection direction) {
            switch (direction) {
                case GridLayoutDirection.LeftToRight: return -Top;
                case GridLayoutDirection.TopToBottom: return Left;
            }

            return 0.0f;
        }
    }

    public enum GridLayoutDirection {
        LeftToRight,
        TopToBottom,
    }

    [SerializeField]
    private GridLayoutDirection m_direction;

    [SerializeField]
    private bool m_disableInvisibleItems;

    [SerializeField]
    private bool m_disableInvisibleItemsOnUpdate;

    [SerializeField]
    private GridLayoutPadding m_padding = new GridLayoutPadding();

    [SerializeField]
    private bool m_fitToContent = true;

    public GridLayoutPadding Padding {
        get { return m_padding; }
        set { m_padding = value; }
    }

    public GridLayoutDirection Direction {
        get { return m_direction; }
        set { m_direction = value; }
    }

    public bool FitToContent {
        get { return m_fitToContent; }
        set { m_fitToContent = value; }
    }

    public bool DisableInvisibleItems {
        get { return m_disableInvisibleItems; }
        set { m_disableInvisibleItems = value; }
    }

    /// <summary>
    /// Only this class can clear the flag, and Update does so after a single check.
    /// </summary>
    public bool DisableInvisibleItemsOnUpdate {
        get { return m_disableInvisibleItemsOnUpdate; }
        private set { m_disableInvisibleItemsOnUpdate = value; }
    }

    public void Layout(bool forceLayout = false) {
        // Application.isPlaying : When this layout is first created (in lobby) has not yet been enabled even in playing mode
        if (Application.isPlaying && !isActiveAndEnabled && !forceLayout) {
            return;
        }

        // Worked example for LeftToRight with Left = 2, Right = 3 and child widths 10 and 20. The
        // first child goes to x = 2 and the offset becomes 15. The second goes to x = 17 and the
        // offset becomes 40, which is also the fitted width.
        float cumulative = 0.0f;

        for (int i = 0; i < transform.childCount; i++) {
            RectTransform child = transform.GetChild(i) as RectTransform;
            // Non-RectTransform children and children marked ignoreLayout add nothing to the
            // offset and keep their position.
            if (child != null) {
                var layout = child.GetComponent<LayoutElement>();
                if (layout != null && layout.ignoreLayout) {
                    continue;
                }

                var listener = child.GetComponent<StaticLinearLayoutListener>();
                if (listener != null) {
                    // PreLayout runs before the child's rect is read below, so a listener can
                    // change the child's size before it is measured.
                    listener.PreLayout();
                }

                cumulative += Padding.First(Direction);

                Vector2 newPos = child.anchoredPosition;
                SetPositionMajorAxis(ref newPos, cumulative);
                SetPositionMinorAxis(ref newPos, Padding.MinorAxis(Direction));
                child.anchoredPosition = newPos;

                // For TopToBottom this size is negative, so the offset keeps falling and the next
                // child lands below this one.
                cumulative += GetSizeMajorAxis(child.rect.size, layout);
                cumulative += Padding.Last(Direction);
            }
        }

        if (FitToContent) {
            // The total is negative top-to-bottom. For example, zero padding and heights 30 and 40
            // give -70, and the object gets height 70.
            float size = Mathf.Abs(cumulative);
            RectTransform rt = transform as RectTransform;

            switch (Direction) {
                case GridLayoutDirection.LeftToRight:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size);
                    break;

                case GridLayoutDirection.TopToBottom:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
                    break;
            }
        }

        // The check runs after positions and size change, so it tests the new arrangement.
        if (DisableInvisibleItems) {
            CheckInvisibleItems();
        }
    }

    private void Awake() {
        if (DisableInvisibleItems) {
            CheckInvisibleItems();
        }
    }

    private void Update() {
        if (DisableInvisibleItemsOnUpdate) {
            CheckInvisibleItems();
            DisableInvisibleItemsOnUpdate = false; // this is a one-shot
        }
    }

    /// <summary>
    /// GetWorldCorners gives bottom-left at index 0 and top-right at index 2, so each Rect spans
    /// those two corners. Every RectTransform child is tested, including ignoreLayout ones. A child
    /// that overlaps even partly is activated, and one fully outside is deactivated.
    /// </summary>
    private void CheckInvisibleItems() {
        Vector3[] corners = new Vector3[4];
        (transform as RectTransform).GetWorldCorners(corners);
        Rect bounds = new Rect(corners[0], corners[2] - corners[0]);
        for (int i = 0; i < transform.childCount; i++) {
            RectTransform child = transform.GetChild(i) as RectTransform;
            if (child == null) {
                continue;
            }
            child.GetWorldCorners(corners);
            bool activeState = bounds.Overlaps(new Rect(corners[0], corners[2] - corners[0]));
            child.gameObject.SetActive(activeState);
        }
    }

    /// <summary>
    /// Whenever a LayoutElement is present, its min size is used instead of the rect size. The
    /// top-to-bottom result is negated to match the downward offset.
    /// </summary>
    float GetSizeMajorAxis(Vector2 vec, LayoutElement layout) {
        switch (Direction) {
            case GridLayoutDirection.LeftToRight:
                return layout != null ? layout.minWidth : vec.x;

            case GridLayoutDirection.TopToBottom:
                return layout != null ? -layout.minHeight : -vec.y;
        }

        return 0;
    }

    void SetPositionMajorAxis(ref Vector2 vec, float val) {
        switch (Direction) {
            case GridLayoutDirection.LeftToRight: vec.x = val; break;
            case GridLayoutDirection.TopToBottom: vec.y = val; break;
        }
    }

    void SetPositionMinorAxis(ref Vector2 vec, float val) {
        switch (Direction) {
            case GridLayoutDirection.LeftToRight: vec.y = val; break;
            case GridLayoutDirection.TopToBottom: vec.x = val; break;
        }
    }
}
