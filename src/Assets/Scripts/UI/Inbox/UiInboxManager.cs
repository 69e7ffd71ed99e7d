/*
 * Builds the inbox list from the inbox manager's messages and rebuilds it whenever a message is
 * claimed. Initialise runs once: it caches the message populators already under Content, hides the
 * pinned area and subscribes to the claim event, which OnDestroy later removes. Refresh
 * initialises on demand, moves the first pinned message out of the list into its own panel, fills
 * the scroll list with the rest, and then marks the messages as seen and updates the navigation
 * badges.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiInboxManager : MonoBehaviour 
{
    public GameObject PinnedMessageNode;
    public UiPinnedMessagePopulator PinnedMessagePopulator;
    public GameObject NoMessages;
    public GameObject Content;
    public GameObject MemberTemplate;

    List<UiInboxMessagePopulator> m_populators;
    /// <summary>
    /// Set once Initialise has run; it keeps the claim event from being subscribed twice and tells
    /// OnDestroy whether there is a handler to remove.
    /// </summary>
    bool m_initialised;

    private void Start() 
    {
        Initialise();
        Refresh();
    }

    private void OnDestroy()
    {
        if (m_initialised)
        {
            InboxManager.OnMessageClaimed -= OnMessageClaimed;
        }
    }

    private void Initialise()
    {
        if (!m_initialised)
        {
            m_populators = new List<UiInboxMessagePopulator>();
            Content.GetComponentsInChildren(m_populators);

            PinnedMessageNode.SetActive(false);

            InboxManager.OnMessageClaimed += OnMessageClaimed;
            m_initialised = true;
        }
    }

	public void Refresh() 
	{
        // Refresh is public and can be called before Start, so it sets up the cached populators
        // and the event subscription itself if needed.
        if(!m_initialised)
        {
            Initialise();
        }

        InboxManager inboxManager = AppManager.InboxManager;

        List<CFMessage> messages = inboxManager.GetInboxMessages();

        CFMessage pinnedMessage = null;

        // Only the first message whose Message is non-null and of the Pinned type is taken. The
        // loop stops right after RemoveAt, so removing from the list being walked never skips an
        // entry.
        for (int i = 0; i < messages.Count; ++i)
        {
            if(messages[i].Message != null)
            {
                if (messages[i].Message.Type == (int)CFInboxMessageType.Pinned)
                {
                    pinnedMessage = messages[i];
                    messages.RemoveAt(i);
                    PinnedMessagePopulator.Populate(pinnedMessage);

                    PinnedMessageNode.SetActive(true);
                    break;
                }
            }
        }

        CFUtilities.PopulateScrollableList<CFMessage, UiInboxMessagePopulator>(messages, m_populators, MemberTemplate, Content.transform, true);

        // The count is taken after any pinned message was removed, so an inbox holding only a
        // pinned message still shows the empty notice.
        NoMessages.SetVisible(messages.Count == 0);

        // These run after the list is drawn, so the seen state and the navigation notification
        // count both reflect the messages just displayed.
        AppManager.InboxManager.SaveSeenMessages();

        AppManager.HUD.NavigationTabs.RefreshNotifications();
    }

    private void OnMessageClaimed()
    {
        Refresh();
    }
}
