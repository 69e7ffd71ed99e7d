/*
 * Snapshots local position, rotation and scale each time the object is enabled and writes them
 * back on disable, so any movement made while it was active is undone.
 */
using UnityEngine;

public class UiAnimResetTransform : MonoBehaviour
{
	#region Private Attributes

	private Vector3 m_savedPosition;
	private Vector3 m_savedScale;
	private Quaternion m_savedRotation;

	#endregion

	#region MonoBehaviour

	private void OnEnable()
	{
		Transform t = transform;
		m_savedPosition = t.localPosition;
		m_savedRotation = t.localRotation;
		m_savedScale = t.localScale;
	}

	private void OnDisable()
	{
		Transform t = transform;
		t.localPosition = m_savedPosition;
		t.localRotation = m_savedRotation;
		t.localScale = m_savedScale;
	}

	#endregion
}
