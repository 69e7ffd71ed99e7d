/*
 * Base store front that platform managers derive from. It keeps the product catalogue, defines the
 * request, purchase, restore and finish operations as virtual methods that do nothing here, and
 * exposes outcomes as events. Subclasses report results by calling the protected On methods, which
 * raise the matching event only when something is subscribed, so callers subscribe before starting
 * an operation. The iOS promotion members default to inert values, and the base Store reports
 * GooglePlay.
 */
using System.Collections.Generic;

namespace MelriLor.Store.IAP
{
    public class IAPManager
    {
        public IAPManager( ProductCatalogue products )
        {
            Catalogue = products;
            // StoreReady starts false; subclasses may set it or override the getter to compute
            // readiness.
            StoreReady = false;

            m_restoringPurchases = false;
        }

        #region Events
        public event System.Action ProductInformationRequestSucceeded;
        public event System.Action<string> ProductInformationRequestFailed;
        public event System.Action<Transaction> PurchaseSucceeded;
        public event System.Action<Transaction> PurchaseFinished;
        public event System.Action<string> PurchaseFailed;
        public event System.Action RestorePurchasesFinished;
        public event System.Action<string> RestorePurchasesFailed;
        #endregion

        #region Public variables
        public virtual bool StoreReady { get; protected set; }

        public virtual StoreType Store
        {
            get
            {
                return StoreType.GooglePlay;
            }
        }

        public ProductCatalogue Catalogue { get; set; }
        #endregion

        #region Public methods
        public virtual void Init()
        {
        }

        public virtual void RequestInfoForProducts()
        {
        }

        /// <summary>
        /// The base reports success without doing anything or raising an event.
        /// </summary>
        public virtual bool PurchaseProduct( StoreProduct product, Purchasing purchasing )
        {
            return true;
        }

        public virtual void RestorePurchases()
        {
        }

        public virtual void FinishTransaction( Transaction transaction )
        {
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Flattens every purchasing option of every catalogue product into one list of store
        /// identifiers in catalogue order. Duplicates are not removed, and an empty catalogue gives
        /// an empty list.
        /// </summary>
        protected List<string> GetStoreIdentifiers()
        {
            var storeIdentifiers = new List<string>();

            foreach ( var products in Catalogue.Products )
            {
                storeIdentifiers.AddRange( products.ProductPurchasing.ConvertAll( x => x.ProductIdentifier ) );
            }

            return storeIdentifiers;   
        }

        /// <summary>
        /// Each On method null-checks its event, so raising with no subscribers is a no-op rather
        /// than a NullReferenceException.
        /// </summary>
        protected virtual void OnProductInformationRequestSucceeded()
        {
            if ( ProductInformationRequestSucceeded != null )
            {
                ProductInformationRequestSucceeded();
            }
        }

        protected virtual void OnProductInformationRequestFailed( string error )
        {
            if ( ProductInformationRequestFailed != null )
            {
                ProductInformationRequestFailed( error );
            }
        }

        protected virtual void OnPurchaseSucceeded( Transaction transaction )
        {
            if ( PurchaseSucceeded != null )
            {
                PurchaseSucceeded( transaction );
            }
        }

        protected virtual void OnPurchaseFinished( Transaction transaction )
        {
            if ( PurchaseFinished != null )
            {
                PurchaseFinished( transaction );
            }
        }

        protected virtual void OnPurchaseFailed( string error )
        {
            if ( PurchaseFailed != null )
            {
                PurchaseFailed( error );
            }
        }

        protected virtual void OnRestorePurchasesFinished()
        {
            if ( RestorePurchasesFinished != null )
            {
                RestorePurchasesFinished();
            }
        }

        protected virtual void OnRestorePurchasesFailed( string error )
        {
            if ( RestorePurchasesFailed != null )
            {
                RestorePurchasesFailed( error );
            }
        }
        #endregion

        #region iOS Only
        public virtual void FetchPromotedProductVisibility( string productId )
        {
        }

        public virtual void UpdatePromotedProductVisibility( PromotedProductVisibility productVisibility )
        {
        }

        public virtual void FetchPromotedProductOrder()
        {
        }

        public virtual void UpdatePromotedProductOrder( List<string> productIdList )
        {
        }

        public virtual void ContinueAppStorePurchase()
        {
        }

        /// <summary>
        /// Base defaults: a store without App Store promotion cannot continue a promoted purchase
        /// and does not support promotion.
        /// </summary>
        public virtual bool CanContinueAppStorePurchase()
        {
            return false;
        }

        public virtual bool SupportsAppStorePromotion()
        {
            return false;
        }
        #endregion

        #region State
        /// <summary>
        /// Subclasses set this while a restore query is outstanding; the base only clears it in the
        /// constructor.
        /// </summary>
        protected bool m_restoringPurchases;
        #endregion
    }
}
