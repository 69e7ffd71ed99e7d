/*
 * Extends the player info panel with management buttons chosen by the selected member's role. None
 * gets the applicant buttons, Normal gets the user buttons, Elder gets the elder buttons, and any
 * other role gets none. Accept, decline, promote, demote and kick each run a request coroutine
 * and, on success, update AllianceManager's local data. Accept, decline and kick then leave the
 * screen. Promote and demote stay and redraw the buttons.
 */
using CF.Online;
using System.Collections;
using UnityEngine;

public class UiAlliancePlayerManagement : UiAlliancePlayerInfo
{
    public GameObject ManageApplicantButtons;
    public GameObject ManageUserButtons;
    public GameObject ManageElderButtons;

    // Use this for initialization
    void Start()
    {
        Refresh();
    }

    /// <summary>
    /// new hides the base Refresh rather than overriding it, so a call made through a
    /// UiAlliancePlayerInfo reference runs only the base version. Start here calls this version.
    /// </summary>
    public new void Refresh()
    {
        base.Refresh();

        AllianceMember member = AppManager.AllianceManager.SelectedMember;
        if (member.Role == AllianceRole.None)
        {
            ManageApplicantButtons.SetActive(true);
            ManageUserButtons.SetActive(false);
            ManageElderButtons.SetActive(false);
        }
        else if (member.Role == AllianceRole.Normal)
        {
            ManageApplicantButtons.SetActive(false);
            ManageUserButtons.SetActive(true);
            ManageElderButtons.SetActive(false);
        }
        else if (member.Role == AllianceRole.Elder)
        {
            ManageApplicantButtons.SetActive(false);
            ManageUserButtons.SetActive(false);
            ManageElderButtons.SetActive(true);

        }
        else
        {
            ManageApplicantButtons.SetActive(false);
            ManageUserButtons.SetActive(false);
            ManageElderButtons.SetActive(false);
        }
    }
    public void OnAcceptPressed()
    {
        this.StartCoroutine(DoRespondToApplicantFlow(true));
    }

    public void OnDeclinePressed()
    {
        this.StartCoroutine(DoRespondToApplicantFlow(false));
    }

    IEnumerator DoRespondToApplicantFlow(bool accept)
    {
        RespondToAllianceApplicantRequest respondRequest = new RespondToAllianceApplicantRequest();
        // These requests are run directly rather than through AutoRetryRequestHandler as on the
        // other alliance screens.
        yield return this.StartCoroutine(respondRequest.Run(accept));

        if (respondRequest.IsSuccessful)
        {
            AppManager.AllianceManager.RespondedToApplicant(AppManager.AllianceManager.SelectedMember, accept);
            BackButtonPressed();
        }
    }

    public void PromotePressed()
    {
        this.StartCoroutine(DoPromoteOrDemoteFlow(true));
    }

    public void DemotePressed()
    {
        this.StartCoroutine(DoPromoteOrDemoteFlow(false));
    }

    IEnumerator DoPromoteOrDemoteFlow(bool promote)
    {
        PromoteOrDemoteAllianceMemberRequest promoteRequest = new PromoteOrDemoteAllianceMemberRequest();
        yield return this.StartCoroutine(promoteRequest.Run(promote));

        if (promoteRequest.IsSuccessful)
        {
            AppManager.AllianceManager.MemberPromotedOrDemoted(AppManager.AllianceManager.SelectedMember, promote);
            // Redraws so the button set follows the role that MemberPromotedOrDemoted set locally.
            Refresh();
        }
    }

    public void KickPressed()
    {
        this.StartCoroutine(DoKickUserFlow());
    }

    IEnumerator DoKickUserFlow()
    {
        KickAllianceMemberRequest kickRequest = new KickAllianceMemberRequest();
        yield return this.StartCoroutine(kickRequest.Run());

        if (kickRequest.IsSuccessful)
        {
            AppManager.AllianceManager.MemberKicked(AppManager.AllianceManager.SelectedMember);
            BackButtonPressed();
        }
    }

    /// <summary>
    /// Adds a new UiBackButton on every call and presses it to go back.
    /// </summary>
    void BackButtonPressed()
    {
        UiBackButton backAnimation = gameObject.AddComponent<UiBackButton>();
        backAnimation.ButtonPressed();
    }
}
