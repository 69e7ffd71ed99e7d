/*
 * Shows alliance settings and lets the leader edit the description, type and required prestige
 * before committing. Start makes the user's alliance the selected one and copies its region, name,
 * description, prestige, type, colour and icon into the alliance manager's pending fields. Refresh
 * then shows either the leader panel or the member panel. Edits change only the pending fields.
 * CommitChangesPressed sends an update request and goes back on success. OnCloseAnimFinished
 * either restarts the leave flow, if the user is no longer in the alliance, or backs out one frame
 * later.
 */
using System.Collections;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;
using CF.Online;

public class UiAllianceSettingsManager : MonoBehaviour
{
    public UiBackAfterAnimation BackAfterAnim;
    public UiChangeSceneButton LeaveAllianceChangeSceneButton;

    public GameObject LeavePopup;

    // switched if leader or not
    public GameObject NormalInfo;
    public GameObject LeaderInfo;

    public UiAllianceLogoPopulator AllianceLogo;

    public Text AllianceNameText;
    public InputField AllianceDescInputField;
    public LocaliseText AllianceTypeText;
    public SmartText RequiredPrestigeText;
    public LocaliseText LocationText;

    private AllianceManager m_allianceManager;

    /// <summary>
    /// Stops ValidateDescriptionChange from reacting to its own write to the input field, which
    /// raises the change event again.
    /// </summary>
    bool m_tempChangeValue;

    void Start()
    {
        m_allianceManager = AppManager.AllianceManager;

        // ensure Selected Alliance is actual alliance
        AllianceData alliance = m_allianceManager.Alliance;
        // Later screens that read SelectedAlliance then see the user's own alliance.
        if (m_allianceManager.SelectedAlliance != alliance)
        {
            m_allianceManager.SelectedAlliance = alliance;
        }

        // PopulateRegionData
        m_allianceManager.SelectedRegion = AllianceManager.GetRegion(alliance.Region);

        // Pending fields are seeded from the live alliance so leader edits start from its current
        // values.
        m_allianceManager.PendingAllianceName = alliance.Name;
        m_allianceManager.PendingAllianceDescription = alliance.Description;
        m_allianceManager.PendingAllianceRequiredPrestige = alliance.RequiredPrestigeLevel;

        // basic type enum transfer
        m_allianceManager.PendingAllianceType = alliance.AllianceType;

        m_allianceManager.PendingAllianceColor = alliance.Color;
        m_allianceManager.PendingAllianceIcon = alliance.Icon;

        Refresh();
    }

    /// <summary>
    /// Returning from another scene may have changed the region or the pending logo, so both are
    /// redrawn.
    /// </summary>
    void OnSceneRegainedFocus()
    {
        // update location only happens on return
        LocationText.SetKey(m_allianceManager.SelectedRegion.Name);

        // update logo on return too
        if (AllianceLogo != null)
        {
            AllianceLogo.Populate(m_allianceManager.PendingAllianceColor, m_allianceManager.PendingAllianceIcon);
        }
    }

    void Refresh()
    {
        // Only the Leader role gets the editable panel. Other roles see NormalInfo, and the
        // editable fields below are left unpopulated.
        bool canEdit = m_allianceManager.UserRole == AllianceRole.Leader;

        LeaderInfo.SetVisible(canEdit);
        NormalInfo.SetVisible(!canEdit);

        // leader view
        if (canEdit)
        {
            AllianceNameText.SetText(m_allianceManager.PendingAllianceName);
            AllianceDescInputField.SetText(m_allianceManager.PendingAllianceDescription);
            // Unlike the search options, there is no special label for None here. The type indexes
            // the name table directly.
            AllianceTypeText.SetKey(AllianceManager.AllianceTypeNamesLUT[(int)m_allianceManager.PendingAllianceType]);
            RequiredPrestigeText.SetText(string.Format("<img=prestige/> {0}", m_allianceManager.PendingAllianceRequiredPrestige));
            LocationText.SetKey(m_allianceManager.SelectedRegion.Name);

            if (AllianceLogo != null)
            {
                AllianceLogo.Populate(m_allianceManager.PendingAllianceColor, m_allianceManager.PendingAllianceIcon);
            }
        }
    }

    public void LeaveAlliancePressed()
    {
        // popup confirm "are you sure you want to leave"
        LeavePopup.Show();
    }

    public void ValidateDescriptionChange(string desc)
    {
        if (m_tempChangeValue)
        {
            return;
        }

        m_tempChangeValue = true;
        // The validated text is written back, then stored as the pending description.
        AllianceDescInputField.text = CFUtilities.ValidateInput(desc, true);
        m_tempChangeValue = false;

        OnDescriptionChanged();
    }

    public void OnDescriptionChanged()
    {
        m_allianceManager.PendingAllianceDescription = AllianceDescInputField.text;
    }
    
    public void TypeNextOnClick()
    {
        AllianceManager.TypeNextOnClick(ref m_allianceManager.PendingAllianceType);
        AllianceTypeText.SetKey(AllianceManager.AllianceTypeNamesLUT[(int)m_allianceManager.PendingAllianceType]);
    }

    public void TypePreviousOnClick()
    {
        AllianceManager.TypePreviousOnClick(ref m_allianceManager.PendingAllianceType);
        AllianceTypeText.SetKey(AllianceManager.AllianceTypeNamesLUT[(int)m_allianceManager.PendingAllianceType]);
    }

    public void IncrementRequiredPrestige()
    {
        // Clamped to the range 0 through the user's prestige. The "{0}" format has no group
        // separator, so 1200 shows as "1200" here but "1,200" in the search options.
        m_allianceManager.PendingAllianceRequiredPrestige = Mathf.Clamp(m_allianceManager.PendingAllianceRequiredPrestige + 1, 0, AppManager.User.PrestigeLevel);
        RequiredPrestigeText.SetText(string.Format("<img=prestige/> {0}", m_allianceManager.PendingAllianceRequiredPrestige));
    }

    public void DecrementRequiredPrestige()
    {
        m_allianceManager.PendingAllianceRequiredPrestige = Mathf.Clamp(m_allianceManager.PendingAllianceRequiredPrestige - 1, 0, AppManager.User.PrestigeLevel);
        RequiredPrestigeText.SetText(string.Format("<img=prestige/> {0}", m_allianceManager.PendingAllianceRequiredPrestige));
    }

    public void CommitChangesPressed()
    {
        StartCoroutine(UpdateAlliance());
    }

    IEnumerator UpdateAlliance()
    {
        var request = new AutoRetryRequestHandler(new UpdateAllianceRequest());
        // The request runs on AppManager.Instance, so it continues even if this object is disabled
        // while waiting.
        yield return AppManager.Instance.StartCoroutine(request.Run());

        // On failure the settings stay open with the pending values unchanged.
        if (request.IsSuccessful)
        {
            BackAfterAnim.OnBackButtonPressed();
        }
    }

    public void OnCloseAnimFinished()
    {
        // check if the member was kicked during the close anim
        if (!AppManager.AllianceManager.UserInAlliance)
        {
            // if so then reset the flow
            LeaveAllianceChangeSceneButton.ButtonPressed();
        }
        else
        {
            // ClosePopup defers BackPressed by one frame.
            StartCoroutine(ClosePopup());
        }
    }

    IEnumerator ClosePopup()
    {
        yield return 0;
        AppManager.TransitionManager.BackPressed();
    }
}
