/// <summary>
/// Reusable pool of UiCampaignCloudPopulator instances, built on the generic UI object pool.
/// </summary>
public class CloudsPool : UIObjectPool<UiCampaignCloudPopulator> {}
