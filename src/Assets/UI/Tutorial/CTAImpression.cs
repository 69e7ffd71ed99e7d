namespace TrackingCTA
{
    /// <summary>
    /// The calls to action the game tracks: each is an offer put in front of the player, whose
    /// impressions (shown) and conversions (taken) are counted.
    /// </summary>
    public enum CTAImpression
    {
        None,
        DailyGifts1,
        DailyGifts2,
        LevelUpBundle1IAP,
        LevelUpBundle2IAP,
        LevelUpBundle3IAP,
    }
}
