/*
 * On each enable, draws the required helmet component with the user's team design, colour and
 * logo, looking the component up once and caching it.
 */
using UnityEngine;

[RequireComponent(typeof(UiTeamHelmetPopulator))]
public class UiUserHelmetPopulator : MonoBehaviour
{
    private UiTeamHelmetPopulator m_helmet;

    public void OnEnable()
    {
        if (m_helmet == null)
        {
            m_helmet = GetComponent<UiTeamHelmetPopulator>();
        }
        if (m_helmet != null)
        {
            m_helmet.Populate(AppManager.User.TeamDesign, AppManager.User.TeamColor, AppManager.User.TeamLogo, false);
        }
    }
}
