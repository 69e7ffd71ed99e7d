/// <summary>
/// Reusable pool of UiCampaignBowlMatchVictoryPopulator instances, built on the generic UI object
/// pool.
/// </summary>
public class BowlMatchVictoryPool : UIObjectPool<UiCampaignBowlMatchVictoryPopulator> {}
