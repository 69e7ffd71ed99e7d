/// <summary>
/// The outcome of a play roll, from worst to best. MAX is "no result" (no override).
/// </summary>
public enum PlayResult
{
    CriticalFailure,
    Failure,
    Success,
    CriticalSuccess,
    MAX,
}
