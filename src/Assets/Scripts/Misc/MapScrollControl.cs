/*
 * Scrolls the campaign map vertically by moving a camera. Update sizes the orthographic camera
 * once and turns mouse button state into begin, drag and end calls that move the camera directly.
 * LateUpdate then measures drag speed, applies decaying inertia after release and pulls the camera
 * back inside minScrollYValue to maxScrollYValue. Both methods share m_Dragging, m_velocityY and
 * m_camPrevPosY.
 */
using UnityEngine;

/// <summary>
/// This class handles the scrolling of the campaign map
/// </summary>
public class MapScrollControl : MonoBehaviour
{
    public Transform camTransform;
    public float maxScrollYValue = 1024;
    public float minScrollYValue;
    public float scrollSensitivity = 1f;
    public bool scrollEnabled = true;

    public float defaultSize = 512;

    private Camera m_camera;
    private float m_scale;

    private float m_screenStartDragY = 0;
    private float m_screenEndDragY = 0;

	private float m_camStartDragPosY = 0;
    private float m_camPrevPosY = 0;

    private float m_velocityY = 0;

    private bool m_Dragging = false;
    private float m_DecelerationRate = 0.135f;

    /// <summary>
    /// Compares the Y of the last press with the Y of the last release; more than 3 pixels apart
    /// counts as a scroll.
    /// </summary>
    public bool IsBeingScrolled { get { return scrollEnabled && Mathf.Abs(m_screenEndDragY - m_screenStartDragY) > 3; } }

    void Update()
    {
        if (m_camera == null)
        {
            m_camera = camTransform.GetComponent<Camera>();
        }
        // m_scale stays 0 until set and is at least 1 afterwards, so this block runs once.
        if (m_camera != null && m_scale == 0)
        {
            float ratio = ((float)Screen.height / (float)Screen.width);
            // Only screens taller than 1.8 height-to-width widen the view: 1080x2340 gives ratio
            // about 2.17, scale about 1.20 and orthographic size about 616.
            m_scale = (ratio > 1.8f) ? ratio / 1.8f : 1;

            m_camera.orthographicSize = defaultSize * m_scale;
        } 
        
        if (!scrollEnabled || !UiCampaignPopulator.IsSceneFocused)
        {
            // Zeroing velocity stops any inertia while scrolling is disabled or the scene is
            // unfocused.
            m_velocityY = 0;
            return;
        }

        // adapted dragging from https://forum.unity3d.com/threads/scroll-view-with-snapping-main-menu-style.419026/#post-2708107
        if (Input.GetMouseButtonDown(0)) {
            OnBeginDrag(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0)) {
            OnDrag(Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0)) {
            OnEndDrag(Input.mousePosition);
        }
    }

    void LateUpdate()
    {
        float deltaTime = Time.unscaledDeltaTime;

        if (!m_Dragging && m_velocityY != 0)
        {
            if (camTransform.position.y < minScrollYValue)
            {
                // Outside the bounds, velocity becomes 5 times the distance back to the edge, e.g.
                // 20 units below the minimum gives +100 units per second.
                m_velocityY = 5 * (minScrollYValue - camTransform.position.y);
            }
            else if (camTransform.position.y > maxScrollYValue)
            {
                m_velocityY = -5 * (camTransform.position.y - maxScrollYValue);
            }

            Vector3 oldPos = camTransform.position;
            // Frame-rate independent decay: velocity falls to 13.5% per second, about 0.967 per
            // frame at 60 fps.
            m_velocityY *= Mathf.Pow(m_DecelerationRate, deltaTime);

            // Below 1 unit per second motion stops, snapping to the nearest bound if still
            // outside.
            if (Mathf.Abs(m_velocityY) < 1)
            {
                m_velocityY = 0;

                if (camTransform.position.y < minScrollYValue)
                {
                    SetContentPosition(new Vector3(oldPos.x, minScrollYValue, oldPos.z));
                }
                else if (camTransform.position.y > maxScrollYValue)
                {
                    SetContentPosition(new Vector3(oldPos.x, maxScrollYValue, oldPos.z));
                }
            }

            Vector3 position = oldPos;
            position.y += m_velocityY * deltaTime;
            if (m_velocityY != 0)
            {
                SetContentPosition(position);
            }
        }
        if (m_Dragging)
        {
            // While dragging, velocity follows the camera's per-frame movement, smoothed by
            // deltaTime * 10, so a release carries the recent speed.
            float newVelocity = (camTransform.position.y - m_camPrevPosY) / deltaTime;
            m_velocityY = Mathf.Lerp(m_velocityY, newVelocity, deltaTime * 10);
        }
        if (camTransform.position.y != m_camPrevPosY)
        {
            m_camPrevPosY = camTransform.position.y;
        }
    }
    // set position, keep x and z start positions
    private void SetContentPosition(Vector3 position)
    {
        position.x = camTransform.position.x;
        position.z = camTransform.position.z;
        camTransform.position = position;
    }

	// This function caches the start drag information
	private void OnBeginDrag(Vector2 pos)
    {
        m_screenStartDragY = pos.y;
		m_camStartDragPosY = camTransform.position.y;
		m_Dragging = true;
    }

    private void OnDrag(Vector2 pos)
    {
        if (!m_Dragging)
        {
            // Starts a drag if the press itself was missed, for example while Update was returning
            // early.
            OnBeginDrag(pos);
            return;
        }

        // Flipped so the map follows the pointer: moving up 10 pixels lowers the camera by 10 *
        // scrollSensitivity. Dragging is unclamped; bounds are enforced only by the inertia step
        // in LateUpdate.
        float mouseDeltaY = (pos.y - m_screenStartDragY) * -1;
		float newY = m_camStartDragPosY + (mouseDeltaY * scrollSensitivity);

        SetContentPosition(Vector3.up * newY);
    }

    private void OnEndDrag(Vector2 pos)
    {
        m_screenEndDragY = pos.y;
        m_Dragging = false;
    }

}
