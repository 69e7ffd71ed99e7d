using System.Collections;
using System.Collections.Generic;
using CF.Online;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An alliance's profile: its flag, name, description, type, location, prestige needed, and its member list,
/// loaded from the server when shown. On the alliance hub it shows the user's own alliance (with the
/// applicants its leaders can answer); as the profile popup it shows the selected alliance, with a join button.
/// </summary>
public class UiAllianceProfileManager : MonoBehaviour
{
    // True on the alliance hub's members tab, false on the profile popup of a searched alliance
    public bool ShowUsersAlliance;

    public UiAllianceLogoPopulator AllianceLogo;
    public Text AllianceNameText;
    public Text AllianceDescriptionText;
    public Text NumMembersText;
    public Text RatingText;
    public SmartText RequiredPrestigeText;
    public LocaliseText TypeText;
    public LocaliseText LocationText;

    public GameObject Content;
    public GameObject MemberTemplate;
    public GameObject LoadingNode;

    public GameObject JoinButton;
    public GameObject DisabledButton;
    public LocaliseText DisabledButtonText;

    public UiChangeSceneButton PlayerProfileChangeSceneButton;

    private List<UiAllianceMemberPopulator> m_populators;
    private AllianceData m_alliance;
    private bool m_loadingMembers;

    private void Start()
    {
        EnsurePopulators();
        Refresh();
        StartCoroutine(LoadMembers());
    }

    private void OnEnable()
    {
        if (AppManager.AllianceManager != null)
        {
            AppManager.AllianceManager.AllianceMembersUpdatedEvent += OnMembersUpdated;
        }
    }

    private void OnDisable()
    {
        // A load in progress stops with the object's coroutines
        m_loadingMembers = false;
        if (AppManager.AllianceManager != null)
        {
            AppManager.AllianceManager.AllianceMembersUpdatedEvent -= OnMembersUpdated;
        }
    }

    public void OnSceneRegainedFocus()
    {
        Refresh();
        StartCoroutine(LoadMembers());
    }

    private void OnMembersUpdated()
    {
        Refresh();
    }

    private void EnsurePopulators()
    {
        if (m_populators == null)
        {
            m_populators = new List<UiAllianceMemberPopulator>();
            Content.GetComponentsInChildren<UiAllianceMemberPopulator>(true, m_populators);
        }
    }

    private AllianceData GetAlliance()
    {
        AllianceManager allianceManager = AppManager.AllianceManager;
        if (ShowUsersAlliance || allianceManager.SelectedAlliance == null)
        {
            return allianceManager.Alliance;
        }

        return allianceManager.SelectedAlliance;
    }

    private bool IsUsersAlliance
    {
        get
        {
            AllianceManager allianceManager = AppManager.AllianceManager;
            return m_alliance != null && allianceManager.UserInAlliance && m_alliance.AllianceId == allianceManager.Alliance.AllianceId;
        }
    }

    private void Refresh()
    {
        EnsurePopulators();
        m_alliance = GetAlliance();
        if (m_alliance == null)
        {
            return;
        }

        if (AllianceLogo != null)
        {
            AllianceLogo.Populate(m_alliance.Color, m_alliance.Icon);
        }

        AllianceNameText.SetText(string.IsNullOrEmpty(m_alliance.Name) ? string.Empty : m_alliance.Name.ToUpper());
        AllianceDescriptionText.SetText(m_alliance.Description);
        NumMembersText.SetText(string.Format("{0}/{1}", m_alliance.NumMembers, m_alliance.MemberCap));

        if (RatingText != null)
        {
            RatingText.SetText(m_alliance.TotalRating.ToString("N0"));
        }

        if (RequiredPrestigeText != null)
        {
            RequiredPrestigeText.SetText(string.Format("<img=prestige/> {0:N0}", m_alliance.RequiredPrestigeLevel));
        }

        if (TypeText != null)
        {
            int type = (int)m_alliance.AllianceType;
            TypeText.SetKey(type >= 0 && type < AllianceManager.AllianceTypeNamesLUT.Length ? AllianceManager.AllianceTypeNamesLUT[type] : "Alliances_All");
        }

        if (LocationText != null)
        {
            LocationText.SetKey(AllianceManager.GetRegion(m_alliance.Region).Name);
        }

        RefreshJoinButton();
        PopulateMembers();
    }

    private void RefreshJoinButton()
    {
        if (JoinButton == null || DisabledButton == null)
        {
            return;
        }

        if (IsUsersAlliance || AppManager.AllianceManager.UserInAlliance)
        {
            JoinButton.Hide();
            DisabledButton.Hide();
            return;
        }

        bool full = m_alliance.NumMembers >= m_alliance.MemberCap;
        bool prestigeTooLow = m_alliance.RequiredPrestigeLevel > AppManager.User.PrestigeLevel;
        bool applied = m_alliance.AllianceType == AllianceType.Apply && m_alliance.AppliedFor;
        bool closed = m_alliance.AllianceType == AllianceType.Closed;
        bool canJoin = !full && !prestigeTooLow && !applied && !closed;

        JoinButton.SetVisible(canJoin);
        DisabledButton.SetVisible(!canJoin);

        if (DisabledButtonText != null)
        {
            DisabledButtonText.SetKey(applied ? "Alliances_Applied" : "Alliances_Join");
        }
    }

    private void PopulateMembers()
    {
        List<AllianceMember> members = new List<AllianceMember>();

        if (IsUsersAlliance && AppManager.AllianceManager.UserCanRespondToApplicants() && m_alliance.Applicants != null)
        {
            members.AddRange(m_alliance.Applicants);
        }
        members.AddRange(m_alliance.AllianceMembers);

        CFUtilities.PopulateScrollableList<AllianceMember, UiAllianceMemberPopulator>(members, m_populators, MemberTemplate, Content.transform, true);

        if (LoadingNode != null)
        {
            LoadingNode.SetVisible(m_loadingMembers && members.Count == 0);
        }
    }

    private IEnumerator LoadMembers()
    {
        if (m_loadingMembers || AppManager.Instance.DebugMode)
        {
            yield break;
        }

        AllianceData alliance = GetAlliance();
        if (alliance == null || alliance.AllianceId < 0)
        {
            yield break;
        }

        m_loadingMembers = true;
        if (LoadingNode != null)
        {
            LoadingNode.Show();
        }

        AppManager.AllianceManager.SelectedAllianceId = alliance.AllianceId;

        AutoRetryRequestHandler request = new AutoRetryRequestHandler(new GetAllianceMembersRequest());
        yield return StartCoroutine(request.Run());

        if (IsUsersAlliance && AppManager.AllianceManager.UserCanRespondToApplicants())
        {
            AutoRetryRequestHandler applicants = new AutoRetryRequestHandler(new GetAllianceApplicantsRequest());
            yield return StartCoroutine(applicants.Run());
        }

        m_loadingMembers = false;
        if (LoadingNode != null)
        {
            LoadingNode.Hide();
        }

        Refresh();
    }

    public void OnMemberSelected(UiAllianceMemberPopulator selectedMember)
    {
        // Only the user's own alliance opens its members' management
        if (!IsUsersAlliance || selectedMember.Member == null)
        {
            return;
        }

        AppManager.AllianceManager.SelectedMember = selectedMember.Member;
        if (PlayerProfileChangeSceneButton != null)
        {
            PlayerProfileChangeSceneButton.ButtonPressed();
        }
    }

    public void OnJoinPressed()
    {
        if (m_alliance == null || IsUsersAlliance)
        {
            return;
        }

        AppManager.AllianceManager.SelectedAlliance = m_alliance;
        AppManager.TrackingManager.LogAllianceJoinFunnelEvent(AllianceJoinFunnelStep.JoinAllianceAttempt);
        StartCoroutine(DoJoinAlliance());
    }

    private IEnumerator DoJoinAlliance()
    {
        AutoRetryRequestHandler request = new AutoRetryRequestHandler(new JoinAllianceRequest());
        yield return StartCoroutine(request.Run());

        if (request.IsSuccessful)
        {
            if (AppManager.AllianceManager.UserInAlliance)
            {
                AppManager.AppState.NotifyDataChanged();
                AppManager.TransitionManager.ShowPopup("AllianceJoinedPopup");
            }
            else
            {
                AppManager.AllianceManager.OnAppliedToSelectedAlliance();
                RefreshJoinButton();
            }
        }
    }
}
