/*
 * Records a product's StoreKit promotion visibility as an int code. The code comes either from the
 * StoreKit visibility name or from an existing code, and the three query methods each report one
 * known state.
 */
namespace MelriLor.Store
{
    public class PromotedProductVisibility
    {
        public static readonly int PRODUCT_UNKNOWN_VISIBILITY = -1;
        public static readonly int PRODUCT_DEFAULT_VISIBILITY = 0;
        public static readonly int PRODUCT_VISIBLE_VISIBILITY = 1;
        public static readonly int PRODUCT_HIDDEN_VISIBILITY = 2;

        public int Visibility { get; private set; }
        public string ProductId { get; private set; }

        public PromotedProductVisibility(string productIdentifier, string visibility)
        {
            // Any other string, including null, leaves the code at -1, so IsVisible, IsHidden and
            // IsDefault all return false.
            Visibility = PRODUCT_UNKNOWN_VISIBILITY;

            if (visibility == "SKProductStorePromotionVisibilityDefault")
            {
                Visibility = PRODUCT_DEFAULT_VISIBILITY;
            }
            else if (visibility == "SKProductStorePromotionVisibilityHide")
            {
                Visibility = PRODUCT_HIDDEN_VISIBILITY;
            }
            else if (visibility == "SKProductStorePromotionVisibilityShow")
            {
                Visibility = PRODUCT_VISIBLE_VISIBILITY;
            }

            ProductId = productIdentifier;
        }

        public PromotedProductVisibility(string productIdentifier, int visibility)
        {
            // The int is stored as given; a value outside -1 to 2, such as 5, makes all three
            // queries false.
            Visibility = visibility;
            ProductId = productIdentifier;
        }

        public bool IsVisible()
        {
            return Visibility == PRODUCT_VISIBLE_VISIBILITY;
        }

        public bool IsHidden()
        {
            return Visibility == PRODUCT_HIDDEN_VISIBILITY;
        }

        public bool IsDefault()
        {
            return Visibility == PRODUCT_DEFAULT_VISIBILITY;
        }
    }
}
