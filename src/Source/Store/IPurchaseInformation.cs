namespace MelriLor.Store
{
    /// <summary>
    /// What a platform store reports about one of its products: the price, localised for the user's
    /// account, and whether it is still sold. Each store's product details implement it.
    /// </summary>
    public interface IPurchaseInformation
    {
        /// <summary>The price as a number, in the account's currency.</summary>
        decimal GetPrice();

        /// <summary>The price as the store formats it for the user, with its currency symbol.</summary>
        string GetLocalisedPrice();

        /// <summary>The ISO 4217 code of the account's currency.</summary>
        string GetCurrencyCode();

        /// <summary>Whether the store no longer sells the product.</summary>
        bool GetDiscountinued();
    }
}
