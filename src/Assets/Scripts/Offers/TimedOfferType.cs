/// <summary>
/// The kinds of timed offer, each a pack sold for a limited time once its condition is met.
/// </summary>
public enum TimedOfferType
{
    NewUserPack,
    NonSpenderUpsellPack
}
