/*
 * Confirmation popup for handing leadership to the selected member. Populate shows the member's
 * name, prestige, helmet and a background in the team's secondary colour, and does nothing when no
 * member is selected. On a successful request, the flow promotes that member locally, demotes the
 * user in the current alliance, and copies the user's updated entry into SelectedAlliance. The
 * popup closes whether or not the request succeeded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CF.Online;
using MelriLor.UI;
using UnityEngine.UI;

public class UiAllianceMakeLeaderPopupManager : MonoBehaviour
{
    //screen parameters
    public UiBackAfterAnimation BackAnimation;
    public Text TeamName;
    public SmartText Prestige;
    public UiTeamHelmetPopulator Helmet;
    public Image Background;

    void Start()
    {
        Populate();
    }

    void OnEnable()
    {
    }

    public void Populate()
    {
        AllianceMember member = AppManager.AllianceManager.SelectedMember;
        if (member == null)
        {
            return;
        }

        TeamName.SetText(member.Name);

        // N0 adds digit grouping with no decimals, so 12345 shows as "12,345" under a culture that
        // groups with commas.
        Prestige.SetText(string.Format("<img=prestige/> {0:N0}", member.PrestigeLevel));

        Helmet.Populate(member.TeamDesign, member.TeamColor, member.TeamLogo, false);

        ColorMap.TeamColorPallete teamColor = AppManager.AthleteFactory.ColorMap.GetTeamColors(member.TeamDesign, member.TeamColor);
        Background.SetColor(teamColor.Secondary);
    }

    public void MakeLeaderPressed()
    {
        if(AppManager.AllianceManager.SelectedMember == null)
        {
            return;
        }

        this.StartCoroutine(DoPromoteFlow());
    }

    IEnumerator DoPromoteFlow()
    {
        PromoteOrDemoteAllianceMemberRequest promoteRequest = new PromoteOrDemoteAllianceMemberRequest();
        AutoRetryRequestHandler request = new AutoRetryRequestHandler(promoteRequest);
        yield return this.StartCoroutine(request.Run(true));

        if (request.IsSuccessful)
        {
            //update the relevant data
            AllianceManager aManager = AppManager.AllianceManager;
            // member is reused as the loop variable below, so it no longer refers to the promoted
            // member after this call.
            AllianceMember member = aManager.SelectedMember;
            AppManager.AllianceManager.MemberPromotedOrDemoted(member, true);

            //find user and demote them
            AllianceMember userMember = null;
            List<AllianceMember> members = aManager.Alliance.AllianceMembers;
            for(int i=0; i<members.Count; i++)
            {
                member = members[i];
                // The user is found by matching ID against AppManager.User.ID, and the search
                // stops at the first match.
                if(member.ID == AppManager.User.ID)
                {
                    userMember = member;
                    AppManager.AllianceManager.MemberPromotedOrDemoted(userMember, false);
                    break;
                }
            }

            //also update the user's entry in the selected alliance
            if(userMember!=null)
            {
                members = aManager.SelectedAlliance.AllianceMembers;
                for (int i = 0; i < members.Count; i++)
                {
                    member = members[i];
                    if (member.ID == AppManager.User.ID)
                    {
                        // The user's entry in SelectedAlliance is replaced by the entry taken from
                        // Alliance, which was just passed to MemberPromotedOrDemoted.
                        members[i] = userMember;
                        break;
                    }
                }
            }
        }

        // Runs on failure too, so the popup always closes.
        BackAnimation.OnBackButtonPressed();
    }
}
