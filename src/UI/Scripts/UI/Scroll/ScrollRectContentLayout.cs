/*
 * Lays out a scrolling list of ElementCount equal-sized slots using a fixed pool of child
 * RectTransforms. The content resizes itself along the layout axis to fit every slot, while each
 * pooled child holds one slot index in m_childLayout. When the parent ScrollRect scrolls, children
 * whose index leaves the visible window are shifted by whole pool lengths to the other end and
 * queued, then Update asks the ScrollRectContentPopulator to fill them. SetDirty rebuilds the pool
 * and marks every child unassigned, and Unity's layout pass then calls SetLayoutHorizontal and
 * SetLayoutVertical to size and place everything.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

[AddComponentMenu("Layout/Scroll Rect Content Layout", 141)]
[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class ScrollRectContentLayout : MonoBehaviour, ILayoutSelfController, ILayoutGroup
{
	#region private classes

	/// <summary>
	/// A child and the element index it must be filled with, held until the next Update.
	/// </summary>
	private struct GameObjectIndexPair
	{
		public GameObject GameObject;
		public int Index;

		public GameObjectIndexPair(GameObject gameObject, int index)
		{
			GameObject = gameObject;
			Index = index;
		}
	}

	#endregion


	#region members

	[SerializeField]
	protected RectTransform.Axis m_layoutAxis = RectTransform.Axis.Vertical;

	/// <summary>
	/// The padding to add around the child layout.
	/// </summary>
	[SerializeField]
	protected RectOffset m_padding = new RectOffset();

	/// <summary>
	/// The spacing to add between each child
	/// </summary>
	[SerializeField]
	protected float m_spacing;

	/// <summary>
	/// The size for each visible element within the list
	/// </summary>
	[SerializeField]
	protected float m_elementSize = 100f;

	/// <summary>
	/// The number of elements to display within the list
	/// </summary>
	[SerializeField]
	protected int m_elementCount;

	/// <summary>
	/// The delegate responsible for displaying content
	/// </summary>
	[SerializeField]
	protected ScrollRectContentPopulator m_populator;

	/// <summary>
	/// Start of the visible range along the layout axis, read from the content's local position.
	/// </summary>
	float m_viewMin;
	float m_viewMax;
	/// <summary>
	/// Size of the viewport's bounding box, measured in SetDirty.
	/// </summary>
	Vector2 m_viewSize;

	[System.NonSerialized]
	RectTransform m_rect;
	ScrollRect m_scrollRect;

	[System.NonSerialized] List<RectTransform> m_rectChildren;
	[System.NonSerialized] int m_prevStartIndex;
	/// <summary>
	/// Element index shown by each pooled child, parallel to m_rectChildren; -1 means not yet
	/// assigned.
	/// </summary>
	[System.NonSerialized] int[] m_childLayout;

	/// <summary>
	/// Marks the properties this component sets as driven; it is cleared before each layout pass
	/// and on disable.
	/// </summary>
	DrivenRectTransformTracker m_Tracker;

	/// <summary>
	/// Children queued for population by the positioning code and drained in Update.
	/// </summary>
	List<GameObjectIndexPair> m_children2Populate;
	#endregion


	protected ScrollRectContentLayout()
	{
		m_rectChildren = new List<RectTransform>();
		m_children2Populate = new List<GameObjectIndexPair>();
	}


	#region accessors
	public RectTransform.Axis LayoutAxis
	{
		get { return m_layoutAxis; }
		set
		{
			if (m_layoutAxis != value)
			{
				m_layoutAxis = value;
				SetDirty();
			}
		}
	}

	/// <summary>
	/// The padding within a rect given in pixels
	/// </summary>
	public RectOffset Padding { get { return m_padding; } set { SetProperty(ref m_padding, value); } }

	/// <summary>
	/// The spacing to add in pixels
	/// </summary>
	public float Spacing { get { return m_spacing; } set { if (m_spacing!=value) { m_spacing = value; SetDirty(); } } }

	public float ElementSize { get { return m_elementSize; } set { if (m_elementSize != value) { m_elementSize = value; SetDirty(); } } }
	public int ElementCount { get { return m_elementCount; } set { if (m_elementCount != value) { m_elementCount = value; SetDirty(); } } }

	public ScrollRectContentPopulator Populator
	{
		get { return m_populator; }
		set
		{
			if (m_populator != value)
			{
				m_populator = value;
				// Only children that are unassigned or outside the window get queued, so children
				// already in place keep their content until Repopulate runs.
				PositionChildrenAlongAxis(LayoutAxis);
			}
		}
	}

	private RectTransform Rect
	{
		get
		{
			if (m_rect == null)
			{
				m_rect = GetComponent<RectTransform>();
			}
			return m_rect;
		}
	}

	/// <summary>
	/// Cached after the first lookup; the cache is cleared when the parent changes.
	/// </summary>
	private ScrollRect ScrollRect
	{
		get
		{
			if (m_scrollRect != null)
			{
				return m_scrollRect;
			}
			if (transform.parent != null)
			{
				m_scrollRect = GetComponentInParent<ScrollRect>();
			}
			return m_scrollRect;
		}
	}

	#endregion

	#region MonoBehaviour functionality

	/// <summary>
	/// SetDirty reads the ScrollRect property first, which fills m_scrollRect, so the listener
	/// below is attached whenever a parent ScrollRect exists.
	/// </summary>
	protected virtual void OnEnable()
	{
		SetDirty();

		if (m_scrollRect != null)
		{
			m_scrollRect.onValueChanged.AddListener(OnScrolled);
		}
	}

	protected virtual void OnDisable()
	{
		if (m_scrollRect != null)
		{
			m_scrollRect.onValueChanged.RemoveListener(OnScrolled);
		}

		// Clearing the tracker releases the driven properties so they can be edited again while
		// disabled.
		m_Tracker.Clear();
		LayoutRebuilder.MarkLayoutForRebuild(Rect);
	}

	protected void OnRectTransformDimensionsChange()
	{
		SetDirty();
	}

	protected virtual void OnTransformParentChanged()
	{
		m_scrollRect = null;
		SetDirty();
	}

	protected virtual void OnTransformChildrenChanged()
	{
		SetDirty();
	}

	/// <summary>
	/// Applies the population queued since the last frame; a child queued twice is filled twice, in
	/// queue order.
	/// </summary>
	protected void Update()
	{
		if (m_children2Populate.Count > 0)
		{
			for (int i = 0; i < m_children2Populate.Count; i++)
			{
				PopulateChild(m_children2Populate[i].GameObject, m_children2Populate[i].Index);
			}

			m_children2Populate.Clear();
		}
	}

	#endregion


	#region public interface

	/// <summary>
	/// Refills each child with its current index; unassigned children (-1) are skipped by
	/// PopulateChild. Expects SetDirty to have built m_childLayout.
	/// </summary>
	public void Repopulate()
	{
		if (Populator == null)
		{
			return;
		}

		for (int i = 0; i < m_rectChildren.Count; ++i)
		{
			PopulateChild(m_rectChildren[i].gameObject, m_childLayout[i]);
		}
	}

	/// <summary>
	/// Scrolls so that element index is centered in the view, clamped to the content's ends; an
	/// index at or past the last element jumps to the end instead.
	/// </summary>
	public void JumpToIndex(int index)
	{
		if (index >= ElementCount - 1)
		{
			ScrollRect.normalizedPosition = new Vector3(1, 0);
		}
		else
		{
			bool isHorizontal = LayoutAxis==RectTransform.Axis.Horizontal;
			float pxPerElement = ElementSize + Spacing;
			float elementPosition = isHorizontal ? Padding.left : Padding.top;

			elementPosition += pxPerElement * index;

			// Example, vertical: ElementSize 100, Spacing 10, Padding.top 5, view 300, index 4
			// gives 5 + 110*4 = 445, minus (150 - 55) = 350, clamped to content height minus 300.
			float centerOffset = (isHorizontal ? m_viewSize.x : m_viewSize.y) * 0.5f;
			centerOffset -= pxPerElement * 0.5f;

			float max = isHorizontal ? Rect.sizeDelta.x - m_viewSize.x : Rect.sizeDelta.y - m_viewSize.y;
			float clampedPosition = Mathf.Clamp(elementPosition - centerOffset, 0, max);

			var localPosition = Rect.localPosition;
			if (isHorizontal)
			{
				localPosition.x = clampedPosition;
			}
			else
			{
				localPosition.y = clampedPosition;
			}
			Rect.localPosition = localPosition;
		}

		// Unassigning every child makes the next positioning place and refill the whole pool for
		// the new window.
		for (int i = 0; i < m_childLayout.Length; ++i)
		{
			m_childLayout[i] = -1;
		}

		OnScrolled(Rect.anchoredPosition);
	}

	/// <summary>
	/// ElementCount slots plus the gaps between them plus padding; 10 slots of 100 with spacing 10
	/// and vertical padding 10 give 1000 + 90 + 10 = 1100.
	/// </summary>
	protected float PreferredSize
	{
		get
		{
			float size = ElementSize * ElementCount;
			size += Spacing * (ElementCount - 1);

			size += LayoutAxis == RectTransform.Axis.Horizontal ? Padding.horizontal : Padding.vertical;

			return size;
		}
	}

	#endregion

	#region internal layout functionality

	/// <summary>
	/// The ScrollRect value is ignored; the range comes from the content's local position.
	/// </summary>
	protected void OnScrolled(Vector2 value)
	{
		m_viewMin = LayoutAxis == RectTransform.Axis.Horizontal ? Rect.localPosition.x : Rect.localPosition.y;
		m_viewMax = LayoutAxis == RectTransform.Axis.Horizontal ? Rect.localPosition.x + m_viewSize.x : Rect.localPosition.y + m_viewSize.y;

		PositionChildrenAlongAxis(LayoutAxis);
	}

	protected void ResizeSelfOnAxis(RectTransform.Axis axis)
	{
		// Drives only the size along LayoutAxis, whichever axis is being laid out.
		m_Tracker.Add(this, Rect, LayoutAxis==RectTransform.Axis.Horizontal ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY);

		// Force expand size on self along the layout axis
		if (axis == LayoutAxis)
		{
			Rect.SetSizeWithCurrentAnchors(LayoutAxis, PreferredSize);
		}

		PositionChildrenAlongAxis(axis);
	}

	protected virtual void PositionChildrenAlongAxis(RectTransform.Axis axis)
	{
		int count = m_rectChildren.Count;

		// position on cross axis

		// if not our local axis, position all children to fit on the view
		if (axis != LayoutAxis)
		{
			float viewSize = axis==RectTransform.Axis.Horizontal ? m_viewSize.x : m_viewSize.y;
			viewSize -= axis == RectTransform.Axis.Horizontal ? Padding.horizontal : Padding.vertical;

			float pos = axis == RectTransform.Axis.Horizontal ? Padding.left : Padding.top;

			for (int i = 0; i < count; ++i)
			{
				// if not a valid child, place offscreen so it is disabled
				if (i >= ElementCount)
				{
					pos = viewSize * 2;
				}

				PositionChildAlongAxis(axis, m_rectChildren[i], pos, viewSize);
			}

			return;
		}

		// else, position only visible children along our axis
		float elementTotalSize = (ElementSize + Spacing);

		// position along main axis
		float containerPos = axis==RectTransform.Axis.Horizontal ? Padding.left : Padding.top;

		// determine the range of the elements we want to show
		// calculate the indexes for the upper and lower bounds of the elements we want to display
		float elementPosition = containerPos;
		// The window starts one slot before the view so a partly hidden element stays filled.
		float camPos = m_viewMin - elementTotalSize;

		int lowerBound = 0;
		int upperBound = count - 1;

		// Slides a window of count indices forward while the view start lies beyond the next slot,
		// stopping once the window reaches the last element. Example: pitch 110, padding 5, view
		// start 500, pool 5, 20 elements gives lowerBound 3 and upperBound 7.
		for (float nextPos = elementPosition + elementTotalSize; camPos > nextPos && upperBound+1 < ElementCount; ++upperBound)
		{
			elementPosition = nextPos;
			nextPos += elementTotalSize;

			lowerBound++;
		}

		// reposition out of bounds children to the other side of the list
		// since we've already determined what we should show, we can avoid
		// performing comparison logic on each child
		for (int i = 0; i < count; ++i)
		{
			// An unassigned child takes its own pool index; if that index is in the window it is
			// placed and queued, otherwise it falls through and is wrapped below.
			if (m_childLayout[i] < 0)
			{
				// find the element index for the current child
				int elementIdx = i;

				m_childLayout[i] = elementIdx;

				if (elementIdx >= lowerBound && elementIdx <= upperBound)
				{
					PositionChildAlongAxis(axis, m_rectChildren[i], containerPos + elementIdx * elementTotalSize, ElementSize);
					m_children2Populate.Add(new GameObjectIndexPair(m_rectChildren[i].gameObject, elementIdx));
					continue;
				}
			}

			if (m_childLayout[i] < lowerBound)
			{
				int childIndex = m_childLayout[i];
				// Adding or subtracting whole pool lengths keeps each child's index equal to its
				// pool index modulo count, so each index in the window is held by exactly one
				// child. Example: pool 5, window 3..7, child 0 becomes 5.
				while (childIndex < lowerBound)
				{
					childIndex += count;
				}
				m_childLayout[i] = childIndex;

				PositionChildAlongAxis(axis, m_rectChildren[i], containerPos + childIndex * elementTotalSize, ElementSize);

				m_children2Populate.Add(new GameObjectIndexPair(m_rectChildren[i].gameObject, childIndex));
			}
			else if (m_childLayout[i] > upperBound)
			{
				int childIndex = m_childLayout[i];
				while (childIndex > upperBound)
				{
					childIndex -= count;
				}
				m_childLayout[i] = childIndex;

				PositionChildAlongAxis(axis, m_rectChildren[i], containerPos + childIndex * elementTotalSize, ElementSize);

				m_children2Populate.Add(new GameObjectIndexPair(m_rectChildren[i].gameObject, childIndex));
			}
		}
	}

	/// <summary>
	/// Places rect with the given inset from the parent's left or top edge and the given size along
	/// that axis; null children are ignored.
	/// </summary>
	protected void PositionChildAlongAxis(RectTransform.Axis axis, RectTransform rect, float pos, float size)
	{
		if (rect == null)
		{
			return;
		}

		m_Tracker.Add(this, rect,
			DrivenTransformProperties.Anchors |
			DrivenTransformProperties.AnchoredPosition |
			DrivenTransformProperties.SizeDelta);

		rect.SetInsetAndSizeFromParentEdge(axis == RectTransform.Axis.Horizontal ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
	}

	/// <summary>
	/// Indices outside 0..ElementCount-1 are skipped, which covers unassigned children and surplus
	/// pool children.
	/// </summary>
	protected void PopulateChild(GameObject child, int index)
	{
		if (index >= ElementCount || index < 0)
		{
			return;
		}

		if (Populator != null)
		{
			Populator.PopulateChild(child, index);
		}
	}

	/// <summary>
	/// Remeasures the view, rebuilds the child pool, unassigns every child and asks Unity to
	/// rebuild the layout.
	/// </summary>
	protected virtual void SetDirty()
	{
		if (!gameObject.activeInHierarchy && isActiveAndEnabled)
		{
			return;
		}

		if (ScrollRect != null)
		{
			Vector3[] corners = new Vector3[4];

			if (ScrollRect.viewport != null)
			{
				ScrollRect.viewport.GetLocalCorners(corners);
			}
			else
			{
				(ScrollRect.transform as RectTransform).GetLocalCorners(corners);
			}

			// The viewport's four local corners reduced to a bounding box give the view size on
			// both axes.
			Vector3 min = corners[0];
			Vector3 max = corners[0];

			for (int i = 1; i < 4; i++)
			{
				min = Vector3.Min(min, corners[i]);
				max = Vector3.Max(max, corners[i]);
			}

			m_viewSize = max - min;
		}

		m_viewMin = LayoutAxis == RectTransform.Axis.Horizontal ? Rect.localPosition.x : Rect.localPosition.y;
		m_viewMax = LayoutAxis == RectTransform.Axis.Horizontal ? Rect.localPosition.x + m_viewSize.x : Rect.localPosition.y + m_viewSize.y;

		m_rectChildren.Clear();
		int childCount = Rect.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			RectTransform rect = Rect.GetChild(i) as RectTransform;
			// Children that are not RectTransforms, are inactive, or whose ILayoutIgnorer asks to
			// be ignored are left out of the pool.
			if (rect == null || !rect.gameObject.activeInHierarchy)
				continue;

			bool ignoreLayout = false;

			ILayoutIgnorer[] components = rect.GetComponents<ILayoutIgnorer>();
			for (int j = 0; j < components.Length; ++j)
			{
				if (components[j].ignoreLayout)
				{
					ignoreLayout = true;
					break;
				}
			}

			if (!ignoreLayout)
			{
				m_rectChildren.Add(rect);
			}
		}

		childCount = m_rectChildren.Count;

		// Reallocated to match the new pool, with every entry set to unassigned.
		m_childLayout = new int[childCount];
		for (int i = 0; i < childCount; ++i)
		{
			m_childLayout[i] = -1;
		}

		LayoutRebuilder.MarkLayoutForRebuild(Rect);
	}

	protected void SetProperty<T>(ref T currentValue, T newValue)
	{
		// Calls SetDirty only when the value actually changes, with two nulls counting as equal.
		if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
			return;
		currentValue = newValue;
		SetDirty();
	}

	/// <summary>
	/// Unity's layout pass calls this before SetLayoutVertical; clearing the tracker drops what the
	/// last pass drove, and the resize and positioning calls add it again.
	/// </summary>
	public virtual void SetLayoutHorizontal()
	{
		m_Tracker.Clear();
		ResizeSelfOnAxis(RectTransform.Axis.Horizontal);
	}

	public virtual void SetLayoutVertical()
	{
		m_Tracker.Clear();
		ResizeSelfOnAxis(RectTransform.Axis.Vertical);
	}

	#endregion
}
