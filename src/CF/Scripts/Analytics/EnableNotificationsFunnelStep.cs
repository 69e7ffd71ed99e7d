/// <summary>
/// What happened to the "enable notifications" upsell, as reported by the "funnel.notifications" event.
/// </summary>
public enum EnableNotificationsFunnelStep
{
    EnableNotificationsShown = 1,
    EnableNotificationsDismissed = 2,
}
