namespace MelriLor.FenbeLio
{
    /// <summary>
    /// Where the platform's connection and its services are found once FenbeLioManager has connected.
    /// </summary>
    public static class CoreObjectManager
    {
        /// <summary>
        /// The connection to the platform's server; null until connected.
        /// </summary>
        public static IRequestManager ServerConnection { get; internal set; }

        /// <summary>
        /// The platform's services; null until connected.
        /// </summary>
        public static IOnlineServiceManager ServiceManager { get; internal set; }
    }
}
