/*
 * Runs on start and again each time a popup closes. It first fetches the user's pending alliance
 * message if none is cached, then branches on the alliance manager's sync state. When out of sync
 * with a message pending, it shows the joined or removed popup, claims the message on the server
 * and marks the state as in sync. When in sync, it waits for any screen load to finish and moves
 * on to the overview or join screen, depending on whether the user is in an alliance.
 */
using CF.Online;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceStatusPopupManager : MonoBehaviour
{
    public GameObject LoadingDarkenator;

    public UiAllianceJoinedPopupManager AcceptedPopup;

    public UiAllianceRemovedPopupManager KickedPopup;

    private void Start()
    {
        StartCoroutine(RefreshAlliance());
    }

    /// <summary>
    /// Hides both popups before rerunning the check. By then the message has been claimed and the
    /// state set to in sync, so the rerun takes the screen-change branch unless something changes
    /// the state in between.
    /// </summary>
    public void OnPopupClosed()
    {
        AcceptedPopup.Hide();
        KickedPopup.Hide();

        StartCoroutine(RefreshAlliance());
    }

    private IEnumerator RefreshAlliance()
    {
        AllianceManager allianceManager = AppManager.AllianceManager;

        LoadingDarkenator.Show();

        //  refresh message
        if ( allianceManager.CurrentAllianceMessage == null )
        {
            AutoRetryRequestHandler getMessage = new AutoRetryRequestHandler( new GetUserAllianceMessageRequest() );
            yield return getMessage.Run();
        }

        // Any state other than in sync means a server-side change still has to be shown and
        // acknowledged.
        if ( allianceManager.SyncState != AllianceManager.ServerState.Nsync )
        {
            // see if we have an outstanding message
            if ( allianceManager.CurrentAllianceMessage != null )
            {
                if ( allianceManager.SyncState == AllianceManager.ServerState.AlreadyInAlliance )
                {
                    LoadingDarkenator.Hide();

                    //  inform the user they have joined the alliance
                    AppManager.AppState.NotifyDataChanged();

                    AcceptedPopup.JoinMessage = allianceManager.CurrentAllianceMessage;
                    AcceptedPopup.Show();
                }
                else if ( allianceManager.SyncState == AllianceManager.ServerState.NotInAlliance )
                {
                    LoadingDarkenator.Hide();

                    //  inform the user they have been kicked
                    AppManager.AllianceManager.OnAllianceLeft();

                    KickedPopup.KickMessage = allianceManager.CurrentAllianceMessage;
                    KickedPopup.Show();
                }
            }

            // Shown again over the popup that was just opened, while the claim request runs. The
            // popup stays open underneath, and closing it reruns this routine.
            LoadingDarkenator.Show();

            //  sync the local message state with the server
            AutoRetryRequestHandler claimMessage = new AutoRetryRequestHandler( new ClaimUserAllianceMessageRequest() );
            yield return claimMessage.Run();

            LoadingDarkenator.Hide();

            // With the state set to in sync, the next pass goes to the screen-change branch, as
            // long as nothing changes the state in between.
            allianceManager.CurrentAllianceMessage = null;
            allianceManager.SyncState = AllianceManager.ServerState.Nsync;
        }
        else
        {
            LoadingDarkenator.Hide();
            UiTransitionManager tm = AppManager.TransitionManager;

            // Waits frame by frame for any screen load to finish, because the screen change is
            // only issued after that.
            while ( tm.LoadInProgress )
            {
                yield return null;
            }

            //  no status items awaiting, continue through the app
            AppManager.TransitionManager.ChangeToScreen( allianceManager.UserInAlliance ? "AllianceOverview" : "AllianceJoin" );
        }
    }
}
