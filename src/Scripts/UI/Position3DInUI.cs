/*
 * Moves this object along the line from a canvas's world camera through an anchor RectTransform,
 * keeping its distance along that line, so on screen it stays lined up with the anchor. The work
 * runs only when the anchor has moved, and in edit mode only when enabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Position3DInUI : MonoBehaviour
{
	[SerializeField] RectTransform m_anchorTransform;
	[SerializeField] bool m_updateInEditMode;

	Camera m_camera;

	Vector3 m_lastPosition;

	void Update()
	{
		if (m_anchorTransform == null)
		{
			return;
		}
		if (!m_updateInEditMode && !Application.isPlaying)
		{
			return;
		}

		// Only if the position changes
		if (m_lastPosition == m_anchorTransform.position)
		{
			return;
		}

		if (m_camera == null)
		{
			Canvas potentialCanvas = m_anchorTransform.gameObject.GetComponentInParent<Canvas>();
			if (potentialCanvas != null)
			{
				m_camera = potentialCanvas.worldCamera;
			}

			if (m_camera == null)
			{
				return;
			}
		}

		// Stored only after a camera is found, so a missing camera is looked for again next frame.
		m_lastPosition = m_anchorTransform.position;

		var cameraTransform = m_camera.transform;

		Vector3 cameraPosition = cameraTransform.position;
		Vector3 myPosition = transform.position;

		Vector3 vector = myPosition - cameraPosition;
		Vector3 anchorVector = m_lastPosition - cameraPosition;
		// Example: camera at the origin, anchor at (0,0,10) and this object at (3,0,5) project to
		// (0,0,5), so the object keeps its depth and moves onto the ray.
		Vector3 projectedVector = Vector3.Project(vector, anchorVector);

		transform.position = projectedVector + cameraPosition;
	}
}
