using UnityEngine;

/// <summary>
/// The coach's menu of the match: a panel of coach skill buttons (CoachSkillClickable) that the user can
/// activate while choosing a play. Opening it sets each button to the skill for the side the user is on;
/// activating a skill closes it.
/// </summary>
public class CoachMenu : MonoBehaviour
{
    private static CoachMenu s_instance;

    public GameObject MenuPanel;
    public CoachSkillClickable[] SkillButtons;

    private bool m_isOpen;

    public static CoachMenu Instance { get { return s_instance; } }

    public bool IsOpen { get { return m_isOpen; } }

    private void Awake()
    {
        s_instance = this;
        SetPanelVisible(false);
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    public void OpenMenu()
    {
        if (MatchFlowManager.Instance == null || !MatchFlowManager.Instance.IsUserAllowedToOpenAthleteDetailsPopup())
        {
            return;
        }

        bool userOnOffense = MatchFlowManager.Instance.UserInPossession;
        for (int i = 0; i < SkillButtons.Length; i++)
        {
            if (SkillButtons[i] != null)
            {
                SkillButtons[i].SetOffense(userOnOffense);
            }
        }
        SetPanelVisible(true);
    }

    public void CloseMenu()
    {
        SetPanelVisible(false);
    }

    private void SetPanelVisible(bool isVisible)
    {
        m_isOpen = isVisible;
        if (MenuPanel != null)
        {
            MenuPanel.SetActive(isVisible);
        }
    }
}
