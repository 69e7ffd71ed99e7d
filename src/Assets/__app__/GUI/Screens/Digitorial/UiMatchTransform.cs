/*
 * On enable, copies the source's sizeDelta on the flagged axes, plus padding, into this
 * RectTransform. Because sizeDelta is copied as is, the visible sizes match only when both
 * transforms use the same anchor spread. With no source set, the size stays unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UiMatchTransform : MonoBehaviour
{
	#region Inherited Attributes

	[SerializeField]
	private RectTransform m_source;
	[SerializeField]
	private bool m_matchWidth;
	[SerializeField]
	private bool m_matchHeight;
	[SerializeField]
	private Vector2 m_padding;

	#endregion

	#region MonoBehaviour

	private void OnEnable()
	{
		if (m_source == null)
			return;

		RectTransform rt = transform as RectTransform;
		Vector2 v = rt.sizeDelta;

		if (m_matchWidth)
			v.x = m_source.sizeDelta.x + m_padding.x;

		if (m_matchHeight)
			v.y = m_source.sizeDelta.y + m_padding.y;

		rt.sizeDelta = v;
	}

	#endregion
}
