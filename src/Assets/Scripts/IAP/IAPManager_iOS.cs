#if UNITY_IPHONE
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using MelriLor.Core;

namespace MelriLor.Store.IAP
{
    public class IAPManager_iOS : IAPManager
    {
        public IAPManager_iOS( ProductCatalogue products )
            : base( products )
        {
            ProductInformationRequestFailed += _ProductInformationRequestFailed;
            PurchaseSucceeded += OnPurchaseSucceeded;
            PurchaseFailed += OnPurchaseFailed;

            // Get the controller object if we don't already have a reference to it
            if ( s_storeInterfaceGameObject == null )
            {
                s_storeInterfaceGameObject = new GameObject( StoreMessageObjectName );
                s_storeInterfaceGameObject.AddComponent<iOSStoreInterface>();

                GameObject.DontDestroyOnLoad( s_storeInterfaceGameObject );
            }
        }

        #region Public variables
        public override bool StoreReady
        {
            get;
            protected set;
        }

        public override StoreType Store
        {
            get
            {
                return StoreType.AppStore;
            }
        }
        #endregion

        #region Public methods
        public override void Init()
        {
            // Set up native code store
            _store_iOS_Initialise( s_storeInterfaceGameObject.name );
        }

        public override void RequestInfoForProducts()
        {
            string productIdentifiers = ConvertListToIdentifierString( GetStoreIdentifiers() );
            _store_iOS_RequestInfoForProducts( productIdentifiers );
        }

        public override bool PurchaseProduct( StoreProduct product, Purchasing purchasing )
        {
            // Make sure we have an identifier for the product
            if ( purchasing != null )
            {
                return _store_iOS_StartPurchaseProduct( purchasing.ProductIdentifier, product.AppStoreFamilySharable );
            }
            else
            {
                Log.Error( "MelriLor Store: Cannot purchase product {0} - no product identifier", product.Name );
                return false;
            }
        }

        public override void RestorePurchases()
        {
            _store_iOS_RestorePurchases();
        }

        public override void FinishTransaction( Transaction transaction )
        {
            _store_iOS_FinishTransaction( transaction.ProductIdentifier, transaction.TransactionIdentifier );
        }
        #endregion

        #region iOS Only
        public override void FetchPromotedProductVisibility( string productId )
        {
            _store_iOS_FetchPromotedProductVisibility( productId );
        }

        public override void UpdatePromotedProductVisibility( PromotedProductVisibility productVisibility )
        {
            _store_iOS_UpdatePromotedProductVisibility( productVisibility.ProductIdentifier, productVisibility.VisibilityState );
        }

        public override void FetchPromotedProductOrder()
        {
            _store_iOS_FetchPromotedProductOrder();
        }

        public override void UpdatePromotedProductOrder( List<string> productIdList )
        {
            _store_iOS_UpdatePromotedProductOrder( ConvertListToIdentifierString( productIdList ) );
        }

        public override void ContinueAppStorePurchase()
        {
            _store_iOS_ContinueAppStorePurchase();
        }

        public override bool CanContinueAppStorePurchase()
        {
            return _store_iOS_CanContinueAppStorePurchase();
        }

        public override bool SupportsAppStorePromotion()
        {
            return !( GetiOSVersion() < iOSAppStorePromotionMinimumOSVersion );
        }
        #endregion

        #region Utils
        float GetiOSVersion()
        {
            // If we're not on an iPhone then ignore the check.
            if( Application.platform != RuntimePlatform.IPhonePlayer )
            {
                return iOSAppStorePromotionMinimumOSVersion;
            }

            string os = SystemInfo.operatingSystem;
            os = os.Substring( os.LastIndexOf( ' ' ) + 1 );
            string[] versionParts = os.Split( '.' );
            os = versionParts.Length > 1 ? versionParts[0] + "." + versionParts[1] : versionParts[0];
            float iosVersion = 0.0f;

            if( float.TryParse( os, out iosVersion ) )
            {
                return iosVersion;
            }

            Log.Error( "MelriLor.Store.IAP.IAPManager_iOS.GetIosVersion(): Failed to parse iOS version" );
            return 0;
        }
        #endregion

        #region Receivers

        private void _ProductInformationRequestFailed( string error )
        {
            Log.Error( "MelriLor StoreKit: Failed Product Information Request {0}", error );
        }

        private void OnPurchaseSucceeded( Transaction transaction )
        {
            Log.Debug( "MelriLor Store: OnPurchaseSucceeded.  ProductId {0}, TransactionId {1}, ReceiptData {2}, Signature {3}", transaction.ProductIdentifier, transaction.TransactionIdentifier, transaction.Receipt, transaction.Signature );

            if( string.IsNullOrEmpty( transaction.Receipt ) == false )
            {
                if ( ( ( transaction as IOSTransaction ) != null ) ? ( ( IOSTransaction )transaction ).PromotionAbortUsingProductIdentifier : false ) {
                    ContinueAppStorePurchase();
                }

                FinishTransaction( transaction );
            }
            else
            {
                // Didn't get the receipt, so this wasn't a successful purchase
                Log.Error( "MelriLor Store: OnPurchaseSucceeded.  No receipt, so not a purchase?" );
            }
        }

        private void OnPurchaseFailed( string error )
        {
            Log.Error( "MelriLor Store: OnPurchaseFailed.  Error \"{0}\"", error );
        }
        #endregion

        #region Constants and static members
        private const float                                    iOSAppStorePromotionMinimumOSVersion = 11.0f;
        private const string                                   StoreMessageObjectName = "StoreMessageObject";
        private static GameObject                              s_storeInterfaceGameObject;
        #endregion

        #region Platform specific calls
        // Initialisation
        [DllImport( "__Internal" )]
        static extern void _store_iOS_Initialise( string storeMessageObject );

        // Requesting product info
        [DllImport( "__Internal" )]
        static extern void _store_iOS_RequestInfoForProducts( string productIdentifiers );

        // Making purchases
        [DllImport( "__Internal" )]
        static extern bool _store_iOS_StartPurchaseProduct( string productIdentifier, bool familySharable );

        [DllImport( "__Internal" )]
        static extern void _store_iOS_RestorePurchases();

        [DllImport( "__Internal" )]
        static extern void _store_iOS_FinishTransaction( string productIdentifier, string transactionIdentifier );

        [DllImport("__Internal")]
        static extern void _store_iOS_FetchPromotedProductVisibility( string productIdentifier );

        [DllImport( "__Internal" )]
        static extern void _store_iOS_UpdatePromotedProductVisibility( string productIdentifier, int visibility );

        [DllImport("__Internal")]
        static extern void _store_iOS_FetchPromotedProductOrder();

        [DllImport( "__Internal" )]
        static extern void _store_iOS_UpdatePromotedProductOrder( string productIdList );

        [DllImport("__Internal")]
        static extern void _store_iOS_ContinueAppStorePurchase();

        [DllImport("__Internal")]
        static extern bool _store_iOS_CanContinueAppStorePurchase();
        #endregion
    }
}
#endif
