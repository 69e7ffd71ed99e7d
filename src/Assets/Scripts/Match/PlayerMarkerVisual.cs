using UnityEngine;

/// <summary>
/// One marker (pip) of an athlete on the formation diagram. A formation athlete has an offense and a defense
/// marker; only the one of the side the formation shows is active, and an active marker is visible, in its
/// team's colours, whenever its athlete is.
/// </summary>
public class PlayerMarkerVisual : MonoBehaviour
{
    private bool m_isActive = true;

    public bool IsActive { get { return m_isActive; } }

    /// <summary>Marks this marker as the one in use (or not) and shows or hides it accordingly.</summary>
    public void SetActive(bool isActive)
    {
        m_isActive = isActive;
        UpdateMarkerVisibility();
    }

    public void UpdateMarkerVisibility()
    {
        if (gameObject.activeSelf != m_isActive)
        {
            gameObject.SetActive(m_isActive);
        }

        if (m_isActive)
        {
            TeamColorUIImage[] colouredParts = GetComponentsInChildren<TeamColorUIImage>(true);
            for (int i = 0; i < colouredParts.Length; i++)
            {
                colouredParts[i].RefreshColor();
            }
        }
    }
}
