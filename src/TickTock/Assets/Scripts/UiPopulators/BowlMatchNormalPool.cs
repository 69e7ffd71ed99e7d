/// <summary>
/// Reusable pool of UiCampaignBowlMatchNormalPopulator instances, built on the generic UI object
/// pool.
/// </summary>
public class BowlMatchNormalPool : UIObjectPool<UiCampaignBowlMatchNormalPopulator> {}
