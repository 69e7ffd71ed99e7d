using System.Collections.Generic;

// Part of the stand-in for Photon Chat: the chat service itself, kept in this process instead of
// Photon's cloud. Clients of the same app id and version share its public channels; each channel keeps
// its last HistoryLimit messages for new subscribers, and a published message goes to every client
// subscribed to the channel (the sender too, as Photon does).
namespace ExitGames.Client.Photon.Chat
{
    internal class ChatServer
    {
        public const int HistoryLimit = 100;

        private static readonly Dictionary<string, ChatServer> s_servers = new Dictionary<string, ChatServer>();

        private readonly Dictionary<string, ServerChannel> m_channels = new Dictionary<string, ServerChannel>();

        private readonly List<ChatClient> m_clients = new List<ChatClient>();

        private class ServerChannel
        {
            public readonly List<string> Senders = new List<string>();
            public readonly List<object> Messages = new List<object>();
            public readonly List<ChatClient> Subscribers = new List<ChatClient>();
        }

        public static ChatServer ForApp(string appId, string appVersion)
        {
            string key = appId + "/" + appVersion;
            lock (s_servers)
            {
                ChatServer server;
                if (!s_servers.TryGetValue(key, out server))
                {
                    server = new ChatServer();
                    s_servers.Add(key, server);
                }
                return server;
            }
        }

        public void Join(ChatClient client)
        {
            if (!m_clients.Contains(client))
            {
                m_clients.Add(client);
            }
        }

        public void Leave(ChatClient client)
        {
            m_clients.Remove(client);
            foreach (ServerChannel channel in m_channels.Values)
            {
                channel.Subscribers.Remove(client);
            }
        }

        public bool Subscribe(ChatClient client, string channelName)
        {
            if (string.IsNullOrEmpty(channelName))
            {
                return false;
            }

            ServerChannel channel;
            if (!m_channels.TryGetValue(channelName, out channel))
            {
                channel = new ServerChannel();
                m_channels.Add(channelName, channel);
            }

            if (!channel.Subscribers.Contains(client))
            {
                channel.Subscribers.Add(client);
            }
            return true;
        }

        public void Unsubscribe(ChatClient client, string channelName)
        {
            ServerChannel channel;
            if (channelName != null && m_channels.TryGetValue(channelName, out channel))
            {
                channel.Subscribers.Remove(client);
            }
        }

        public bool IsSubscribed(ChatClient client, string channelName)
        {
            ServerChannel channel;
            return channelName != null && m_channels.TryGetValue(channelName, out channel) && channel.Subscribers.Contains(client);
        }

        /// <summary>
        /// The last count messages of a channel (all that are kept when count is negative).
        /// </summary>
        public void GetHistory(string channelName, int count, out string[] senders, out object[] messages)
        {
            ServerChannel channel;
            if (count == 0 || channelName == null || !m_channels.TryGetValue(channelName, out channel))
            {
                senders = new string[0];
                messages = new object[0];
                return;
            }

            int available = channel.Messages.Count;
            int take = count < 0 ? available : System.Math.Min(count, available);
            int start = available - take;
            senders = channel.Senders.GetRange(start, take).ToArray();
            messages = channel.Messages.GetRange(start, take).ToArray();
        }

        public void Publish(string sender, string channelName, object message)
        {
            ServerChannel channel;
            if (channelName == null || !m_channels.TryGetValue(channelName, out channel))
            {
                return;
            }

            channel.Senders.Add(sender);
            channel.Messages.Add(message);
            if (channel.Messages.Count > HistoryLimit)
            {
                channel.Senders.RemoveAt(0);
                channel.Messages.RemoveAt(0);
            }

            ChatClient[] subscribers = channel.Subscribers.ToArray();
            for (int i = 0; i < subscribers.Length; i++)
            {
                subscribers[i].DeliverMessage(channelName, sender, message);
            }
        }
    }
}
