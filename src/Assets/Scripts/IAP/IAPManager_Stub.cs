/*
 * Store that needs no platform: it is always ready and answers every request synchronously by
 * raising the success events directly. Product info succeeds without setting any pricing,
 * purchases succeed at once, and a restore grants every non-consumable product. FinishTransaction
 * is inherited as a no-op, so PurchaseFinished is never raised.
 */
using MelriLor.Core;

namespace MelriLor.Store.IAP
{
    public class IAPManager_Stub : IAPManager
    {
        public IAPManager_Stub( ProductCatalogue products )
            : base( products )
        {
        }

        #region Public variables
        public override bool StoreReady
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Public methods
        public override void RequestInfoForProducts()
        {
            OnProductInformationRequestSucceeded();
        }

        public override bool PurchaseProduct( StoreProduct product, Purchasing purchasing )
        {
            // The bundle name comes from the chosen purchasing option, or from the product's
            // default purchase information when none is given.
            var name = purchasing == null ? product.PurchaseInformation.Name : purchasing.Name;
            var transaction = new Transaction.Builder().SetProduct( product ).SetBundleName(name).Build();
            OnPurchaseSucceeded( transaction );
            return true;
        }

        public override void RestorePurchases()
        {
            // Grant every non-consumable product in the catalogue
            foreach ( var product in Catalogue.Products )
            {
                if ( product.Consumable == false )
                {
                    var transaction = new Transaction.Builder().SetProduct( product ).Build();
                    OnPurchaseSucceeded( transaction );
                }
            }

            OnRestorePurchasesFinished();
        }
        #endregion

        #region Receivers
        #endregion
    }
}
