public class MatchAnimatedPool : UIObjectPool<UiCampaignAnimatedMatchPopulator> {}
