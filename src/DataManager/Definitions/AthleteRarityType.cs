/// <summary>
/// Bands of athlete rarity. From Premium up (three stars and more) an athlete is premium talent: the
/// store sells it for premium currency, and the one-chance offers upsell it.
/// </summary>
public static class AthleteRarityType
{
    /// <summary>The lowest rarity of premium talent.</summary>
    public const AthleteRarity Premium = AthleteRarity.ThreeStar;
}
