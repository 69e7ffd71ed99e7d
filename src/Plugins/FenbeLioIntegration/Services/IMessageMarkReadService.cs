namespace MelriLor.FenbeLio.Services
{
    /// <summary>
    /// A service that can tell the platform a message of the user's inbox has been read.
    /// </summary>
    public interface IMessageMarkReadService
    {
        /// <summary>
        /// Marks the message read; the callback gets whether it worked, the message's ID and its recipient type.
        /// Null when the message is not in the user's inbox.
        /// </summary>
        AsyncFenbeLioOperation<bool> MarkMessageRead(Message message, System.Action<bool, int, Message.MessageRecipientType> messageMarkedRead = null);
    }
}
