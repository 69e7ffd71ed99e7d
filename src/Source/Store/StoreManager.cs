using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using MelriLor.Core;
using MelriLor.Store.IAP;

namespace MelriLor.Store
{
    /// <summary>
    /// The store: it holds the product catalogue and the platform store's IAPManager, asks the platform
    /// for the products' prices once billing is ready, buys a product, and keeps each purchase that the
    /// platform reported until it has been processed (ProcessTransaction) and finished. Purchases the
    /// platform still holds from an earlier session (paid, never finished) are taken up again at start.
    /// </summary>
    public class StoreManager : Singleton<StoreManager>
    {
        #region Inspector fields
        /// <summary>The app's Google Play licence key, which a purchase's signature is checked against.</summary>
        [SerializeField] private string m_androidStoreKey = string.Empty;

        /// <summary>The shipped catalogue; the Resources asset ProductCatalogue when none is set.</summary>
        [SerializeField] private ProductCatalogue m_catalogue;

        /// <summary>How long to wait for the platform's billing to answer, in seconds.</summary>
        [SerializeField] private float m_storeReadyTimeout = 30f;
        #endregion

        #region Events
        /// <summary>The platform store gave the products' prices.</summary>
        public event Action ProductsUpdated;

        /// <summary>The platform store reported a paid purchase.</summary>
        public event Action<Transaction> PurchaseSucceeded;

        /// <summary>A purchase did not go through (cancelled, not paid, store unavailable).</summary>
        public event Action<string> PurchaseFailed;

        /// <summary>A purchase was processed and the platform store has finished it.</summary>
        public event Action<Transaction> PurchaseFinished;

        public event Action RestorePurchasesFinished;
        public event Action<string> RestorePurchasesFailed;
        #endregion

        #region State
        private IAPManager m_iap;
        private bool m_initialised;
        private bool m_started;
        private bool m_productInfoReceived;
        private bool m_purchaseInProgress;
        private readonly List<Transaction> m_pendingTransactions = new List<Transaction>();
        #endregion

        #region Properties
        /// <summary>The platform store this build sells through.</summary>
        public static StoreType Store
        {
            get
            {
#if UNITY_IPHONE || UNITY_IOS
                return StoreType.iTunesConnect;
#else
                return StoreType.GooglePlay;
#endif
            }
        }

        public ProductCatalogue Catalogue
        {
            get
            {
                EnsureInitialised();
                return m_catalogue;
            }
        }

        /// <summary>The platform store's purchasing.</summary>
        public IAPManager IAP
        {
            get
            {
                EnsureInitialised();
                return m_iap;
            }
        }

        /// <summary>Whether the platform's billing is available, so a product can be bought.</summary>
        public bool StoreReady
        {
            get { return m_iap != null && m_iap.StoreReady; }
        }

        /// <summary>Whether the products' prices have come from the platform store.</summary>
        public bool ProductInfoReceived
        {
            get { return m_productInfoReceived; }
        }

        /// <summary>Whether a purchase waits for the platform store's answer.</summary>
        public bool PurchaseInProgress
        {
            get { return m_purchaseInProgress; }
        }

        /// <summary>Purchases that were paid and are not finished yet.</summary>
        public IList<Transaction> PendingTransactions
        {
            get { return m_pendingTransactions.AsReadOnly(); }
        }
        #endregion

        #region Unity callbacks
        void Start()
        {
            EnsureInitialised();
            if (m_started)
            {
                return;
            }
            m_started = true;

            m_catalogue.Start();
            m_iap.Init();
            StartCoroutine(RequestProductInfoWhenReady());
        }

        /// <summary>
        /// Stops hearing the platform store and the catalogue, which outlive the store (the plugin's answers
        /// and the catalogue asset are the app's), so that a store made after it is the only one answered.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (!m_initialised)
            {
                return;
            }

            m_catalogue.CatalogueUpdated -= OnCatalogueUpdated;
            m_catalogue.CatalogueUpdateFailed -= OnCatalogueUpdateFailed;
            m_iap.ProductInformationRequestSucceeded -= OnProductInformationRequestSucceeded;
            m_iap.ProductInformationRequestFailed -= OnProductInformationRequestFailed;
            m_iap.PurchaseSucceeded -= HandlePurchaseSucceeded;
            m_iap.PurchaseFailed -= HandlePurchaseFailed;
            m_iap.PurchaseFinished -= HandlePurchaseFinished;
            m_iap.RestorePurchasesFinished -= HandleRestorePurchasesFinished;
            m_iap.RestorePurchasesFailed -= HandleRestorePurchasesFailed;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Buys the product through the platform store. The answer comes with PurchaseSucceeded or
        /// PurchaseFailed. Returns false when the purchase could not start.
        /// </summary>
        public virtual bool PurchaseProduct(StoreProduct product)
        {
            EnsureInitialised();

            if (product == null)
            {
                HandlePurchaseFailed("No such product.");
                return false;
            }

            if (m_purchaseInProgress)
            {
                Log.Warning("StoreManager: a purchase is already in progress, {0} not bought", product.Identifier);
                return false;
            }

            Purchasing purchasing = product.PurchaseInformation;
            if (purchasing == null || string.IsNullOrEmpty(purchasing.ProductIdentifier))
            {
                HandlePurchaseFailed("Product " + product.Identifier + " is not sold on this store.");
                return false;
            }

            if (!StoreReady)
            {
                HandlePurchaseFailed("Store is currently unavailable.");
                return false;
            }

            Log.Debug("StoreManager: purchasing {0} ({1})", product.Identifier, purchasing.ProductIdentifier);
            m_purchaseInProgress = true;
            if (!m_iap.PurchaseProduct(product, purchasing))
            {
                m_purchaseInProgress = false;
                return false;
            }
            return true;
        }

        /// <summary>Asks the platform store for every purchase it holds for the account.</summary>
        public void RestorePurchases()
        {
            EnsureInitialised();
            m_iap.RestorePurchases();
        }

        /// <summary>Asks the platform store for the products' prices again.</summary>
        public void RefreshProductInfo()
        {
            EnsureInitialised();
            if (StoreReady)
            {
                m_iap.RequestInfoForProducts();
            }
        }

        /// <summary>Tells the platform store that the purchase has been processed (a consumable is consumed).</summary>
        public void FinishTransaction(Transaction transaction)
        {
            if (transaction == null)
            {
                return;
            }

            EnsureInitialised();
            m_iap.FinishTransaction(transaction);
        }
        #endregion

        #region Processing
        /// <summary>
        /// Processes a paid purchase. The store alone has nobody to reward, so it finishes the purchase
        /// at once; a game's store rewards it first (and finishes it then).
        /// </summary>
        protected virtual void ProcessTransaction(Transaction transaction)
        {
            FinishTransaction(transaction);
        }

        /// <summary>A purchase did not go through; a game's store tells its screens.</summary>
        protected virtual void OnPurchaseFailed(string error)
        {
        }

        /// <summary>
        /// Gives up processing a purchase for now without finishing it: the platform store keeps it, and
        /// the next restore reports it again.
        /// </summary>
        protected void ReleaseTransaction(Transaction transaction)
        {
            m_pendingTransactions.RemoveAll(t => IsSameTransaction(t, transaction));
        }
        #endregion

        #region Initialisation
        private void EnsureInitialised()
        {
            if (m_initialised)
            {
                return;
            }
            m_initialised = true;

            if (m_catalogue == null)
            {
                m_catalogue = Resources.Load<ProductCatalogue>(ProductCatalogueConfig.ProductCatalogueResourceName);
            }
            if (m_catalogue == null)
            {
                m_catalogue = ScriptableObject.CreateInstance<ProductCatalogue>();
            }

            m_catalogue.CatalogueUpdated += OnCatalogueUpdated;
            m_catalogue.CatalogueUpdateFailed += OnCatalogueUpdateFailed;

#if UNITY_ANDROID
            m_iap = new IAPManager_AndroidNative(m_catalogue, m_androidStoreKey);
#elif UNITY_IPHONE
            m_iap = new IAPManager_iOS(m_catalogue);
#else
            m_iap = new IAPManager_Stub(m_catalogue);
#endif

            m_iap.ProductInformationRequestSucceeded += OnProductInformationRequestSucceeded;
            m_iap.ProductInformationRequestFailed += OnProductInformationRequestFailed;
            m_iap.PurchaseSucceeded += HandlePurchaseSucceeded;
            m_iap.PurchaseFailed += HandlePurchaseFailed;
            m_iap.PurchaseFinished += HandlePurchaseFinished;
            m_iap.RestorePurchasesFinished += HandleRestorePurchasesFinished;
            m_iap.RestorePurchasesFailed += HandleRestorePurchasesFailed;
        }

        /// <summary>
        /// Waits for the platform's billing, then asks for the prices and for the purchases that an
        /// earlier session left unfinished.
        /// </summary>
        private IEnumerator RequestProductInfoWhenReady()
        {
            float timeout = Time.realtimeSinceStartup + m_storeReadyTimeout;
            while (!StoreReady && Time.realtimeSinceStartup < timeout)
            {
                yield return null;
            }

            if (!StoreReady)
            {
                Log.Warning("StoreManager: the platform store is not available");
                yield break;
            }

            m_iap.RequestInfoForProducts();

            while (!m_productInfoReceived && Time.realtimeSinceStartup < timeout)
            {
                yield return null;
            }

            m_iap.RestorePurchases();
        }
        #endregion

        #region Receivers
        private void OnCatalogueUpdated()
        {
            // New products may have come: ask for their prices too.
            RefreshProductInfo();
        }

        private void OnCatalogueUpdateFailed()
        {
            Log.Debug("StoreManager: catalogue not updated, the cached one stays");
        }

        private void OnProductInformationRequestSucceeded()
        {
            m_productInfoReceived = true;
            if (ProductsUpdated != null)
            {
                ProductsUpdated();
            }
        }

        private void OnProductInformationRequestFailed(string error)
        {
            Log.Warning("StoreManager: product information request failed: {0}", error);
        }

        private void HandlePurchaseSucceeded(Transaction transaction)
        {
            m_purchaseInProgress = false;

            if (m_pendingTransactions.Exists(t => IsSameTransaction(t, transaction)))
            {
                // Already being processed (a restore reports it again).
                return;
            }

            Log.Debug("StoreManager: purchase succeeded {0}", transaction);
            m_pendingTransactions.Add(transaction);

            if (PurchaseSucceeded != null)
            {
                PurchaseSucceeded(transaction);
            }

            ProcessTransaction(transaction);
        }

        private void HandlePurchaseFailed(string error)
        {
            m_purchaseInProgress = false;
            Log.Debug("StoreManager: purchase failed: {0}", error);

            if (PurchaseFailed != null)
            {
                PurchaseFailed(error);
            }

            OnPurchaseFailed(error);
        }

        private void HandlePurchaseFinished(Transaction transaction)
        {
            m_pendingTransactions.RemoveAll(t => IsSameTransaction(t, transaction));

            if (PurchaseFinished != null)
            {
                PurchaseFinished(transaction);
            }
        }

        private void HandleRestorePurchasesFinished()
        {
            if (RestorePurchasesFinished != null)
            {
                RestorePurchasesFinished();
            }
        }

        private void HandleRestorePurchasesFailed(string error)
        {
            if (RestorePurchasesFailed != null)
            {
                RestorePurchasesFailed(error);
            }
        }

        private static bool IsSameTransaction(Transaction a, Transaction b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (string.IsNullOrEmpty(a.TransactionId) || string.IsNullOrEmpty(b.TransactionId))
            {
                return false;
            }

            return a.TransactionId == b.TransactionId && a.ProductIdentifier == b.ProductIdentifier;
        }
        #endregion
    }
}
