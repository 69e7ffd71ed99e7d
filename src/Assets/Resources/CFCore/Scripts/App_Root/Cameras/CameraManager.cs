/*
 * Keeps one camera manager alive across scene loads and, when UseSafe reports an iPhone X or
 * later, polls Screen.safeArea once per real-time second for as long as the object lives. Each
 * change is stored as a pixel rect and as a 0–1 normalized rect, optionally made symmetric, and is
 * announced through SafeAreaChanged so listeners can re-read SafeArea or NormalisedSafeArea.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Handles managing cameras in the game.
/// </summary>
public class CameraManager : MonoBehaviour
{
    public enum EditorSafeZoneOption
    {
        Disabled,
        TallScreenOnly,
        Always
    }

    [SerializeField]
    private UnityEngine.Camera m_cameraUI;

    [SerializeField]
    private bool m_centerSafeArea;

    [SerializeField]
    private Rect m_editorSafeArea;

    [SerializeField]
    private EditorSafeZoneOption m_useEdtiorSafeArea;

    public UnityEngine.Camera CameraUI { get { return m_cameraUI; } }

    /// <summary>
    /// Last raw safe area seen. It starts zeroed, so the first poll normally raises
    /// SafeAreaChanged.
    /// </summary>
    private Rect m_lastArea;
    public Rect SafeArea { get { return m_safeArea; } }
    public Rect NormalisedSafeArea { get { return m_normalizedSafeArea; } }

    private Rect m_safeArea;
    private Rect m_normalizedSafeArea;

    public event System.Action SafeAreaChanged;

    public bool UseSafe
    {
        get
        {
            return CFUtilities.IsIPhoneXOrLater();
        }
    }

    private IEnumerator Start()
    {
        // Any instance other than the one AppManager.Cameras holds destroys itself and stops, so
        // only one copy survives DontDestroyOnLoad.
        if ( AppManager.Cameras != this )
        {
            Destroy( gameObject );
            yield break;
        }

        DontDestroyOnLoad( gameObject );

        // On other devices the coroutine ends here, leaving both safe-area rects zeroed and the
        // event never raised.
        if ( UseSafe )
        {
            while ( true )
            {
                float x;
                float y;
                float width;
                float height;
                if ( !UseSafe )
                {
                    x = 0f;
                    y = 0f;
                    width = Screen.width;
                    height = Screen.height;
                }
                else
                {
                    Rect area = Screen.safeArea;
                    x = area.x;
                    y = area.y;
                    width = area.width;
                    height = area.height;
                }

                // The check uses the raw values, before centering, so a change is detected even
                // though the stored rect may be adjusted.
                if ( x != m_lastArea.x || y != m_lastArea.y || width != m_lastArea.width || height != m_lastArea.height )
                {
                    m_lastArea.x = x;
                    m_lastArea.y = y;
                    m_lastArea.width = width;
                    m_lastArea.height = height;

                    // Each axis takes the larger inset for both sides, e.g. screen width 1125, x
                    // 0, safe width 1080: invX = 45, x = 45, width = 1125 − 90 = 1035.
                    if ( m_centerSafeArea )
                    {
                        float invX = Screen.width - ( x + width );

                        x = Mathf.Max( x, invX );
                        width = Screen.width - 2f * x;

                        float invY = Screen.height - ( y + height );
                        y = Mathf.Max(y, invY);
                        height = Screen.height - 2f * y;

                        m_safeArea.width = width;
                        m_safeArea.height = height;
                    }

                    m_safeArea.x = x;
                    m_safeArea.y = y;
                    m_safeArea.width = width;
                    m_safeArea.height = height;

                    // Dividing by the screen size gives fractions, e.g. 45 / 1125 = 0.04.
                    m_normalizedSafeArea.x = m_safeArea.x / Screen.width;
                    m_normalizedSafeArea.y = m_safeArea.y / Screen.height;
                    m_normalizedSafeArea.width = m_safeArea.width / Screen.width;
                    m_normalizedSafeArea.height = m_safeArea.height / Screen.height;

                    if ( SafeAreaChanged != null )
                    {
                        SafeAreaChanged();
                    }
                }

                // A real-time wait keeps polling even while Time.timeScale is zero.
                yield return new WaitForSecondsRealtime( 1.0f );
            }
        }
    }
}
