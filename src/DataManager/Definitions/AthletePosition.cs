/// <summary>
/// The position an athlete plays. The five attackers come first, then the five defenders,
/// so a position is also its slot in AthleteTeam.
/// </summary>
public enum AthletePosition
{
    // Offense
    QB,
    RB,
    WR,
    TE,
    C,
    // Defense
    MLB,
    OLB,
    CB,
    S,
    DT,
    // Number of positions in a team
    Count,
    // No position (a play's unused clash slot)
    Other,
    // End marker (no position given)
    END,
}
