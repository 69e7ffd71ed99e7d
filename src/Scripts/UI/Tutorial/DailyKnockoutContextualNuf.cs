using UnityEngine;

/// <summary>
/// The daily knockout's contextual tutorial on the play hub: the first time the knockout tab is
/// opened, a talking heads conversation explains it while only the tab's own button can be used.
/// </summary>
public class DailyKnockoutContextualNuf : UiNufStepController
{
    public UiTalkingHeadsManager TalkingHeads;
    public string ConversationKey = "Nuf_DailyKnockoutIntro";

    private bool m_showing;

    /// <summary>Starts the tutorial, unless the player has seen it already.</summary>
    public void Show()
    {
        if (m_showing || AppManager.User == null || IsContextNufDone(ContextNUF.PlayHub_DailyKnockoutIntro))
        {
            return;
        }

        ConversationResource conversation = AppManager.DatabaseManager.ConversationDatabase.GetConversation(ConversationKey);
        if (conversation == null || TalkingHeads == null)
        {
            return;
        }

        m_showing = true;
        Activate();
        UiTalkingHeadsManager.OnFinished += OnConversationFinished;
        TalkingHeads.Initialise(conversation);
    }

    private void OnDestroy()
    {
        UiTalkingHeadsManager.OnFinished -= OnConversationFinished;
    }

    private void OnConversationFinished()
    {
        UiTalkingHeadsManager.OnFinished -= OnConversationFinished;
        m_showing = false;
        Finish();
        MarkContextNufDone(ContextNUF.PlayHub_DailyKnockoutIntro);
    }
}
