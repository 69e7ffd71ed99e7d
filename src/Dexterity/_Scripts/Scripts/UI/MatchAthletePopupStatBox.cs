/*
 * Holds one stat's label, value and change arrows for the popup, and lazily caches the Image on
 * its own object.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchAthletePopupStatBox : MonoBehaviour
{
    public Text StatShortName;
    public Text StatValue;

    public GameObject ArrowUp;
    public GameObject ArrowDown;

    private Image m_imageComponent;
    public Image ImageComponent
    {
        get
        {
            if (m_imageComponent == null)
            {
                m_imageComponent = this.gameObject.GetComponent<Image>();
            }
            return m_imageComponent;
        }
    }
}
