/*
 * On each enable, paints the required alliance logo component with the current alliance's colour
 * and icon, looking the component up once and caching it.
 */
using UnityEngine;

[RequireComponent(typeof(UiAllianceLogoPopulator))]
public class UiUserAllianceLogoPopulator : MonoBehaviour
{
    private UiAllianceLogoPopulator m_logo;

    public void OnEnable()
    {
        if (m_logo == null)
        {
            m_logo = GetComponent<UiAllianceLogoPopulator>();
        }
        if (m_logo != null)
        {
            m_logo.Populate(AppManager.AllianceManager.Alliance.Color, AppManager.AllianceManager.Alliance.Icon);
        }
    }
}
