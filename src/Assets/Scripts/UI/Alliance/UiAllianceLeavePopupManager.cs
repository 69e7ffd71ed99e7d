/*
 * Leave-alliance popup. Each time it is enabled, it shows leader content or normal content. The
 * leave button sends the request and, on success, fades the options and starts the back animation.
 * OnCloseAnimFinished hides the parent node one frame later.
 */
using System.Collections;
using CF.Online;
using UnityEngine;

public class UiAllianceLeavePopupManager : MonoBehaviour
{
    public GameObject ParentNode;
    public GameObject LeaderNode;
    public GameObject NormalNode;
    public UiBackAfterAnimation OptionsBackAfterAnim;
    public UiBackAfterAnimation BackAfterAnim;

    void OnEnable()
    {
        Refresh();
    }

    void Refresh()
    {
        // A leader who is the only member (NumMembers 1) gets the normal view, just like any other
        // member.
        bool isLeader = (AppManager.AllianceManager.UserRole == AllianceRole.Leader) && (AppManager.AllianceManager.Alliance.NumMembers>1);
        LeaderNode.SetVisible(isLeader);
        NormalNode.SetVisible(!isLeader);
    }

    public void LeaveAlliancePressed()
    {
        this.StartCoroutine(LeaveAllianceFlow());
    }

    IEnumerator LeaveAllianceFlow()
    {
        LeaveAllianceRequest leaveRequest = new LeaveAllianceRequest();
        AutoRetryRequestHandler request = new AutoRetryRequestHandler(leaveRequest);
        yield return this.StartCoroutine(request.Run());

        // On failure the popup stays open.
        if (request.IsSuccessful)
        {
            OptionsBackAfterAnim.FadeOut();
            BackAfterAnim.OnBackButtonPressed();
        }
    }

    public void OnCloseAnimFinished()
    {
        this.StartCoroutine(DoBack());
    }

    IEnumerator DoBack()
    {
        // Waits one frame before hiding the parent node.
        yield return 0;
        ParentNode.Hide();
    }
}
