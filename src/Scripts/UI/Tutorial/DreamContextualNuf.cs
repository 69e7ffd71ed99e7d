using System;
using UnityEngine;

/// <summary>
/// The contextual tutorial of the first completed athlete dream: a talking heads conversation that
/// explains what the dream gave, shown once, before the dream popup goes on.
/// </summary>
public class DreamContextualNuf : UiNufStepController
{
    public UiTalkingHeadsManager TalkingHeads;
    public string ConversationKey = "Nuf_DreamComplete";

    private Action m_onFinished;

    /// <summary>
    /// Shows the tutorial and calls onFinished when it is over. False when there is nothing to show
    /// (already seen): the caller goes on at once.
    /// </summary>
    public bool Show(Action onFinished)
    {
        if (m_onFinished != null || AppManager.User == null || IsContextNufDone(ContextNUF.Dream_CompleteExplained) || TalkingHeads == null)
        {
            return false;
        }

        ConversationResource conversation = AppManager.DatabaseManager.ConversationDatabase.GetConversation(ConversationKey);
        if (conversation == null)
        {
            return false;
        }

        m_onFinished = onFinished ?? (() => { });
        Activate();
        UiTalkingHeadsManager.OnFinished += OnConversationFinished;
        TalkingHeads.Initialise(conversation);
        return true;
    }

    private void OnDestroy()
    {
        UiTalkingHeadsManager.OnFinished -= OnConversationFinished;
    }

    private void OnConversationFinished()
    {
        UiTalkingHeadsManager.OnFinished -= OnConversationFinished;
        Finish();
        MarkContextNufDone(ContextNUF.Dream_CompleteExplained);

        Action onFinished = m_onFinished;
        m_onFinished = null;
        onFinished();
    }
}
