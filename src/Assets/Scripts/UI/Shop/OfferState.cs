/// <summary>
/// Defines the state of a specific offer which is being presented.
/// </summary>
public enum OfferState
{
    NotOffered, // The offer has not been offered yet.
    Active, // The offer is currently active, and should be showing on the store screen.
    Purchased, // The offer has been purchased, and should no longer be presented on the store screen (but may still be offered per item, for example, if consumable)
    Expired, // The offer has now expired,  and should no longer be presented on the store screen,
}
