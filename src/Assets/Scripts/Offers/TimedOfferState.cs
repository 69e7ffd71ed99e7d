/// <summary>
/// Where a timed offer is in its life: not offered yet, on sale now, bought, or run out of time.
/// </summary>
public enum TimedOfferState
{
    NotOffered,
    Active,
    Purchased,
    Expired
}
