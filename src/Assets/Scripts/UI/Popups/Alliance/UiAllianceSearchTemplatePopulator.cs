/*
 * One alliance search result. Populate fills the logo, name, member count, prestige requirement,
 * region and button label, then shows either the join button or the disabled button. Selecting the
 * row stores the alliance as SelectedAlliance and opens the profile popup a frame later. Pressing
 * join logs a funnel event, stores SelectedAlliance and runs an auto-retried join request. On
 * success it shows the joined popup, or marks the alliance as applied when the user is still
 * outside an alliance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CF.Online;
using MelriLor.UI;

public class UiAllianceSearchTemplatePopulator : MonoBehaviour
{
    public UiAllianceLogoPopulator AllianceLogo;
    public Text AllianceNameText;
    public Text MembersText;
    public SmartText PrestigeReqText;
    public LocaliseText LocationText;
    public LocaliseText ButtonText;
    public LocaliseText DisabledButtonText;
    
    public GameObject JoinButton;
    public GameObject DisabledButton;
    public GameObject FullText;

    AllianceData m_alliance;
    public AllianceData Alliance { get { return m_alliance; } }

    public void Populate(AllianceData alliance)
    {
        m_alliance = alliance;
        AllianceLogo.Populate(m_alliance.Color, m_alliance.Icon);
        AllianceNameText.SetText(m_alliance.Name.ToUpper());

        // E.g. 12 members out of a cap of 30 shows "12/30".
        MembersText.SetText(string.Format("{0}/{1}", alliance.NumMembers, alliance.MemberCap));
        PrestigeReqText.SetText(string.Format("<img=prestige/> {0:N0}", alliance.RequiredPrestigeLevel));
        // Apply-type alliances label the button Apply; all others label it Join.
        ButtonText.SetKey(alliance.AllianceType == AllianceType.Apply ? "Alliances_Apply" : "Alliances_Join");
        var regionName = AllianceManager.GetRegion(alliance.Region);
        // An unknown region gets an empty key.
        if (regionName != null)
        {
            LocationText.SetKey(regionName.Name);
        }
        else
        {
            LocationText.SetKey(string.Empty);
        }

        // An alliance is full once NumMembers reaches MemberCap, e.g. 30/30.
        bool full = alliance.NumMembers >= alliance.MemberCap;
        bool prestigeTooLow = alliance.RequiredPrestigeLevel > AppManager.User.PrestigeLevel;
        // Only Apply-type alliances can be in the applied state.
        bool applied = alliance.AllianceType == AllianceType.Apply && alliance.AppliedFor;

        MembersText.SetVisible(!full);
        FullText.SetVisible(full);

        // Join shows only when none of the three blocking conditions holds; otherwise the disabled
        // button shows, so exactly one of the two is visible.
        JoinButton.SetVisible(!full && !prestigeTooLow && !applied);
        DisabledButton.SetVisible(full || prestigeTooLow || applied);

        // The disabled label reads Applied only for an application; full or prestige-blocked
        // alliances keep the Join label.
        DisabledButtonText.SetKey(applied ? "Alliances_Applied" : "Alliances_Join");
    }

    public void OnAllianceSelected()
    {
        if (Alliance == null)
        {
            return;
        }

        AppManager.AllianceManager.SelectedAlliance = Alliance;
        StartCoroutine(ShowProfile());
    }

    public void OnJoinAlliancePressed()
    {
        if (Alliance == null)
        {
            return;
        }

        // SelectedAlliance is set before the join coroutine starts.
        AppManager.AllianceManager.SelectedAlliance = Alliance;
        AppManager.TrackingManager.LogAllianceJoinFunnelEvent(AllianceJoinFunnelStep.JoinAllianceAttempt);
        StartCoroutine(DoJoinAlliance());
    }

    private IEnumerator ShowProfile()
    {
        // Waits one frame before the profile popup is shown.
        yield return 0;
        AppManager.TransitionManager.ShowPopup("AllianceProfilePopup");
    }

    private IEnumerator DoJoinAlliance()
    {
        var request = new AutoRetryRequestHandler(new JoinAllianceRequest());
        yield return StartCoroutine(request.Run());

        // A failed request leaves the buttons unchanged.
        if (request.IsSuccessful)
        {
            // A success that leaves the user outside an alliance is handled as an application: the
            // button turns into a disabled Applied button and the manager is notified.
            if (AppManager.AllianceManager.UserInAlliance)
            {
                AppManager.AppState.NotifyDataChanged();
                AppManager.TransitionManager.ShowPopup("AllianceJoinedPopup");
            }
            else
            {
                JoinButton.Hide();
                DisabledButton.Show();
                DisabledButtonText.SetKey("Alliances_Applied");
                AppManager.AllianceManager.OnAppliedToSelectedAlliance();
            }
        }
    }
}
