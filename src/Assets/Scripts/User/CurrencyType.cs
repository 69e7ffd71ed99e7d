/// <summary>
/// The currencies in the user's wallet, in the order of the debug wallet's rows.
/// The wallet keys are pc, sc, tp, rp, gt1 and ntt.
/// </summary>
public enum CurrencyType
{
    Premium,
    Soft,
    TrainingPoints,
    RecruitPoints,
    PremiumScoutTokens,
    NewTalentTokens,
    END,
}
