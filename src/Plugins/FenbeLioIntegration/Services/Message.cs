using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
    /// <summary>
    /// A message of the user's inbox, as the messaging service reads it from the platform: who it was sent
    /// to (the whole app, the user, or the user's alliance), its game-defined type and content, whether it
    /// has been read, when it expires, and the live event it belongs to, if any.
    /// </summary>
    public class Message
    {
        public enum MessageRecipientType
        {
            Invalid = 0,
            App,
            User,
            Alliance
        }

        private const string IDKey = "id";
        private const string GUIDKey = "guid";
        private const string TypeKey = "type";
        private const string ContentKey = "content";
        private const string ReadKey = "read";
        private const string SenderKey = "sender_id";
        private const string CreatedKey = "created";
        private const string ExpiryKey = "expiry";
        private const string EventKey = "event_id";

        #region Properties

        /// <summary>
        /// The message's ID among the messages of its recipient type.
        /// </summary>
        public int TypedMessageID { get; private set; }

        /// <summary>
        /// The message's ID across the whole inbox.
        /// </summary>
        public string GUID { get; private set; }

        /// <summary>
        /// The game's type of message.
        /// </summary>
        public int Type { get; private set; }

        public IDictionary<string, object> Data { get; private set; }

        public MessageRecipientType RecipientType { get; private set; }

        /// <summary>
        /// The ID of the recipient: the user's FenbeLio ID for a user message, else 0.
        /// </summary>
        public long RecipientID { get; private set; }

        public long SenderID { get; private set; }

        public bool IsRead { get; private set; }

        /// <summary>
        /// When the message was sent, in seconds since 1 January 1970.
        /// </summary>
        public long CreatedTime { get; private set; }

        /// <summary>
        /// When the message expires, in seconds since 1 January 1970; -1 when it never does.
        /// </summary>
        public long ExpiryTime { get; private set; }

        /// <summary>
        /// The live event the message belongs to; 0 when none.
        /// </summary>
        public int EventID { get; private set; }

        public bool LinkedToEvent
        {
            get { return EventID > 0; }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Reads a message from the platform's JSON: {"id", "guid", "type", "content": {...}, "read",
        /// "sender_id", "created", "expiry", "event_id"}. Null when it has no ID.
        /// </summary>
        public static Message CreateFromDataTree(IMessageMarkReadService service, IDictionary<string, object> data, MessageRecipientType recipientType, long recipientId = 0)
        {
            int id;
            if (data == null || !Helpers.TryGetNumericValue(data, IDKey, 0, out id))
            {
                return null;
            }

            Message message = new Message();
            message.TypedMessageID = id;
            message.RecipientType = recipientType;
            message.RecipientID = recipientId;

            string guid;
            message.GUID = Helpers.TryGetTypedValue(data, GUIDKey, out guid) && !string.IsNullOrEmpty(guid)
                ? guid : string.Format("{0}:{1}", recipientType.ToString().ToLowerInvariant(), id);

            int type;
            Helpers.TryGetNumericValue(data, TypeKey, 0, out type);
            message.Type = type;

            IDictionary<string, object> content;
            message.Data = Helpers.TryGetTypedValue(data, ContentKey, out content) ? content : new Dictionary<string, object>();

            bool read;
            Helpers.TryGetTypedValue(data, ReadKey, false, out read);
            message.IsRead = read;

            long number;
            Helpers.TryGetNumericValue(data, SenderKey, 0L, out number);
            message.SenderID = number;
            Helpers.TryGetNumericValue(data, CreatedKey, 0L, out number);
            message.CreatedTime = number;
            Helpers.TryGetNumericValue(data, ExpiryKey, -1L, out number);
            message.ExpiryTime = number;

            int eventId;
            Helpers.TryGetNumericValue(data, EventKey, 0, out eventId);
            message.EventID = eventId;

            return message;
        }

        public override string ToString()
        {
            return string.Format("[Message: GUID={0}, Type={1}, Recipient={2}, Read={3}, Expiry={4}]", GUID, Type, RecipientType, IsRead, ExpiryTime);
        }

        #endregion
    }
}
