namespace Sharing
{
    /// <summary>
    /// What the player shares. Tracking reports it with each share and achievements count shares.
    /// </summary>
    public enum ShareType
    {
        Invite,
        Team,
        Athlete,
        Legend,
        MatchResult,
        TournamentResult,
    }
}
