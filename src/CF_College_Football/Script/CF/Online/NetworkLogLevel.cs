namespace CF.Online
{
    /// <summary>
    /// How much the request managers write to the log: nothing, each request and its answer's status,
    /// or also the JSON of each answer.
    /// </summary>
    public enum NetworkLogLevel
    {
        Off = 0,
        Minimal = 1,
        Full = 2
    }
}
