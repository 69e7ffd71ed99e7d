namespace MelriLor.Analytics
{
    /// <summary>
    /// Decides which app events reach AppsFlyer and under which name: the AppsFlyer provider passes
    /// every event through it and sends only what it returns with shouldSend set.
    /// </summary>
    public abstract class AppsFlyerAppEventHandler
    {
        public abstract AnalyticEvent ProcessAppEvent(AnalyticEvent appEvent, out bool shouldSend);
    }
}
