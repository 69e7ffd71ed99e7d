/*
 * Turns game milestones into inbox tips. Each handler picks a message key and a character, then
 * starts a SendInboxTipRequest coroutine on this object.
 */
using UnityEngine;

using CF.Online;

public class InboxTips : MonoBehaviour
{
    public void OnMatchEnded()
    {
        int numberOfMatchesPlayed = AppManager.TrackingManager.Storage.GetInt("a:nmf", 0);
        // Fires only on a count of exactly 3; reads of 2 or 4 send nothing.
        if (numberOfMatchesPlayed == 3)
        {
            SendMessage("LoadingHint_1", "Mentor", 3);
        }
    }

    public void OnMadeLegend()
    {
        if (AppManager.User.AthleteCollection.GetLegendCount() == 2)
            SendMessage("LoadingHint_3", "Mentor", 3);
    }

    public void OnFirstDailyBracketTournamentWon()
    {
        SendMessage("LoadingHint_9", "FinancialAdvisor", 3);
    }

    public void OnNufCompleted()
    {
        SendMessage("LoadingHint_28", "Mentor", 3);
    }

    private void SendMessage(string messageBody, string character, int expiryInDays)
    {
        var inboxTipRequest = new SendInboxTipRequest();
        // The request receives the character first and the message body second. The coroutine runs
        // on this MonoBehaviour, so it stops if the object is deactivated or destroyed.
        StartCoroutine(inboxTipRequest.Run(new object[]{character, messageBody}));
    }
}
