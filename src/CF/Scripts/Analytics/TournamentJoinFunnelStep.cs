/// <summary>
/// The steps a player takes to join a division tournament, as reported by the "funnel.tournament" event.
/// </summary>
public enum TournamentJoinFunnelStep
{
    GoneToTournamentTab = 1,
    DivisionJoinScreen = 2,
}
