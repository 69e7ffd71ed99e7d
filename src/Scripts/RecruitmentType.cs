/// <summary>
/// How a recruit (gacha pull) is paid for. FreeSpeedUp..PremiumPack are the three columns of
/// the odds table; PCPremiumMultiPull is the premium pack of several pulls.
/// </summary>
public enum RecruitmentType
{
    Free,
    FreeSpeedUp,
    Premium,
    PremiumPack,
    PCPremiumMultiPull = PremiumPack,
    ByRarity,
}
