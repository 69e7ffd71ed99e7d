/// <summary>
/// The steps a player takes to join an alliance, as reported by the "funnel.alliance" event.
/// </summary>
public enum AllianceJoinFunnelStep
{
    GoneToAllianceScreen = 1,
    JoinAllianceAttempt = 2,
    JoinAllianceSuccess = 3,
}
