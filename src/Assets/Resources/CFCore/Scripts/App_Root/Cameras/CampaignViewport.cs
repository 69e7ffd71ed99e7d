/*
 * Fits a camera's pixel rectangle to this RectTransform whenever its dimensions change, also in
 * edit mode. It converts canvas units to pixels with the root canvas scale factor, then shifts the
 * result by half the gap between the screen and the enclosing IPhoneXSafeZone, treating that zone
 * as centred.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CampaignViewport : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.Camera m_camera;

    private Canvas m_canvas;
    private RectTransform m_safeZone;

    private void OnRectTransformDimensionsChange()
    {
        if(m_camera == null)
        {
            return;
        }

        // Cached after the first lookup; the root canvas is used because its scaleFactor maps
        // canvas units to screen pixels.
        if(m_canvas == null)
        {
            m_canvas = GetComponentInParent<Canvas>();
            if(!m_canvas.isRootCanvas)
            {
                m_canvas = m_canvas.rootCanvas;
            }
        }

        if(m_safeZone == null)
        {
            IPhoneXSafeZone safeZone = GetComponentInParent<IPhoneXSafeZone>();
            if (safeZone)
            {
                m_safeZone = safeZone.transform as RectTransform;
            }
        }

        Debug.Log("Campaign Viewport");
        RectTransform rectTransform = transform as RectTransform;


        Debug.Log("SafeZone Rect Size: " + m_safeZone.rect.size);
        // For example, a screen of 2000x1000 and a safe zone of 900x500 units at scale 2 give
        // 1800x1000 pixels and an offset of (100, 0).
        Vector2 safeZoneOnScreenSize = m_safeZone.rect.size * m_canvas.scaleFactor;
        Vector2 screenOnScreenSize = new Vector2(Screen.width, Screen.height);

        Vector2 screenSizeOffset = screenOnScreenSize - safeZoneOnScreenSize;
        screenSizeOffset *= 0.5f;


        Debug.Log("SafeZone Offset: " + screenSizeOffset);

        Rect rect = rectTransform.rect;
        Debug.Log(rect);
        Vector2 pos = rectTransform.anchoredPosition;
        Vector2 size = rect.size;

        // Continuing the example, an anchored position of (10, 20) at scale 2 becomes (20, 40) and
        // ends at (120, 40).
        pos *= m_canvas.scaleFactor;
        size *= m_canvas.scaleFactor;
        Debug.Log(pos);
        Debug.Log(size);

        rect.position = pos + screenSizeOffset;
        rect.size = size;


        Debug.Log(rect);

        m_camera.pixelRect = rect;
    }
}
