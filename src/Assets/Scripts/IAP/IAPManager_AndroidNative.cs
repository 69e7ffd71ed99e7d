/*
 * Bridges Google Play billing through a native Java store object, with results arriving as events
 * from AndroidStoreInterface. The constructor creates that Java object and a persistent
 * GameObject, and subscribes the instance's handlers to the static interface events. Init must be
 * called next: it starts the native side with the GameObject's name, then attaches the interface
 * component and gives it the Java object. Support callbacks set two flags that gate product
 * queries, purchases and restores. Purchases come back as AndroidPurchase records and are built
 * into transactions. When the catalogue asks for it, they are verified natively against the store
 * key, and consumables are consumed before the purchase is reported finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

namespace MelriLor.Store.IAP
{
    public class IAPManager_AndroidNative : IAPManager
    {
        public IAPManager_AndroidNative( ProductCatalogue products, string androidStoreKey ) : base(products)
        {
            // An earlier instance already created the message GameObject, so this one returns
            // before storing the key, creating the Java object or subscribing any handlers.
            if (s_storeInterfaceGameObject != null)
            {
                return;
            }

            storeKey = androidStoreKey;

            m_storeObject = new AndroidJavaObject("com.melrilor.AndroidStore");

            // Init passes this name to native code and adds the AndroidStoreInterface component to
            // this object.
            s_storeInterfaceGameObject = new GameObject(AndroidStoreMessageObjectName);
            // Keeps the callback receiver alive across scene loads.
            GameObject.DontDestroyOnLoad(s_storeInterfaceGameObject);

            // The events are static, so each handler is attached to this particular instance.
            AndroidStoreInterface.iapSupportedEvent += OnBillingSupported;
            AndroidStoreInterface.iapNotSupportedEvent += OnBillingNotSupported;

            AndroidStoreInterface.subsSupportedEvent += OnSubsBillingSupported;
            AndroidStoreInterface.subsNotSupportedEvent += OnSubsBillingNotSupported;

            AndroidStoreInterface.purchaseIapSuccess += OnPurchaseSucceeded;
            AndroidStoreInterface.purchaseIapFailed += OnPurchaseFailed;

            AndroidStoreInterface.consumeSuccess += OnConsumePurchaseSucceeded;
            AndroidStoreInterface.consumeFailed += OnConsumePurchaseFailed;

            AndroidStoreInterface.queryIapSuccess += OnProductInfoReceived;
            AndroidStoreInterface.queryIapFail += OnProductInfoRequestFailed;

            AndroidStoreInterface.queryPurchaseSuccess += OnIapPurchaseInfoReceived;
            AndroidStoreInterface.queryPurchaseFailed += OnIapPurchaseInfoFailed;
        }

        #region Static
        private const string AndroidStoreMessageObjectName = "AndroidStoreMessageObject";
        private static GameObject s_storeInterfaceGameObject = null;
        #endregion

        #region State
        private AndroidJavaObject m_storeObject;
        private string storeKey;
        private bool m_iapBillingSupported;
        private bool m_subsBillingSupported;
        private bool m_shouldRestorePurchases;
        #endregion

        #region Public variables
        /// <summary>
        /// Both flags start false, so the store reports not ready until a support callback arrives
        /// after Init.
        /// </summary>
        public override bool StoreReady
        {
            get
            {
                return m_iapBillingSupported || m_subsBillingSupported;
            }
        }

        public override StoreType Store
        {
            get
            {
                return StoreType.GooglePlay;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The native Init call runs before the interface component is added. Calling Init twice
        /// would add a second component to the same GameObject.
        /// </summary>
        public override void Init()
        {
            //Check billing supported for iap and subscriptions..
            bool debug = false;
            m_storeObject.Call("Init", new object[] { debug, AndroidStoreMessageObjectName });

            // Finished calling into native code, now add helper to catch the callbacks
            AndroidStoreInterface androidStoreInterface = s_storeInterfaceGameObject.AddComponent<AndroidStoreInterface>();
            androidStoreInterface.SetStoreObject(m_storeObject);
        }

        /// <summary>
        /// Splits every purchase identifier by its product's Subscription flag. A non-subscription
        /// product with two purchasing entries adds two identifiers to the in-app array.
        /// </summary>
        public override void RequestInfoForProducts()
        {
            if (StoreReady)
            {
                var iaps = new List<string>();
                var subs = new List<string>();

                foreach (var product in Catalogue.Products)
                {
                    if (product.Subscription)
                    {
                        subs.AddRange(product.ProductPurchasing.ConvertAll(x => x.ProductIdentifier));
                    }
                    else
                    {
                        iaps.AddRange(product.ProductPurchasing.ConvertAll(x => x.ProductIdentifier));
                    }
                }
                m_storeObject.Call("RequestProductInfo", iaps.ToArray(), subs.ToArray());
            }
            else
            {
                OnProductInformationRequestFailed("Store is currently unavailable.");
            }
        }

        /// <summary>
        /// Each product kind needs its own billing flag. The return value is StoreReady, not
        /// whether a purchase started: a subscription while only in-app billing is supported
        /// reports failure through OnPurchaseFailed yet returns true.
        /// </summary>
        public override bool PurchaseProduct( StoreProduct product, Purchasing purchasing )
        {
            //Call into the native code to purchase the product
            if ((m_iapBillingSupported && !product.Subscription) || (m_subsBillingSupported && product.Subscription))
            {
                // With no purchasing entry, the product's default PurchaseInformation identifier
                // is bought.
                if (purchasing == null)
                    m_storeObject.Call("Purchase", product.PurchaseInformation.ProductIdentifier, product.Subscription);
                else
                    m_storeObject.Call("Purchase", purchasing.ProductIdentifier, product.Subscription);
            }
            else
            {
                OnPurchaseFailed("Store is currently unavailable.");
            }

            return StoreReady;
        }

        /// <summary>
        /// Clears the pending-restore flag that OnProductInfoReceived checks. m_restoringPurchases
        /// stays set until OnIapPurchaseInfoReceived clears it.
        /// </summary>
        public override void RestorePurchases()
        {
            if (StoreReady)
            {
                m_restoringPurchases = true;
                m_shouldRestorePurchases = false;
                m_storeObject.Call("QueryPurchases");
            }
            else
            {
                OnRestorePurchasesFailed("Store is currently unavailable.");
            }
        }

        /// <summary>
        /// A consumable Android transaction with purchase information is sent to native Consume,
        /// and its completion arrives through OnConsumePurchaseSucceeded. A consumable without
        /// purchase information triggers neither call. All other transactions are reported finished
        /// at once.
        /// </summary>
        public override void FinishTransaction(Transaction transaction)
        {
            AndroidTransaction androidTransaction = transaction as AndroidTransaction;

            if (androidTransaction != null)
            {
                //Android doesn't have processing purchases, only consumed products. Hence we will consume here..
                if (androidTransaction.Product != null && androidTransaction.Product.Consumable)
                {
                    if (androidTransaction.Product.PurchaseInformation != null)
                    {
                        m_storeObject.Call("Consume", androidTransaction.PurchaseToken, transaction.ProductIdentifier, transaction.TransactionId);
                    }
                }
                else
                {
                    OnPurchaseFinished(transaction);
                }
            }
            else
            {
                OnPurchaseFinished(transaction);
            }
        }

        #endregion

        #region Receivers

        void OnBillingSupported()
        {
            Log.Debug("IAPManager: Billing Supported");
            m_iapBillingSupported = true;
        }

        void OnBillingNotSupported()
        {
            Log.Debug("IAPManager: Billing Not Supported");
            m_iapBillingSupported = false;
        }

        void OnSubsBillingSupported()
        {
            Log.Debug("IAPManager: Subscriptions Supported");
            m_subsBillingSupported = true;
        }

        void OnSubsBillingNotSupported()
        {
            Log.Debug("IAPManager: Subscriptions Not Supported");
            m_subsBillingSupported = false;
        }
        
        /// <summary>
        /// Copies each SKU's pricing into every catalogue entry with the same identifier. SKUs with
        /// no match are ignored. Success is reported before any pending restore starts.
        /// </summary>
        void OnProductInfoReceived(IList<AndroidSkuInfo> skus)
        {
            Log.Debug("IAPManager: Product info received for {0} products",skus.Count);

            foreach (var sku in skus)
            {
                // Local copy captured by the lambda below.
                var sku1 = sku;
                var purchasingList = Catalogue.StoreIdentifiers.FindAll(s => s.ProductIdentifier == sku1.ProductId);
                foreach (var purchasing in purchasingList)
                {
                    purchasing.Pricing = sku;
                }
            }
            OnProductInformationRequestSucceeded();

            if (m_shouldRestorePurchases)
            {
                RestorePurchases();
            }
        }

        /// <summary>
        /// Only purchases whose identifier maps to a catalogue product go through the succeeded
        /// path, including verification. The restore is marked finished after the loop whether or
        /// not any purchase matched.
        /// </summary>
        void OnIapPurchaseInfoReceived(IList<AndroidPurchase> purchases)
        {
            Log.Debug("IAPManager: Purchase info received for {0} purchases", purchases.Count);
            foreach (AndroidPurchase androidPurchase in purchases)
            {
                var product = Catalogue.GetProductFromPurchaseProductIdentifier(androidPurchase.ProductId);
                if (product != null)
                {
                    OnPurchaseSucceeded(androidPurchase);
                }
            }

            m_restoringPurchases = false;
            OnRestorePurchasesFinished();
        }

        void OnProductInfoRequestFailed(string error)
        {
            OnProductInformationRequestFailed(error);
        }

        /// <summary>
        /// A verification failure still calls FinishTransaction, so a consumable product is
        /// consumed even though the purchase was reported as failed.
        /// </summary>
        void OnPurchaseSucceeded(AndroidPurchase purchase)
        {
            Transaction transaction = TransactionForAndroidPurchase(purchase);

            if (transaction.Product != null)
            {
                //Call into native code to verify the purchase
                if (Catalogue.VerifyPurchases)
                {
                    // Checks the purchase JSON and signature against the key given to the
                    // constructor.
                    var verfied = m_storeObject.Call<bool>("Verify", purchase.Json, purchase.Signature, storeKey);
                    //Finish transaction..
                    if (verfied)
                    {
                        OnPurchaseSucceeded(transaction);
                    }
                    else
                    {
                        OnPurchaseFailed("Purchase failed to verify");
                        FinishTransaction(transaction);
                    }
                }
                else
                {
                    OnPurchaseSucceeded(transaction);
                }
            }
            else
            {
                // Product is null here, so FinishTransaction takes its non-consumable branch and
                // calls OnPurchaseFinished directly.
                Log.Error("IAPManager: Purchase succeeded but product " + purchase.ProductId + " not found in dictionary!");
                OnPurchaseFailed("Purchase succeeded but product " + purchase.ProductId + " not found in dictionary!");
                FinishTransaction(transaction);
            }
        }

        void OnConsumePurchaseSucceeded(Transaction transaction)
        {
            OnPurchaseFinished(transaction);
        }

        void OnConsumePurchaseFailed(string error)
        {
            Log.Error("IAPManager: Consume purchase Failed! error: " + error);
        }

        void OnPurchaseAwaitingVerification(string purchaseData, string signature)
        {
            Log.Debug("MelriLor Store: Purchase awaiting verification for purchase " + purchaseData);
        }

        void OnIapPurchaseInfoFailed(string message)
        {
            Log.Error("IAPManager: Query Purchase Failed! error: " + message);
            OnRestorePurchasesFailed(message);
        }
        #endregion


        #region Utilities
        /// <summary>
        /// The purchase JSON fills both the purchase data and the receipt, and the order ID becomes
        /// the transaction ID.
        /// </summary>
        Transaction TransactionForAndroidPurchase(AndroidPurchase purchase)
        {
            Transaction transaction = new AndroidTransaction.AndroidBuilder()
                .SetSignature(purchase.Signature)
                .SetPurchaseData(purchase.Json)
                .SetPurchaseToken(purchase.PurchaseToken)
                .SetProduct(Catalogue.GetProductFromPurchaseProductIdentifier(purchase.ProductId))
                .SetTransactionId(purchase.OrderId)
                .SetReceipt(purchase.Json)
                .SetProductIdentifier(purchase.ProductId)
                .SetBundleName(Catalogue.GetBundleNameFromPurchaseProductIdentifier(purchase.ProductId))
                .Build();

            return transaction;
        }
        #endregion
    }
}
