using System;
using System.Collections.Generic;

// Stand-in for Photon Chat's ChatClient: connects to the in-process chat service (ChatServer) instead of
// Photon's cloud. As with Photon, every answer (connected, subscribed, messages, unsubscribed,
// disconnected) reaches the listener from inside Service(), which the game calls every frame.
namespace ExitGames.Client.Photon.Chat
{
    public class ChatClient
    {
        private readonly IChatClientListener m_listener;

        // Callbacks waiting for the next Service()
        private readonly Queue<Action> m_pending = new Queue<Action>();

        private ChatServer m_server;

        public readonly Dictionary<string, ChatChannel> PublicChannels = new Dictionary<string, ChatChannel>();

        public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            m_listener = listener;
            TransportProtocol = protocol;
            State = ChatState.Uninitialized;
        }

        public ConnectionProtocol TransportProtocol { get; private set; }

        public ChatState State { get; private set; }

        public string AppId { get; private set; }

        public string AppVersion { get; private set; }

        public AuthenticationValues AuthValues { get; set; }

        public string UserId
        {
            get { return AuthValues != null ? AuthValues.UserId : null; }
        }

        // Messages kept a channel on this client, 0 for all
        public int MessageLimit { get; set; }

        public bool CanChat
        {
            get { return State == ChatState.ConnectedToFrontEnd; }
        }

        public bool CanChatInChannel(string channelName)
        {
            return CanChat && PublicChannels.ContainsKey(channelName) && m_server.IsSubscribed(this, channelName);
        }

        #region Connection

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (string.IsNullOrEmpty(appId))
            {
                Report(DebugLevel.ERROR, "Connect failed: the chat AppId is not set.");
                return false;
            }

            if (State != ChatState.Uninitialized && State != ChatState.Disconnected)
            {
                Report(DebugLevel.WARNING, "Connect called while the chat client is " + State + ".");
                return false;
            }

            AppId = appId;
            AppVersion = appVersion;
            AuthValues = authValues ?? new AuthenticationValues();
            if (string.IsNullOrEmpty(AuthValues.UserId))
            {
                AuthValues.UserId = Guid.NewGuid().ToString();
            }

            m_server = ChatServer.ForApp(appId, appVersion);
            PublicChannels.Clear();

            SetState(ChatState.ConnectingToNameServer);
            m_pending.Enqueue(() =>
            {
                SetState(ChatState.Authenticated);
                SetState(ChatState.ConnectingToFrontEnd);
                m_server.Join(this);
                SetState(ChatState.ConnectedToFrontEnd);
                m_listener.OnConnected();
            });

            return true;
        }

        public void Disconnect()
        {
            if (State == ChatState.Uninitialized || State == ChatState.Disconnected || State == ChatState.Disconnecting)
            {
                return;
            }

            SetState(ChatState.Disconnecting);
            if (m_server != null)
            {
                m_server.Leave(this);
            }

            m_pending.Enqueue(() =>
            {
                PublicChannels.Clear();
                SetState(ChatState.Disconnected);
                m_listener.OnDisconnected();
            });
        }

        /// <summary>
        /// Hands the waiting answers to the listener. Answers that come up during the call wait for the next one.
        /// </summary>
        public void Service()
        {
            if (m_server != null)
            {
                m_server.ReadShared();
            }
            int count = m_pending.Count;
            for (int i = 0; i < count && m_pending.Count > 0; i++)
            {
                Action callback = m_pending.Dequeue();
                callback();
            }
        }

        #endregion

        #region Channels

        public bool Subscribe(string[] channels)
        {
            return Subscribe(channels, 0);
        }

        /// <summary>
        /// Subscribes to public channels; each then sends up to messagesFromHistory of its last messages
        /// (-1 for all it keeps, 0 for none).
        /// </summary>
        public bool Subscribe(string[] channels, int messagesFromHistory)
        {
            if (!CanChat)
            {
                Report(DebugLevel.ERROR, "Subscribe called while not connected to the chat.");
                return false;
            }

            if (channels == null || channels.Length == 0)
            {
                Report(DebugLevel.WARNING, "Subscribe called without any channel.");
                return false;
            }

            string[] names = (string[])channels.Clone();
            m_pending.Enqueue(() =>
            {
                bool[] results = new bool[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    results[i] = CanChat && m_server.Subscribe(this, names[i]);
                    if (results[i] && !PublicChannels.ContainsKey(names[i]))
                    {
                        ChatChannel channel = new ChatChannel(names[i]);
                        channel.MessageLimit = MessageLimit;
                        PublicChannels.Add(names[i], channel);
                    }
                }

                m_listener.OnSubscribed(names, results);

                for (int i = 0; i < names.Length; i++)
                {
                    if (!results[i])
                    {
                        continue;
                    }

                    string[] senders;
                    object[] messages;
                    m_server.GetHistory(names[i], messagesFromHistory, out senders, out messages);
                    if (messages.Length > 0)
                    {
                        PublicChannels[names[i]].Add(senders, messages);
                        m_listener.OnGetMessages(names[i], senders, messages);
                    }
                }
            });

            return true;
        }

        public bool Unsubscribe(string[] channels)
        {
            if (!CanChat)
            {
                Report(DebugLevel.ERROR, "Unsubscribe called while not connected to the chat.");
                return false;
            }

            if (channels == null || channels.Length == 0)
            {
                return false;
            }

            string[] names = (string[])channels.Clone();
            for (int i = 0; i < names.Length; i++)
            {
                m_server.Unsubscribe(this, names[i]);
            }

            m_pending.Enqueue(() =>
            {
                for (int i = 0; i < names.Length; i++)
                {
                    PublicChannels.Remove(names[i]);
                }
                m_listener.OnUnsubscribed(names);
            });

            return true;
        }

        public bool TryGetChannel(string channelName, out ChatChannel channel)
        {
            channel = null;
            if (string.IsNullOrEmpty(channelName))
            {
                return false;
            }

            return PublicChannels.TryGetValue(channelName, out channel);
        }

        #endregion

        #region Messages

        /// <summary>
        /// Sends a message to a channel this client is subscribed to. It comes back through OnGetMessages,
        /// to this client as to every other subscriber.
        /// </summary>
        public bool PublishMessage(string channelName, object message)
        {
            if (string.IsNullOrEmpty(channelName) || message == null)
            {
                Report(DebugLevel.WARNING, "PublishMessage needs a channel name and a message.");
                return false;
            }

            if (!CanChatInChannel(channelName))
            {
                Report(DebugLevel.ERROR, "PublishMessage to " + channelName + " failed: not subscribed to it.");
                return false;
            }

            m_server.Publish(UserId, channelName, message);
            return true;
        }

        // Called by the chat service when a channel this client is subscribed to gets a message
        internal void DeliverMessage(string channelName, string sender, object message)
        {
            m_pending.Enqueue(() =>
            {
                ChatChannel channel;
                if (!PublicChannels.TryGetValue(channelName, out channel))
                {
                    return;
                }

                channel.Add(sender, message);
                m_listener.OnGetMessages(channelName, new string[] { sender }, new object[] { message });
            });
        }

        #endregion

        #region Status

        public int Status { get; private set; }

        public object StatusMessage { get; private set; }

        public bool SetOnlineStatus(int status)
        {
            return SetOnlineStatus(status, null, true);
        }

        public bool SetOnlineStatus(int status, object message)
        {
            return SetOnlineStatus(status, message, false);
        }

        private bool SetOnlineStatus(int status, object message, bool skipMessage)
        {
            if (!CanChat)
            {
                Report(DebugLevel.ERROR, "SetOnlineStatus called while not connected to the chat.");
                return false;
            }

            Status = status;
            if (!skipMessage)
            {
                StatusMessage = message;
            }
            return true;
        }

        #endregion

        private void SetState(ChatState state)
        {
            if (State == state)
            {
                return;
            }

            State = state;
            m_listener.OnChatStateChange(state);
        }

        private void Report(DebugLevel level, string message)
        {
            m_listener.DebugReturn(level, message);
        }
    }
}
