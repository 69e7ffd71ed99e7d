using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the alliance chat. A team's message shows its helmet, team name, words and how long ago it
/// was sent (kept current through CurrentTime, the server time); a system line shows what happened in the
/// alliance in words (a team joined, left, was kicked, promoted, demoted, or a friendly match's score).
/// </summary>
public class UiChatMessagePopulator : MonoBehaviour
{
    public GameObject UserMessageNode;
    public GameObject SystemMessageNode;
    public GameObject OwnMessageIndicator;

    public Text TeamNameText;
    public Text MessageText;
    public Text TimeText;
    public Text SystemMessageText;

    public UiTeamHelmetPopulator Helmet;

    private ChatMessage m_chatMessage;
    private long m_currentTime;

    public ChatMessage ChatMessage
    {
        get { return m_chatMessage; }
        set
        {
            m_chatMessage = value;
            Populate();
        }
    }

    // Server time (seconds) that the message's age is measured to
    public long CurrentTime
    {
        get { return m_currentTime; }
        set
        {
            m_currentTime = value;
            PopulateTime();
        }
    }

    private void Populate()
    {
        if (m_chatMessage == null)
        {
            return;
        }

        bool system = m_chatMessage.IsSystemMessage;
        if (UserMessageNode != null)
        {
            UserMessageNode.SetVisible(!system);
        }
        if (SystemMessageNode != null)
        {
            SystemMessageNode.SetVisible(system);
        }
        if (OwnMessageIndicator != null)
        {
            OwnMessageIndicator.SetVisible(!system && m_chatMessage.IsFromUser);
        }

        if (system)
        {
            SystemMessageText.SetText(GetSystemText(m_chatMessage));
        }
        else
        {
            TeamNameText.SetText(m_chatMessage.TeamName.ToUpper());
            MessageText.SetText(m_chatMessage.Text);

            if (Helmet != null)
            {
                Helmet.Populate(m_chatMessage.TeamDesign, m_chatMessage.TeamColor, m_chatMessage.TeamLogo, false);
            }
        }

        PopulateTime();
    }

    private void PopulateTime()
    {
        if (TimeText == null || m_chatMessage == null)
        {
            return;
        }

        if (m_currentTime <= 0)
        {
            TimeText.SetText(string.Empty);
            return;
        }

        TimeText.SetText(GetAgeText(m_currentTime - m_chatMessage.Timestamp));
    }

    /// <summary>
    /// How long ago, in the chat's short form: now, 5m, 3h, 2d.
    /// </summary>
    private static string GetAgeText(long seconds)
    {
        if (seconds < 60)
        {
            return Localise("Chat_Time_Now", "now");
        }
        if (seconds < 60 * 60)
        {
            return Localise("Chat_Time_Minutes", "{0}m", seconds / 60);
        }
        if (seconds < 24 * 60 * 60)
        {
            return Localise("Chat_Time_Hours", "{0}h", seconds / (60 * 60));
        }
        return Localise("Chat_Time_Days", "{0}d", seconds / (24 * 60 * 60));
    }

    /// <summary>
    /// The words of a system line.
    /// </summary>
    private static string GetSystemText(ChatMessage message)
    {
        string team = message.TeamName.ToUpper();
        string sender = message.SenderName.ToUpper();

        switch (message.Type)
        {
            case AllianceMessageType.SystemUserJoined:
                return Localise("Alliances_Chat_Joined", "{0} joined the alliance", team);

            case AllianceMessageType.SystemUserLeft:
                return Localise("Alliances_Chat_Left", "{0} left the alliance", team);

            case AllianceMessageType.SystemUserKicked:
                return Localise("Alliances_Chat_Kicked", "{0} was removed from the alliance by {1}", team, sender);

            case AllianceMessageType.SystemUserPromoted:
            case AllianceMessageType.SystemUserDemoted:
            {
                int role;
                string roleName = string.Empty;
                if (int.TryParse(message.Text, out role))
                {
                    roleName = Localise(UiAllianceMemberPopulator.GetRoleKey((AllianceRole)role), ((AllianceRole)role).ToString());
                }

                return message.Type == AllianceMessageType.SystemUserPromoted ?
                    Localise("Alliances_Chat_Promoted", "{0} was promoted to {1} by {2}", team, roleName.ToUpper(), sender) :
                    Localise("Alliances_Chat_Demoted", "{0} was demoted to {1} by {2}", team, roleName.ToUpper(), sender);
            }

            case AllianceMessageType.SystemFriendlyMatch:
                return Localise("Alliances_Chat_FriendlyMatch", "{0} played a friendly match against {1}: {2}", team, sender, message.Text);

            default:
                return message.Text;
        }
    }

    // The key's text filled in with the values; the English text when the string table lacks the key
    private static string Localise(string key, string englishFormat, params object[] parameters)
    {
        LanguageDatabase language = AppManager.DatabaseManager != null ? AppManager.DatabaseManager.LanguageDatabase : null;
        if (language != null && language.HasKey(key))
        {
            return language.TranslateWithParameters(key, parameters);
        }

        return parameters.Length == 0 ? englishFormat : string.Format(englishFormat, parameters);
    }
}
