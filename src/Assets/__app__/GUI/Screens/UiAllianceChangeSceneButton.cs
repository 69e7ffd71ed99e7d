/*
 * Button handler that logs the alliance funnel step, then moves to the overview screen for
 * alliance members or to the join screen otherwise.
 */
using System.Collections;
using UnityEngine;

public class UiAllianceChangeSceneButton : MonoBehaviour
{
    public void ButtonPressed()
    {
        StartCoroutine(DoButtonPressedLogic());
    }

	private IEnumerator DoButtonPressedLogic()
	{
        AppManager.TrackingManager.LogAllianceJoinFunnelEvent(AllianceJoinFunnelStep.GoneToAllianceScreen);
		string targetScene = "AllianceJoin";
		if(AppManager.AllianceManager.UserInAlliance)
		{
			targetScene = "AllianceOverview";
		}

		// Waits one frame, then waits for the pending-change coroutine to finish before switching
		// screens. The sequence runs on this component, so it stops if the GameObject is
		// deactivated.
		yield return 0;
		yield return StartCoroutine(AppManager.AppState.NotifySceneChangePending(targetScene));
		AppManager.TransitionManager.ChangeToScreen(targetScene, false, true);
	}
}
