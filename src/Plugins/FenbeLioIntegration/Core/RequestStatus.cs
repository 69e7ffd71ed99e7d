namespace MelriLor.FenbeLio
{
    /// <summary>
    /// The status of a platform request as the platform's services report it: the game's status
    /// (CF.Online.RequestStatus), with its error read as the FenbeLio error.
    /// </summary>
    public class RequestStatus : CF.Online.RequestStatus
    {
        public RequestStatus(CF.Online.RequestStatus status)
            : base(status ?? new CF.Online.RequestStatus(Error.None, string.Empty))
        {
        }

        public RequestStatus(Error error, string description)
            : base(error, description)
        {
        }

        public Error FenbeLioError
        {
            get { return CFServerError; }
        }
    }
}
