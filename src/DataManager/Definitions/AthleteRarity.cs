/// <summary>
/// How rare an athlete is: the number of stars on the card, less one. An athlete can evolve
/// (Rarity + 1) times and becomes a legend at level (Rarity + 1) * 10.
/// </summary>
public enum AthleteRarity
{
    OneStar,
    TwoStar,
    ThreeStar,
    FourStar,
    FiveStar,
    MaxRarity = FiveStar,
}
