/// <summary>
/// The defensive call against a play. The four normal calls come first (one card each);
/// the special-teams calls follow. None hides a card, END is "no call" (no override).
/// </summary>
public enum DefensivePlayStyle
{
    RunDefense,
    PassDefense,
    Balance,
    Blitz,
    SafeKickDefense,
    RiskyKickDefense,
    KickReturnBalanced,
    None,
    END,
}
