/*
 * Holds the signed-in user's alliance data and the values picked in alliance screens (pending
 * name, type, region, selected alliance and member), and drives chat, treasury, multiplayer and
 * HUD refreshes through AppManager when membership changes. LoadFromData and OnAllianceLeft are
 * the two paths that change which alliance the user is in, and both record PreviousAllianceID
 * before replacing the data. The member-changing calls (applicant responses, promotions, kicks)
 * edit Alliance locally, post a system chat message and then raise AllianceMembersUpdatedEvent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MelriLor.FenbeLio;

public class AllianceManager
{
    public enum ServerState { Nsync, NotInAlliance, AlreadyInAlliance }

    /// <summary>
    /// Raised, only when a listener is attached, after each local membership change made by
    /// RespondedToApplicant, MemberPromotedOrDemoted and MemberKicked.
    /// </summary>
    public Action AllianceMembersUpdatedEvent;

    public string PendingAllianceName = string.Empty;
    public string PendingAllianceDescription = string.Empty;

    public AllianceType PendingAllianceType = AllianceType.None;

    public int SelectedAllianceId = -1;

    /// <summary>
    /// Starts at the ANY entry, index 0 of AllianceRegions, whose short code is empty.
    /// </summary>
    public RegionName  SelectedRegion = AllianceRegions[0];
    
    public bool SearchNeedsRefresh = true;

    private AllianceData m_usersAlliance = null;
    public AllianceData SelectedAlliance = null;
    public AllianceMember SelectedMember = null;
    public int SelectedKickReason;

    public int PendingAllianceRequiredPrestige = 0;
    public int PendingAllianceIcon = 0;
    public int PendingAllianceColor = 0;

    public bool QuickJoinAttempted = false;

    public ServerState SyncState = ServerState.Nsync;
    
    public static readonly string[] AllianceTypeNamesLUT = new string[] { "Alliances_Public", "Alliances_InviteOnly", "Alliances_Closed" };
    public static readonly string[] AllianceRoleNamesLUT = new string[] { "Alliances_Member", "Alliances_Coleader", "Alliances_Leader" };
    
    /// <summary>
    /// Index 0 is the catch-all ANY region with an empty short code; GetRegion,
    /// ClearAlliaceSearchParameters and ResetPendingOptions all fall back to it.
    /// </summary>
    public static readonly List<RegionName> AllianceRegions = new List<RegionName> {
        new RegionName(string.Empty, "Alliances_Location_ANY"),
        
        new RegionName("WUS", "Alliances_Location_WUS"),
        new RegionName("CUS", "Alliances_Location_CUS"),
        new RegionName("EUS", "Alliances_Location_EUS"),
        new RegionName("WCA", "Alliances_Location_WCA"),
        new RegionName("ECA", "Alliances_Location_ECA"),
        new RegionName("CAM", "Alliances_Location_CAM"),
        new RegionName("SAM", "Alliances_Location_SAM"),
        new RegionName("OCE", "Alliances_Location_OCE"),
        new RegionName("UKI", "Alliances_Location_UKI"),
        new RegionName("EEU", "Alliances_Location_EEU"),
        new RegionName("SAS", "Alliances_Location_SAS"),
        new RegionName("CAS", "Alliances_Location_CAS"),
        new RegionName("EAS", "Alliances_Location_EAS"),
        new RegionName("RUS", "Alliances_Location_RUS")
    };

    public AllianceManager()
    {
        m_usersAlliance = new AllianceData();
        // Loaded once per manager from this Resources path; Resources.Load returns null if no
        // asset of that type is found there.
        ColorMap = Resources.Load<AllianceColorMap>("Data/AllianceColorMap");
    }

    private int m_numApplications = 0;

    public AllianceData Alliance
    {
        get
        {
            return m_usersAlliance;
        }
    }

    public AllianceColorMap ColorMap { get; set; }
    public CFMessage CurrentAllianceMessage { get; set; }

    public bool UserInAlliance
    {
        // A negative AllianceId means the user has no alliance; zero counts as a valid id.
        get { return m_usersAlliance.AllianceId >= 0; }
    }

    public int NumApplications
    {
        get { return m_numApplications; }
    }

    public int PreviousAllianceID { get; private set; }

    /// <summary>
    /// Remembers the old id and reloads the alliance. Only when the id changed does it tear down
    /// the old alliance's chat and treasury state (if there was one) and connect chat for the new
    /// one (if there is one). For example, going from alliance 5 to -1 posts the left message,
    /// unsubscribes and clears chat and refreshes the treasury, but skips Connect. User details are
    /// refreshed on every call, changed or not.
    /// </summary>
    public void LoadFromData(IDictionary<string, object> data)
    {
        PreviousAllianceID = m_usersAlliance.AllianceId;
        
        Alliance.LoadFromData(data);
        if (m_usersAlliance.AllianceId != PreviousAllianceID)
        {
            if (PreviousAllianceID >= 0)
            {
                AppManager.ChatManager.AddMessageToSelectedChannel(AllianceMessageType.SystemUserLeft,string.Empty);

                AppManager.ChatManager.UnsubscribeFromAllianceChat();
                AppManager.ChatManager.ClearMessages();

                AppManager.AllianceTreasuryManager.RefreshAlliance();
            }

            if(m_usersAlliance.AllianceId >= 0)
            {
                AppManager.ChatManager.Connect();
            }

            AppManager.AllianceMultiplayerManager.RefreshAlliance();
            AppManager.HUD.TopFramePopulator.Refresh();
        }

        AppManager.MultiplayerManager.RefreshUserDetails();
    }

    public void LoadApplicantsFromData(IDictionary<string, object> data)
    {
        // The current count is passed as the fallback value argument alongside the out target.
        Helpers.TryGetTypedValue(data, "count", m_numApplications, out m_numApplications);
    }

    /// <summary>
    /// Resets local state at once rather than waiting for LoadFromData: the old id is kept in
    /// PreviousAllianceID, the alliance data and applicant count are reset, chat is dropped,
    /// dependent systems refresh, and the search filters return to their defaults.
    /// </summary>
    public void OnAllianceLeft()
    {
        PreviousAllianceID = Alliance.AllianceId;

        m_usersAlliance = new AllianceData();

        AppManager.ChatManager.UnsubscribeFromAllianceChat();
        AppManager.ChatManager.ClearMessages();

        m_numApplications = 0;
        AppManager.HUD.TopFramePopulator.Refresh();

        AppManager.AllianceMultiplayerManager.RefreshAlliance();
        AppManager.AllianceTreasuryManager.RefreshAlliance();
        AppManager.MultiplayerManager.RefreshUserDetails();

        ClearAlliaceSearchParameters();
    }

    /// <summary>
    /// Unlike ResetPendingOptions, this leaves the pending name and description alone and sets the
    /// type to None rather than Open.
    /// </summary>
    private void ClearAlliaceSearchParameters()
    {
        PendingAllianceRequiredPrestige = 0;
        PendingAllianceType = AllianceType.None;
        SelectedRegion = AllianceRegions[0];
    }

    /// <summary>
    /// Calls Apply only while AppliedFor is false, so repeated calls apply once; SelectedAlliance
    /// must be set beforehand.
    /// </summary>
    public void OnAppliedToSelectedAlliance()
    {
        if (!SelectedAlliance.AppliedFor)
        {
            SelectedAlliance.Apply();
        }
    }

    /// <summary>
    /// Scans the member list for the current user's ID and returns None when the user is not
    /// listed.
    /// </summary>
    public AllianceRole UserRole
    {
        get
        {
            for (int i = 0; i < Alliance.AllianceMembers.Count; ++i)
            {
                AllianceMember member = Alliance.AllianceMembers[i];
                if (member.ID == AppManager.User.ID)
                {
                    return member.Role;
                }
            }

            return AllianceRole.None;
        }
    }

    /// <summary>
    /// Only the Leader and Elder roles may accept or reject applicants.
    /// </summary>
    public bool UserCanRespondToApplicants()
    {
        if (!UserInAlliance)
        {
            return false;
        }

        AllianceRole role = UserRole;
        return (role == AllianceRole.Leader || role == AllianceRole.Elder);
    }

    /// <summary>
    /// An accepted applicant joins as Member and a joined message is posted. In both outcomes the
    /// applicant is removed from Applicants, the members are re-sorted and listeners are notified.
    /// </summary>
    public void RespondedToApplicant(AllianceMember applicant, bool accepted)
    {
        if (accepted)
        {
            applicant.Role = AllianceRole.Member;
            Alliance.AddMember(applicant);

            AppManager.ChatManager.AddMessageToSelectedChannel(AllianceMessageType.SystemUserJoined,"0",applicant.ID,applicant.Name);
        }

        Alliance.Applicants.Remove(applicant);

        Alliance.SortMembers();

        if (AllianceMembersUpdatedEvent != null)
        {
            AllianceMembersUpdatedEvent();
        }
    }

    /// <summary>
    /// Moves the role one enum step up or down, then clamps it into the numeric range from Member
    /// to Leader before its integer value is posted in the chat message. For example, demoting a
    /// Member steps below Member, and the clamp returns it to Member.
    /// </summary>
    public void MemberPromotedOrDemoted(AllianceMember applicant, bool promoted)
    {
        applicant.Role += (promoted == true) ? 1 : -1;
        Alliance.SortMembers();

        applicant.Role = (AllianceRole)Mathf.Clamp((int)applicant.Role, (int)AllianceRole.Member, (int)AllianceRole.Leader);
        AppManager.ChatManager.AddMessageToSelectedChannel(promoted == true ? AllianceMessageType.SystemUserPromoted : AllianceMessageType.SystemUserDemoted,((int)applicant.Role).ToString(),applicant.ID,applicant.Name);

        if (AllianceMembersUpdatedEvent != null)
        {
            AllianceMembersUpdatedEvent();
        }
    }

    /// <summary>
    /// Removes the member locally, then posts a kicked message carrying the member's ID and name
    /// and notifies listeners.
    /// </summary>
    public void MemberKicked(AllianceMember applicant)
    {
        Alliance.RemoveMember(applicant);

        AppManager.ChatManager.AddMessageToSelectedChannel(AllianceMessageType.SystemUserKicked, string.Empty, applicant.ID, applicant.Name);

        if (AllianceMembersUpdatedEvent != null)
        {
            AllianceMembersUpdatedEvent();
        }
    }

    /// <summary>
    /// Clears every pending field, with the type set to Open.
    /// </summary>
    public void ResetPendingOptions()
    {
        PendingAllianceName = string.Empty;
        PendingAllianceDescription = string.Empty;
        PendingAllianceRequiredPrestige = 0;
        PendingAllianceType = AllianceType.Open;
        SelectedRegion = AllianceRegions[0];
    }

    /// <summary>
    /// Steps the type forward and wraps. The top value is Closed only when showClosed is set,
    /// otherwise InviteOnly. Past the top, it returns to None when showAll is set, else to the
    /// value after None. For example, with both flags false, InviteOnly steps to InviteOnly+1,
    /// which is at least InviteOnly+1, so it wraps to None+1.
    /// </summary>
    public static void TypeNextOnClick(ref AllianceType allianceType, bool showClosed = false, bool showAll = false)
    {
        allianceType = (AllianceType)((int)allianceType + 1);
        
        AllianceType maxType = showClosed ? AllianceType.Closed : AllianceType.InviteOnly;

        if (allianceType >= maxType + 1)
        {
            allianceType = showAll ? AllianceType.None : AllianceType.None + 1;
        }
    }

    /// <summary>
    /// Steps backward; anything below None+1 wraps to the top value, so this never lands on None,
    /// even when it starts there.
    /// </summary>
    public static void TypePreviousOnClick(ref AllianceType allianceType, bool showClosed = false)
    {
        allianceType = (AllianceType)((int)allianceType - 1);
        
        AllianceType maxType = showClosed ? AllianceType.Closed : AllianceType.InviteOnly;

        if (allianceType < AllianceType.None + 1)
        {
            allianceType = maxType;
        }
    }

    /// <summary>
    /// Returns empty text when no region is selected.
    /// </summary>
    public string GetSelectedRegionName()
    {
        if(SelectedRegion == null)
        {
            return string.Empty;
        }

        return SelectedRegion.Name;
    }

    /// <summary>
    /// Returns the first region whose short code matches, else the ANY entry at index 0, so an
    /// unknown or null code never yields null.
    /// </summary>
    public static RegionName GetRegion(string shortCode)
    {
        for(int i = 0;i < AllianceRegions.Count;++i)
        {
            if(AllianceRegions[i].ShortCode == shortCode)
            {
                return AllianceRegions[i];
            }
        }

        return AllianceRegions[0];
    }
}
