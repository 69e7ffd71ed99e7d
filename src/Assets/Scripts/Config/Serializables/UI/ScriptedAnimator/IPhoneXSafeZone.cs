/*
 * Fits a RectTransform's anchors into the screen's safe area. Start subscribes to the cameras'
 * SafeAreaChanged event and reads whether the safe area is in use. While it is, Update captures
 * the original anchors once and, whenever the safe area differs from the last one applied, maps
 * those anchors into the safe area's normalised rectangle.
 */
using MelriLor.Core;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class IPhoneXSafeZone : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        AppManager.Cameras.SafeAreaChanged += OnSafeAreaChanged;
        OnSafeAreaChanged();
    }

    private void OnDestroy()
    {
        // Checks that AppManager and its cameras still exist before unsubscribing, since they may
        // be destroyed first during teardown.
        if (AppManager.Exists && (bool)AppManager.Cameras)
        {
            AppManager.Cameras.SafeAreaChanged -= OnSafeAreaChanged;
        }
    }

    private void OnSafeAreaChanged()
    {
        m_updateSafeArea = AppManager.Cameras.UseSafe;
    }

    private void Update()
    {
        if (!m_updateSafeArea)
        {
            // When UseSafe is false the anchors keep whatever values they last had; they are not
            // restored.
            return;
        }

        if (m_transform == null)
        {
            m_transform = GetComponent<RectTransform>();

            // The max anchor is stored as its distance from the top-right corner, so it can be
            // subtracted from the safe area's far edge.
            m_originalMaxAnchor = new Vector2(1.0f - m_transform.anchorMax.x, 1.0f - m_transform.anchorMax.y);
            m_originalMinAnchor = m_transform.anchorMin;
        }

        if (AppManager.Exists && AppManager.Cameras.SafeArea != m_lastSafeArea)
        {
            m_lastSafeArea = AppManager.Cameras.SafeArea;
            var size1 = m_lastSafeArea.position;
            var size2 = m_lastSafeArea.position + m_lastSafeArea.size;

            size1.x /= Screen.width;
            size1.y /= Screen.height;
            size2.x /= Screen.width;
            size2.y /= Screen.height;

            var widthAdjust = size2.x - size1.x;
            var heightAdjust = size2.y - size1.y;

            // Example: a screen width of 1000 with a safe x range of 50 to 950 gives 0.05 and
            // 0.95, and a widthAdjust of 0.9. An original anchorMin.x of 0.5 becomes 0.05 + 0.45 =
            // 0.5, and an anchorMax.x of 1 becomes 0.95.
            m_transform.anchorMin = new Vector2(size1.x + m_originalMinAnchor.x * widthAdjust,
                size1.y + m_originalMinAnchor.y * heightAdjust);
            m_transform.anchorMax = new Vector2(size2.x - m_originalMaxAnchor.x * widthAdjust,
                size2.y - m_originalMaxAnchor.y * heightAdjust);
        }
    }

    private RectTransform m_transform;
    private bool m_updateSafeArea;
    private Rect m_lastSafeArea;
    private Vector2 m_originalMinAnchor;
    private Vector2 m_originalMaxAnchor;
}
