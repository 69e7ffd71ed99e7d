/// <summary>
/// How rare a play card is.
/// </summary>
public enum PlayRarity
{
    Ordinary,
}
