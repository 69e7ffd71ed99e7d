/*
 * When the screen starts, plays one randomly chosen daily-bracket news conversation, unless the
 * "db:nws" flag is already 1. A loss to a bracket opponent that ends the run picks from the loss
 * keys. A win in round 4 picks from the win keys and also adds a one-shot handler on the static
 * finished event, which counts how often that conversation has completed.
 */
using UnityEngine;

public class UiDailyBracketNewsHeadlines : MonoBehaviour
{
    #region Public Attributes

    public UiTalkingHeadsManager TalkingHeads;

    #endregion

    #region Private Attributes

    private string[] bracketLostConversationKeys = new string[] { "News_BracketLoss1", "News_BracketLoss2",
        "News_BracketLoss3", "News_BracketLoss4", "News_BracketLoss5", "News_BracketLoss6", "News_BracketLoss7",
        "News_BracketLoss8"};

    private string[] bracketWonConversationKeys = new string[] { "News_BracketWin1", "News_BracketWin2",
        "News_BracketWin3", "News_BracketWin4", "News_BracketWin5", "News_BracketWin6", "News_BracketWin7",
        "News_BracketWin8", "News_BracketWin9", "News_BracketWin10"};

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        TrackingStorage storage = AppManager.TrackingManager.Storage;

        // If we haven't already played the conversation
        if (storage != null && storage.GetInt("db:nws", 0) != 1)
        {
            // Play the correct headlines for winning and losing
            if (!AppManager.DailyBracketManager.CanContinue && AppManager.CurrentMatchMeta.IsDailyBracketOpponent && !AppManager.CurrentMatchMeta.UserWon)
            {
                StartConverstation(ChooseRandomConversation(bracketLostConversationKeys));
                // The flag is set even when the key has no conversation in the database and
                // nothing was shown.
                storage.SetInt("db:nws", 1);
            }
            else if (AppManager.DailyBracketManager.CurrentRound == 4 && AppManager.CurrentMatchMeta.IsDailyBracketOpponent && AppManager.CurrentMatchMeta.UserWon)
            {
                StartConverstation(ChooseRandomConversation(bracketWonConversationKeys));
                storage.SetInt("db:nws", 1);

                // The event is static, so the handler has to remove itself; OnTalkingHeadsFinished
                // does this on its first call.
                UiTalkingHeadsManager.OnFinished += OnTalkingHeadsFinished;
            }
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Shows the talking heads panel before initialising it with the conversation; an unknown key
    /// does nothing.
    /// </summary>
    protected void StartConverstation(string conversationKey)
    {
        ConversationResource conversation = AppManager.DatabaseManager.ConversationDatabase.GetConversation(conversationKey);

        if (conversation != null)
        {
            TalkingHeads.Show();
            TalkingHeads.Initialise(conversation);
        }
    }

    private string ChooseRandomConversation(string[] conversations)
    {
        TrackingStorage storage = AppManager.TrackingManager.Storage;
        // Both key lists share this last index, so a win pick can be shifted by an index that was
        // stored by an earlier loss.
        int lastConversation = storage.GetInt("db:lhc", 0);
        // Random.Range with ints excludes the upper bound, so the roll is 0 to Length-1.
        int index = Random.Range(0, conversations.Length);

        // If we picked the last conversation pick the next one in the list
        if (index == lastConversation)
        {
            // Example with 8 keys and a last index of 7: a roll of 7 gives 8, which is out of
            // range, so 6 is used. With a last index of 3, a roll of 3 becomes 4.
            index = (index + 1) >= conversations.Length ? index - 1 : index + 1;
        }

        storage.SetInt("db:lhc", index);

        return conversations[index];
    }

    private void OnTalkingHeadsFinished()
    {
        UiTalkingHeadsManager.OnFinished -= OnTalkingHeadsFinished;

        TrackingStorage storage = AppManager.TrackingManager.Storage;
        // Counts completions of the win conversation under its own key.
        int numTimesShown = storage.GetInt("rg:ntc", 0);

        storage.SetInt("rg:ntc", numTimesShown + 1);
    }

    #endregion
}
