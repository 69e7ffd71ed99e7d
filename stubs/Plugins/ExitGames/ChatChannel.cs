using System.Collections.Generic;
using System.Text;

// Stand-in for Photon Chat's ChatChannel: a client's local copy of a channel it is subscribed to,
// holding the messages received in it (and who sent them), trimmed to MessageLimit when set.
namespace ExitGames.Client.Photon.Chat
{
    public class ChatChannel
    {
        public readonly string Name;

        public readonly List<string> Senders = new List<string>();

        public readonly List<object> Messages = new List<object>();

        // 0 keeps every message
        public int MessageLimit;

        public ChatChannel(string name)
        {
            Name = name;
        }

        public bool IsPrivate { get; protected internal set; }

        public int MessageCount
        {
            get { return Messages.Count; }
        }

        public void Add(string sender, object message)
        {
            Senders.Add(sender);
            Messages.Add(message);
            TruncateMessages();
        }

        public void Add(string[] senders, object[] messages)
        {
            Senders.AddRange(senders);
            Messages.AddRange(messages);
            TruncateMessages();
        }

        public void TruncateMessages()
        {
            if (MessageLimit <= 0 || Messages.Count <= MessageLimit)
            {
                return;
            }

            int excess = Messages.Count - MessageLimit;
            Senders.RemoveRange(0, excess);
            Messages.RemoveRange(0, excess);
        }

        public void ClearMessages()
        {
            Senders.Clear();
            Messages.Clear();
        }

        public string ToStringMessages()
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < Messages.Count; i++)
            {
                text.AppendLine(string.Format("{0}: {1}", Senders[i], Messages[i]));
            }
            return text.ToString();
        }
    }
}
