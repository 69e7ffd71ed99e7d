/// <summary>
/// What started the current part of the session, as the telemetry reports it.
/// </summary>
public enum SessionEvent
{
    AppBoot,
    AppReload,
    Match
}
