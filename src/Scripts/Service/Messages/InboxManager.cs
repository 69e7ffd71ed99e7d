using System;
using System.Collections;
using System.Collections.Generic;
using CF.Online;
using MelriLor.Core;
using MelriLor.FenbeLio.Services;
using UnityEngine;
using MessagingService = MelriLor.FenbeLio.Services.Deprecated.V1_1.MessagingService;

/// <summary>
/// The player's inbox: the messages of the FenbeLio messaging service (app-wide, user and alliance
/// messages) as <see cref="CFMessage"/>s, which of them the player has seen (kept on the device),
/// and claiming them: a global gift through the CF server, any other message by marking it read.
/// The messages are fetched again when they are read and are older than a minute.
/// </summary>
public class InboxManager
{
    #region Constants

    private const string c_seenMessagesKey = "inbox:seen";
    private const float c_refreshInterval = 60.0f;

    #endregion

    #region Fields

    private readonly List<CFMessage> m_messages = new List<CFMessage>();
    private readonly HashSet<string> m_seenGuids = new HashSet<string>();
    private readonly HashSet<string> m_claimedGuids = new HashSet<string>();
    private float m_lastRefreshTime = float.NegativeInfinity;
    private bool m_refreshing;
    private bool m_loadedSeen;

    #endregion

    #region Events

    /// <summary>Raised when a message was claimed.</summary>
    public static event Action OnMessageClaimed;

    /// <summary>Raised when the messages were fetched again.</summary>
    public static event Action OnMessagesRefreshed;

    #endregion

    #region Properties

    /// <summary>How many messages of the inbox the player has not seen yet.</summary>
    public int NewMessageCount
    {
        get
        {
            List<CFMessage> messages = GetInboxMessages();
            int count = 0;
            for (int i = 0; i < messages.Count; i++)
            {
                if (!messages[i].IsSeen)
                {
                    count++;
                }
            }

            return count;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The messages to show in the inbox (a new list): not yet claimed or read, not expired, and not
    /// tournament rewards (claimed from the tournament screens).
    /// </summary>
    public List<CFMessage> GetInboxMessages()
    {
        RefreshIfStale();

        long now = CFUtilities.GetCurrentServerTime();
        var inbox = new List<CFMessage>();
        for (int i = 0; i < m_messages.Count; i++)
        {
            CFMessage message = m_messages[i];
            if (message.IsRead || IsExpired(message, now) || IsTournamentReward(message))
            {
                continue;
            }

            inbox.Add(message);
        }

        return inbox;
    }

    /// <summary>The tournament reward messages, claimed or not (a new list).</summary>
    public List<CFMessage> GetTournamentRewardMessages()
    {
        var rewards = new List<CFMessage>();
        for (int i = 0; i < m_messages.Count; i++)
        {
            if (IsTournamentReward(m_messages[i]))
            {
                rewards.Add(m_messages[i]);
            }
        }

        return rewards;
    }

    /// <summary>Keeps on the device which messages the player has seen.</summary>
    public void SaveSeenMessages()
    {
        LoadSeenMessages();
        for (int i = 0; i < m_messages.Count; i++)
        {
            if (m_messages[i].IsSeen && !string.IsNullOrEmpty(m_messages[i].GUID))
            {
                m_seenGuids.Add(m_messages[i].GUID);
            }
        }

        PlayerPrefs.SetString(c_seenMessagesKey, string.Join(",", m_seenGuids));
        PlayerPrefs.Save();
    }

    /// <summary>Claims the message with this GUID; OnMessageClaimed is raised when it is done.</summary>
    public void ClaimMessage(string guid)
    {
        CFMessage message = FindMessage(guid);
        if (message == null || m_claimedGuids.Contains(guid))
        {
            return;
        }

        AppManager.Instance.StartCoroutine(DoClaimMessage(message));
    }

    /// <summary>Fetches the messages from the messaging service.</summary>
    public void Refresh(Action<bool> onComplete = null)
    {
        MessagingService service = GetMessagingService();
        if (service == null || m_refreshing)
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
            return;
        }

        m_refreshing = true;
        m_lastRefreshTime = Time.realtimeSinceStartup;
        service.RefreshMessages(success =>
        {
            m_refreshing = false;
            if (success)
            {
                OnMessagesReceived(service.AllMessages);
            }

            if (onComplete != null)
            {
                onComplete(success);
            }
        });
    }

    #endregion

    #region Private Methods

    private IEnumerator DoClaimMessage(CFMessage message)
    {
        m_claimedGuids.Add(message.GUID);
        bool success;

        if (message.Message != null && message.RecipientType == Message.MessageRecipientType.App)
        {
            // A global gift: the CF server grants what it carries
            ClaimGlobalGiftRequest request = new ClaimGlobalGiftRequest();
            yield return request.Run(message.GUID);
            success = request.IsSuccessful;
        }
        else if (message.Message != null)
        {
            MessagingService service = GetMessagingService();
            bool done = false;
            success = false;
            if (service != null)
            {
                var operation = service.MarkMessageRead(message.Message, (result, id, recipient) =>
                {
                    success = result;
                    done = true;
                });
                if (operation == null)
                {
                    done = true;
                }
                while (!done)
                {
                    yield return null;
                }
            }
        }
        else
        {
            // A message made on the device: nothing to tell the server
            success = true;
        }

        m_claimedGuids.Remove(message.GUID);
        if (!success)
        {
            Log.Warning("InboxManager: claiming message {0} failed", message.GUID);
            yield break;
        }

        message.IsLocallyRead = true;
        message.IsSeen = true;
        SaveSeenMessages();

        if (OnMessageClaimed != null)
        {
            OnMessageClaimed();
        }
    }

    private void OnMessagesReceived(List<Message> received)
    {
        LoadSeenMessages();

        // Keep the local state of the messages already known
        var known = new Dictionary<string, CFMessage>();
        for (int i = 0; i < m_messages.Count; i++)
        {
            if (!string.IsNullOrEmpty(m_messages[i].GUID))
            {
                known[m_messages[i].GUID] = m_messages[i];
            }
        }

        m_messages.RemoveAll(m => m.Message != null);
        for (int i = 0; i < received.Count; i++)
        {
            CFMessage message = new CFMessage(received[i]);
            CFMessage previous;
            if (known.TryGetValue(message.GUID, out previous))
            {
                message.IsLocallyRead = previous.IsLocallyRead;
                message.IsSeen = previous.IsSeen;
            }

            message.IsSeen |= m_seenGuids.Contains(message.GUID);
            m_messages.Add(message);
        }

        if (OnMessagesRefreshed != null)
        {
            OnMessagesRefreshed();
        }
    }

    private void RefreshIfStale()
    {
        if (!m_refreshing && Time.realtimeSinceStartup - m_lastRefreshTime > c_refreshInterval)
        {
            Refresh();
        }
    }

    private void LoadSeenMessages()
    {
        if (m_loadedSeen)
        {
            return;
        }

        m_loadedSeen = true;
        string seen = PlayerPrefs.GetString(c_seenMessagesKey, string.Empty);
        foreach (string guid in seen.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            m_seenGuids.Add(guid);
        }
    }

    private CFMessage FindMessage(string guid)
    {
        if (string.IsNullOrEmpty(guid))
        {
            return null;
        }

        for (int i = 0; i < m_messages.Count; i++)
        {
            if (m_messages[i].GUID == guid)
            {
                return m_messages[i];
            }
        }

        return null;
    }

    private static bool IsTournamentReward(CFMessage message)
    {
        return message.MessageType == CFInboxMessageType.TournamentReward || message.MessageType == CFInboxMessageType.AllianceTournamentReward;
    }

    private static bool IsExpired(CFMessage message, long now)
    {
        return message.MessageType != CFInboxMessageType.InboxTip && message.ExpiryTime > 0 && message.ExpiryTime <= now;
    }

    private static MessagingService GetMessagingService()
    {
        if (!AppManager.Exists || AppManager.OnlineServiceManager == null)
        {
            return null;
        }

        return AppManager.OnlineServiceManager.GetFenbeLioService<MessagingService>();
    }

    #endregion
}
