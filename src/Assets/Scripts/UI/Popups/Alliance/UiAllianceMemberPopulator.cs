using UnityEngine;
using UnityEngine.UI;
using MelriLor.UI;

/// <summary>
/// One team in an alliance's member list (or an applicant waiting to join): name, helmet, role, prestige,
/// and what it has given to the alliance tournament and treasury. Tapping it tells the list's manager.
/// </summary>
public class UiAllianceMemberPopulator : UiPopulator
{
    public Text TeamNameText;
    public LocaliseText RoleText;
    public SmartText PrestigeText;
    public Text ContributionRankText;
    public Text ContributionScoreText;
    public Text TreasuryWinsText;

    public UiTeamHelmetPopulator Helmet;

    public GameObject ApplicantNode;
    public GameObject MemberNode;
    public GameObject UserIndicator;

    private AllianceMember m_member;

    public AllianceMember Member
    {
        get { return m_member; }
    }

    public override void Populate<T>(T content)
    {
        Populate(content as AllianceMember);
    }

    public void Populate(AllianceMember member)
    {
        m_member = member;
        if (member == null)
        {
            gameObject.Hide();
            return;
        }

        gameObject.Show();

        TeamNameText.SetText(member.Name.ToUpper());

        if (PrestigeText != null)
        {
            PrestigeText.SetText(string.Format("<img=prestige/> {0:N0}", member.PrestigeLevel));
        }

        if (Helmet != null)
        {
            Helmet.Populate(member.TeamDesign, member.TeamColor, member.TeamLogo, false);
        }

        bool applicant = member.IsApplicant;
        if (ApplicantNode != null)
        {
            ApplicantNode.SetVisible(applicant);
        }
        if (MemberNode != null)
        {
            MemberNode.SetVisible(!applicant);
        }

        if (RoleText != null)
        {
            RoleText.SetKey(GetRoleKey(member.Role));
        }

        if (ContributionRankText != null)
        {
            ContributionRankText.SetText(member.HasContribution ? string.Format("#{0:N0}", member.CurrentContributionRank) : "-");
        }
        if (ContributionScoreText != null)
        {
            ContributionScoreText.SetText(member.HasContribution ? member.CurrentContributionScore.ToString("N0") : "0");
        }
        if (TreasuryWinsText != null)
        {
            TreasuryWinsText.SetText(member.HasTreasuryContribution ? member.TreasuryWins.ToString("N0") : "0");
        }

        if (UserIndicator != null)
        {
            UserIndicator.SetVisible(member.IsUser);
        }
    }

    /// <summary>
    /// The localisation key of a role's name; an applicant shows "Applied".
    /// </summary>
    public static string GetRoleKey(AllianceRole role)
    {
        int index = (int)role - (int)AllianceRole.Member;
        if (index < 0 || index >= AllianceManager.AllianceRoleNamesLUT.Length)
        {
            return "Alliances_Applied";
        }

        return AllianceManager.AllianceRoleNamesLUT[index];
    }

    public void OnMemberPressed()
    {
        if (m_member == null)
        {
            return;
        }

        UiAllianceMembersManager membersManager = GetComponentInParent<UiAllianceMembersManager>();
        if (membersManager != null)
        {
            membersManager.OnMemberSelected(this);
            return;
        }

        UiAllianceProfileManager profileManager = GetComponentInParent<UiAllianceProfileManager>();
        if (profileManager != null)
        {
            profileManager.OnMemberSelected(this);
        }
    }
}
