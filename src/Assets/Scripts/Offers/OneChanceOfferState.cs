/// <summary>
/// Where a one-chance offer is: not offered yet, bought, or let go by the user.
/// </summary>
public enum OneChanceOfferState
{
    NotOffered,
    Purchased,
    Missed
}
