public class MatchFinishedPool : UIObjectPool<UiCampaignTrophiesPopulator> {}
