/*
 * Shows the current alliance's header and a scrollable list with applicants first, followed by
 * members. The header holds the name, description, member count against cap, region name, type
 * name and required prestige level. The list is built on Start and again when the scene regains
 * focus. Choosing an entry stores it as SelectedMember and opens the player profile scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using CF.Online;

public class UiAllianceMembersManager : MonoBehaviour
{
    public Text AllianceName;
    public Text AllianceDescription;
    public Text NumMembersText;
    public Text LocationText;
    public Text TypeText;
    public Text RequiredLevelText;

    public GameObject Content;
    public GameObject MemberTemplate;

    public UiChangeSceneButton PlayerProfileChangeSceneButton;

    List<UiAllianceMemberPopulator> m_populators;
    
	// Use this for initialization
	void Start ()
	{
        m_populators = new List<UiAllianceMemberPopulator>();
        // Populators already under Content are collected so the list can reuse them instead of
        // creating new ones.
        Content.GetComponentsInChildren<UiAllianceMemberPopulator>(m_populators);

        Refresh();
	}

    void OnSceneRegainedFocus()
    {
        Refresh();
    }

    void Refresh()
    {
        AllianceData alliance = AppManager.AllianceManager.Alliance;

        AllianceName.text = alliance.Name;
        AllianceDescription.text = alliance.Description;

        // With 12 members and a cap of 25 this shows "12/25".
        NumMembersText.text = string.Format("{0}/{1}", alliance.NumMembers, alliance.MemberCap);
        LocationText.text = AllianceManager.GetRegion(alliance.Region).Name;
        // The enum value is used directly as an index, so the order of AllianceTypeNamesLUT must
        // follow the AllianceType values.
        TypeText.text = AllianceManager.AllianceTypeNamesLUT[(int)alliance.AllianceType];
        RequiredLevelText.text = string.Format("{0}", alliance.RequiredPrestigeLevel);

        PopulateMembers();
    }

    void PopulateMembers()
    {
        List<AllianceMember> allMembers = new List<AllianceMember>();

        // Applicants may be null and is skipped in that case; AllianceMembers is added without a
        // check.
        if(AppManager.AllianceManager.Alliance.Applicants!=null)
        {
            allMembers.AddRange(AppManager.AllianceManager.Alliance.Applicants);
        }
        allMembers.AddRange(AppManager.AllianceManager.Alliance.AllianceMembers);

        CFUtilities.PopulateScrollableList<AllianceMember, UiAllianceMemberPopulator>(allMembers, m_populators, MemberTemplate, Content.transform, true);
    }

    public void OnMemberSelected(UiAllianceMemberPopulator selectedMember)
    {
        AppManager.AllianceManager.SelectedMember = selectedMember.Member;
        PlayerProfileChangeSceneButton.ButtonPressed();
    }
}
