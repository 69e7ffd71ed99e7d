/// <summary>
/// Defines the style of timed offer in effect.
/// </summary>
public enum TimedOfferTrack
{
    MatchesPlayed, // The timed offer track should advance for each match played
    Hours, // The timed offer track should advance based on time

}
