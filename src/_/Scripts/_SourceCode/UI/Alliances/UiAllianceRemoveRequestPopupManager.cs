/*
 * Lets the user pick a reason for kicking the selected alliance member, then kicks that member.
 * Start clears the reason to -1. OnReasonPresses records the reason and swaps the button visuals.
 * KickMemberPressed refuses to act until both a member and a reason are set, then runs the kick
 * request and goes back only if it succeeds.
 */
using UnityEngine;
using System.Collections;

public class UiAllianceRemoveRequestPopupManager : MonoBehaviour
{
    public UiBackAfterAnimation BackAnimation;
    public GameObject[] SelectedButtons;
    public GameObject[] DisabledButtons;

    public GameObject RemoveMemberActiveButton;
    public GameObject RemoveMemberDisabledButton;

    void Start()
    {
        AppManager.AllianceManager.SelectedKickReason = -1;
    }

    /// <summary>
    /// The reason is an index into both button arrays. For reason 2, every SelectedButtons entry
    /// except [2] is shown, and only DisabledButtons[2] is shown.
    /// </summary>
    public void OnReasonPresses(int reason)
    {
        AppManager.AllianceManager.SelectedKickReason = reason;

        for(int i = 0; i < SelectedButtons.Length; i++)
        {
            SelectedButtons[i].SetVisible(i != reason);
        }

        for (int i = 0; i < DisabledButtons.Length; i++)
        {
            DisabledButtons[i].SetVisible(i == reason);
        }

        RemoveMemberActiveButton.SetVisible(true);
        RemoveMemberDisabledButton.SetVisible(false);
    }

    public void KickMemberPressed()
    {
        if(AppManager.AllianceManager.SelectedMember == null ||
            AppManager.AllianceManager.SelectedKickReason == -1)
        {
            return;
        }

        StartCoroutine(DoKickUserFlow());
    }
    IEnumerator DoKickUserFlow()
    {
        var request = new CF.Online.AutoRetryRequestHandler(new CF.Online.KickAllianceMemberRequest());
        yield return StartCoroutine(request.Run());

        // On failure nothing changes and the popup stays open.
        if (request.IsSuccessful)
        {
            AppManager.AllianceManager.MemberKicked(AppManager.AllianceManager.SelectedMember);

            BackAnimation.OnBackButtonPressed();
        }
    }
}
