using UnityEngine;

/// <summary>
/// Handles correctly rendering the camera to the screen.
/// </summary>
[RequireComponent( typeof( UnityEngine.Camera ) )]
public class CameraSetup : MonoBehaviour
{
    private UnityEngine.Camera m_camera;

    private bool m_updateSafeArea;

    private Rect m_lastSafeArea;

    // Use this for initialization
    private void Start()
    {
        m_camera = GetComponent<UnityEngine.Camera>();

        if ( AppManager.Cameras.UseSafe )
        {
            m_lastSafeArea = AppManager.Cameras.NormalisedSafeArea;
            m_camera.rect = m_lastSafeArea;

            m_updateSafeArea = true;
        }
        else
        {
            m_updateSafeArea = false;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if ( m_updateSafeArea && AppManager.Exists && AppManager.Cameras.NormalisedSafeArea != m_lastSafeArea )
        {
            m_lastSafeArea = AppManager.Cameras.NormalisedSafeArea;
            m_camera.rect = m_lastSafeArea;
        }
    }
}
