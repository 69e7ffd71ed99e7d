using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

// Part of the stand-in for Photon Chat: the chat service itself, kept in this process instead of
// Photon's cloud. Clients of the same app id and version share its public channels; each channel keeps
// its last HistoryLimit messages for new subscribers, and a published message goes to every client
// subscribed to the channel (the sender too, as Photon does). When PHOTON_CHAT_DIR names a folder, the
// channels are kept there, one file of messages each, and every process that names it shares them, as
// the devices on Photon's cloud do.
namespace ExitGames.Client.Photon.Chat
{
    internal class ChatServer
    {
        public const int HistoryLimit = 100;

        private static readonly Dictionary<string, ChatServer> s_servers = new Dictionary<string, ChatServer>();

        private static readonly string s_folder = Environment.GetEnvironmentVariable("PHOTON_CHAT_DIR");

        private string m_folder;

        private DateTime m_nextRead;

        private readonly Dictionary<string, ServerChannel> m_channels = new Dictionary<string, ServerChannel>();

        private readonly List<ChatClient> m_clients = new List<ChatClient>();

        private class ServerChannel
        {
            public readonly List<string> Senders = new List<string>();
            public readonly List<object> Messages = new List<object>();
            public readonly List<ChatClient> Subscribers = new List<ChatClient>();
            public long Read;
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
                    if (!string.IsNullOrEmpty(s_folder))
                    {
                        server.m_folder = Path.Combine(s_folder, appId + "_" + appVersion);
                        Directory.CreateDirectory(server.m_folder);
                    }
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
                ReadChannel(channelName, channel, false);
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

            if (m_folder != null)
            {
                // Every process reads it from the channel's file, this one too
                string line = MiniJSON.Json.Serialize(new Dictionary<string, object> { { "sender", sender }, { "message", message } }) + "\n";
                File.AppendAllText(ChannelFile(channelName), line);
                return;
            }
            Deliver(channelName, channel, sender, message);
        }

        /// <summary>
        /// Takes in the messages that the channels' files gained, from this process or another, at most four times a second.
        /// </summary>
        public void ReadShared()
        {
            if (m_folder == null || DateTime.UtcNow < m_nextRead)
            {
                return;
            }
            m_nextRead = DateTime.UtcNow.AddSeconds(0.25);
            foreach (KeyValuePair<string, ServerChannel> channel in new List<KeyValuePair<string, ServerChannel>>(m_channels))
            {
                ReadChannel(channel.Key, channel.Value, true);
            }
        }

        private string ChannelFile(string channelName)
        {
            return Path.Combine(m_folder, Uri.EscapeDataString(channelName) + ".txt");
        }

        private void ReadChannel(string channelName, ServerChannel channel, bool deliver)
        {
            if (m_folder == null || !File.Exists(ChannelFile(channelName)))
            {
                return;
            }
            using (FileStream file = new FileStream(ChannelFile(channelName), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                file.Seek(channel.Read, SeekOrigin.Begin);
                byte[] bytes = new byte[file.Length - channel.Read];
                int count = file.Read(bytes, 0, bytes.Length);
                string text = Encoding.UTF8.GetString(bytes, 0, count);
                int end = text.LastIndexOf('\n');
                if (end < 0)
                {
                    return;
                }
                channel.Read += Encoding.UTF8.GetByteCount(text.Substring(0, end + 1));
                foreach (string line in text.Substring(0, end).Split('\n'))
                {
                    Dictionary<string, object> entry = MiniJSON.Json.Deserialize(line) as Dictionary<string, object>;
                    if (entry != null)
                    {
                        if (deliver)
                        {
                            Deliver(channelName, channel, entry["sender"] as string, entry["message"]);
                        }
                        else
                        {
                            Keep(channel, entry["sender"] as string, entry["message"]);
                        }
                    }
                }
            }
        }

        private static void Keep(ServerChannel channel, string sender, object message)
        {
            channel.Senders.Add(sender);
            channel.Messages.Add(message);
            if (channel.Messages.Count > HistoryLimit)
            {
                channel.Senders.RemoveAt(0);
                channel.Messages.RemoveAt(0);
            }
        }

        private static void Deliver(string channelName, ServerChannel channel, string sender, object message)
        {
            Keep(channel, sender, message);
            ChatClient[] subscribers = channel.Subscribers.ToArray();
            for (int i = 0; i < subscribers.Length; i++)
            {
                subscribers[i].DeliverMessage(channelName, sender, message);
            }
        }
    }
}
