/*
 * Edits the search filters held on the alliance manager: alliance type, required prestige and
 * region. Each change writes the pending value on the manager and sets SearchNeedsRefresh. The
 * search scene checks that flag when it regains focus and reruns its query.
 */
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceSearchOptionsManager : MonoBehaviour
{
    public LocaliseText AllianceTypeText;
    public SmartText RequiredPrestigeText;
    public LocaliseText SelectedRegionText;

    private AllianceManager m_allianceManager;

    void Start()
    {
        m_allianceManager = AppManager.AllianceManager;
        Refresh();
    }

    void Refresh()
    {
        SetAllianceTypeText();
        RequiredPrestigeText.SetText(string.Format("<img=prestige/> {0:N0}", m_allianceManager.PendingAllianceRequiredPrestige));
        SelectedRegionText.SetKey(m_allianceManager.SelectedRegion.Name);
    }

    /// <summary>
    /// The region is chosen in another scene. Returning here refreshes the region label and marks
    /// the search for refresh, whether or not the region changed.
    /// </summary>
    void OnSceneRegainedFocus()
    {
        SelectedRegionText.SetKey(m_allianceManager.SelectedRegion.Name);
        m_allianceManager.SearchNeedsRefresh = true;
    }


    public void TypeNextOnClick()
    {
        // The type is stepped in place on the manager through ref, so the search scene reads the
        // new value.
        AllianceManager.TypeNextOnClick(ref m_allianceManager.PendingAllianceType, false, true);
        m_allianceManager.SearchNeedsRefresh = true;
        SetAllianceTypeText();
    }

    void SetAllianceTypeText()
    {
        // None has its own "Alliances_All" label. Every other type indexes the name table by its
        // enum value.
        if (m_allianceManager.PendingAllianceType == AllianceType.None)
        {
            AllianceTypeText.SetKey("Alliances_All");
        }
        else
        {
            AllianceTypeText.SetKey(AllianceManager.AllianceTypeNamesLUT[(int)m_allianceManager.PendingAllianceType]);
        }
    }

    public void TypePreviousOnClick()
    {
        AllianceManager.TypePreviousOnClick(ref m_allianceManager.PendingAllianceType, false);
        m_allianceManager.SearchNeedsRefresh = true;
        SetAllianceTypeText();
    }

    public void IncrementRequiredPrestige()
    {
        // Clamped to the range 0 through the user's own prestige. At prestige 5, an increment from
        // 5 stays 5, and a decrement from 0 stays 0.
        m_allianceManager.PendingAllianceRequiredPrestige = Mathf.Clamp(m_allianceManager.PendingAllianceRequiredPrestige + 1, 0, AppManager.User.PrestigeLevel);
        m_allianceManager.SearchNeedsRefresh = true;
        RequiredPrestigeText.SetText(string.Format("<img=prestige/> {0:N0}", m_allianceManager.PendingAllianceRequiredPrestige));
    }

    public void DecrementRequiredPrestige()
    {
        m_allianceManager.PendingAllianceRequiredPrestige = Mathf.Clamp(m_allianceManager.PendingAllianceRequiredPrestige - 1, 0, AppManager.User.PrestigeLevel);
        m_allianceManager.SearchNeedsRefresh = true;
        RequiredPrestigeText.SetText(string.Format("<img=prestige/> {0:N0}", m_allianceManager.PendingAllianceRequiredPrestige));
    }
}
