namespace MelriLor.FenbeLio
{
    /// <summary>
    /// The error codes that the FenbeLio platform and the game server answer with, in the "code" of a
    /// response's "error" object, plus the ones that the client gives a request that got no answer.
    /// </summary>
    public enum Error
    {
        None = 0,

        // The request got no usable answer
        UnknownError = 1000,
        TimeOut = 1001,

        // The request itself was refused
        InvalidRequest = 1100,
        InvalidRequestHash = 1101,
        InvalidSession = 1102,
        ServerMaintenance = 1103,
        ForceUpgrade = 1104,

        // Logging in and linking accounts
        LoginFailed = 1200,
        UserNotFound = 1201,
        InvalidFacebookToken = 1202,
        InvalidGoogleToken = 1203,
        AuthServiceAlreadyLinked = 1204,

        // The game's rules
        NotEnoughCurrency = 2000,
        InvalidGameState = 2001,
        AllianceNotFound = 2100,
        AllianceFull = 2101
    }
}
