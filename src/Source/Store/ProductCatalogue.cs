/*
 * Holds the store's products and sales and rebuilds them from a catalogue dictionary. Start
 * subscribes to pause and network events, seeds products from stored entries whose keys begin with
 * "st:p:", initialises every product and, when online, starts a download through UpdateCatalogue.
 * ProductCatalogueConfig's Download ends by calling Load. Load clears m_updatingCatalogue, merges
 * the product definitions into Products, replaces Sales and raises CatalogueUpdated or
 * CatalogueUpdateFailed. m_updatingCatalogue and m_loaded together stop UpdateCatalogue from
 * starting a second download while one is running or after a load has succeeded.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.FenbeLio.Services;

namespace MelriLor.Store
{
	/// <summary>
	/// A single source of truth for available products and stores.
	/// </summary>
	public class ProductCatalogue : ScriptableObject
	{
		/// <summary>
		/// Key for the persisted VerifyPurchases flag; Load writes it, LoadCatalogue reads it and
		/// RestoreDefaults removes it.
		/// </summary>
		static string VerifyPurchaseKey = "st:vp";
		/// <summary>
		/// Format version. Export writes it, and Load accepts a definition with this version, with
		/// version 1 while this is 2, or with no version key.
		/// </summary>
		public static int Version = 2;

		/// <summary>
		/// Where the catalogue's current contents came from.
		/// </summary>
		public enum CatalogueState
		{
			Defaults,
			Cached,
			OutOfDate,
			Latest
		}

		/// <summary>
		/// Where the catalogue's current contents came from.
		/// </summary>
		public CatalogueState State = CatalogueState.Defaults;

		private IProductCatalogueDownloader m_downloader;
		/// <summary>
		/// Setting a non-null downloader starts its Download on the StoreManager straight away, so
		/// each such assignment starts another download; setting null only clears it.
		/// </summary>
		public IProductCatalogueDownloader Downloader
		{
			get
			{
				return m_downloader;
			}
			set
			{
				m_downloader = value;
				if (m_downloader != null)
					MelriLor.Core.Singleton<StoreManager>.Instance.StartCoroutine(m_downloader.Download());
			}
		}
		public List<StoreProduct> Products = new List<StoreProduct>();

		/// <summary>
		/// The sales that the latest catalogue runs: each sells its products' purchasing of the sale's name
		/// until it expires.
		/// </summary>
		public List<SaleInformation> Sales = new List<SaleInformation>();
		public bool VerifyPurchases = true;

		public event System.Action CatalogueUpdated;
		public event System.Action CatalogueUpdateFailed;

		/// <summary>
		/// Set only by UpdateCatalogue when it starts a download, and cleared at the start of Load.
		/// </summary>
		private bool m_updatingCatalogue = false;
		/// <summary>
		/// Set by a successful Load; UpdateCatalogue starts no download while it is true unless
		/// called with forceUpdate.
		/// </summary>
		private bool m_loaded = false;

		void OnDisable()
		{
			this.State = CatalogueState.Defaults;
		}

		void OnEnable()
		{
		}

		public void Start()
		{
			Application.ApplicationPaused += OnApplicationPaused;
			MelriLor.Core.NetworkState.NetworkStateChanged += OnNetworkStateChanged;

			// Stored products are created and constructed before Initialise runs on every product
			// in the list.
			this.LoadCatalogue();
			for (int i = 0; i < Products.Count; ++i)
				Products[i].Initialise();

			MelriLor.Core.Log.Debug("ProductCatalogue: Loaded");

			if (NetworkState.CurrentState == NetworkState.Status.Online)
				this.UpdateCatalogue();
				
			// Because only UpdateCatalogue sets m_updatingCatalogue, failure is raised whenever
			// that call started nothing, e.g. when offline or with no downloader set yet.
			if (!m_updatingCatalogue && this.CatalogueUpdateFailed != null)
				this.CatalogueUpdateFailed();
		}

		/// <summary>
		/// forceUpdate clears m_loaded so a loaded catalogue can download again, but it never
		/// starts a second download while one is marked as running.
		/// </summary>
		public void UpdateCatalogue(bool forceUpdate = false)
		{
            if (forceUpdate)
                m_loaded = false;

            if (!m_updatingCatalogue && !m_loaded && Downloader != null)
			{
                MelriLor.Core.Singleton<StoreManager>.Instance.StartCoroutine(Downloader.Download());
				m_updatingCatalogue = true;
			}
		}
		
		void OnApplicationPaused (bool paused)
        {            
        }
		void OnNetworkStateChanged(NetworkState.Status status)
		{
		}

		/// <summary>
		/// Find a product in the catalogue. Returns null if there's no such
		/// product in the catalogue.
		/// </summary>
		/// <param name="productIdentifier">The identifier of the product to find.</param>
		public StoreProduct this[string productIdentifier]
		{
			get
			{
				// Linear search in list order; null entries are skipped and the first matching
				// identifier wins.
				foreach (StoreProduct product in Products)
				{
                    if (product != null && product.Identifier == productIdentifier)
                        return product;
                }
				return null;
			}
			private set {}
		}

		/// <summary>
		/// Find a product in the catalogue by its position.
		/// </summary>
		/// <param name="index">The item in the catalogue to find.</param>
		public StoreProduct this[int index]
		{
			get
			{
				// An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the list.
				return Products[index];
			}
			private set {}
		}

		/// <summary>
		/// Finds the identifier specified.
		/// 
        /// StoreManager uses purchase product identifiers to register transactions
        /// it returns a bundle name so we can use this to reward the server.
        /// 
        /// !!! WARNING !!!
        /// This doesn't look robust.
		/// </summary>
		public string GetBundleNameFromPurchaseProductIdentifier(string productIdentifier)
		{
			// Scans products in list order and, inside each, its purchasing entries; the first
			// entry with a matching ProductIdentifier supplies the name.
			foreach (StoreProduct product in Products)
			{
				foreach (Purchasing purchasing in product.ProductPurchasing)
				{
					if (purchasing.ProductIdentifier == productIdentifier)
						return purchasing.Name;
				}
			}
			
			return null;
		}
        
        /// <summary>
        /// The same scan as the bundle-name lookup, but it returns the product that owns the entry;
        /// AndroidStoreInterface uses it to attach a product to a consumed purchase.
        /// </summary>
        public StoreProduct GetProductFromPurchaseProductIdentifier(string productIdentifier)
        {
            foreach (StoreProduct product in Products)
            {
                foreach (Purchasing purchasing in product.ProductPurchasing)
                {
                    if (purchasing.ProductIdentifier == productIdentifier)
                        return product;
                }
            }
            
            return null;
        }        

		public bool ContainsProduct(string identifier)
		{
			return false;
		}

		/// <summary>
		/// Linear search by Identifier, skipping null entries; on a miss it sets product to null
		/// and returns false, and Load uses that result to choose between reusing and creating a
		/// product.
		/// </summary>
		public bool TryGetProduct(string identifier, out StoreProduct product)
		{
			foreach (StoreProduct prod in Products)
			{
				if (prod != null && prod.Identifier == identifier)
				{
					product = prod;
					return true;
				}
			}
			product = null;
			return false;
		}

		/// <summary>
		/// Returns a list of the purchasing identifiers of all the products.
		/// </summary>
		public List<Purchasing> StoreIdentifiers
		{
			get
			{
				// A new list is built on each get, so a product with two purchasing entries adds
				// two items and callers can change the result freely.
				List<Purchasing> identifiers = new List<Purchasing>();
				foreach (StoreProduct product in Products)
				{
					if (product != null)
						identifiers.AddRange(product.ProductPurchasing);
				}
				return identifiers;
			}
		}
		
		/// <summary>
		/// Removes every stored key starting with "st:p:" plus the verify flag; the in-memory
		/// Products and VerifyPurchases are left as they are.
		/// </summary>
		public void RestoreDefaults()
		{
			ICollection<string> keys = KeyValueStorage.GetKeySpace().Keys;
			foreach (string key in keys)
			{
				if (key.StartsWith("st:p:"))
					KeyValueStorage.Remove(key);
			}
			
			KeyValueStorage.Remove (VerifyPurchaseKey);
			this.State = CatalogueState.Defaults;
		}

		public Dictionary<string, object> Export()
		{
			// Builds the shape Load reads: one Save dictionary per product, plus verifyPurchases
			// and version; Sales are not written.
			Dictionary<string, object> export = new Dictionary<string, object>();
			List<object> products = new List<object>();

			foreach (StoreProduct product in Products)
			{
				Dictionary<string, object> info = product.Save();
				products.Add(info);
			}

            export["verifyPurchases"] = VerifyPurchases;
			export["products"] = products;
			export["version"] = Version;

			return export;
		}

		public bool Load(IDictionary<string, object> catalogueDefinition)
		{
			// Cleared before any check, so every outcome, including the early failures below, lets
			// UpdateCatalogue start another download.
			m_updatingCatalogue = false;

			// If no catalogue has been sent, keep the existing catalogue.
			if (catalogueDefinition == null)
			{
				MelriLor.Core.Log.Debug("ProductCatalogue: load failed, no catalgue definition");
				if (this.CatalogueUpdateFailed != null)
					this.CatalogueUpdateFailed();
				return false;
			}
			
			object versionObj;
			int version = -1;
            if (catalogueDefinition.TryGetValue("version", out versionObj))
			{
				// The value must be a boxed long: the inner cast unboxes it before narrowing to
				// int, and any other boxed type throws InvalidCastException.
				version = (int)(long)versionObj;
				if (version != Version)
				{
                    // A version 1 definition is read with the same code as version 2; any other
                    // mismatch is rejected.
                    if (version == 1 && Version == 2)
                    {
                        MelriLor.Core.Log.Debug("ProductCatalogue: version mismatch 1-2 upgrading");
                    }
                    else
                    {
                        MelriLor.Core.Log.Debug("ProductCatalogue: load failed, version mismatch - catalogue ignored");
                        if (this.CatalogueUpdateFailed != null)
                            this.CatalogueUpdateFailed ();

                        return false;
                    }
				}
			}

			// Disable all and then let the products turn on during the load.
			// If they're not loaded they get removed after the load.
			foreach (StoreProduct product in Products)
				product.Enabled = false;

            if (catalogueDefinition.ContainsKey("verifyPurchases"))
            {
                // The value must be a boxed bool or the cast throws; it is persisted only when it
                // differs from the current flag.
                bool verify = (bool)catalogueDefinition["verifyPurchases"];
                if (this.VerifyPurchases != verify)
                {
                    this.VerifyPurchases = verify;
                    KeyValueStorage.SetValue(VerifyPurchaseKey, this.VerifyPurchases);
                }
            }

            // If no products have been sent, keep the existing products.
			if (!catalogueDefinition.ContainsKey("products"))
			{
				// Returning here, or at the next check, leaves every product disabled by the loop
				// above.
				MelriLor.Core.Log.Debug("ProductCatalogue: cant find products");
				if (this.CatalogueUpdateFailed != null)
					this.CatalogueUpdateFailed();

				return false;
			}

			// A products value that is not a List<object> fails here rather than at the key check.
			List<object> productDefinitions = catalogueDefinition["products"] as List<object>;
			if (productDefinitions == null)
			{
				MelriLor.Core.Log.Debug("ProductCatalogue: load failed, productDefinitions is not returning the correct object");
				if (this.CatalogueUpdateFailed != null)
					this.CatalogueUpdateFailed();

				return false;
			}

			// Fix up the cached store products for SKUs we know.
			foreach (object prodKey in productDefinitions)
			{
				// Entries that are not objects or have no identifier are skipped without any
				// report.
				Dictionary<string, object> productDef = prodKey as Dictionary<string, object>;
				if (productDef == null)
					continue;

				// Is this one of our products?
				object identifierObj;
				if (!productDef.TryGetValue("identifier", out identifierObj))
					continue;

                string identifier = identifierObj as string;
                object classObj = null;
                // class names the StoreProduct subclass to create, with the base type as the
                // default. An existing product whose runtime type name differs is replaced by a
                // fresh instance of the named class.
                string storeClass = "StoreProduct";
                if (productDef.TryGetValue("class", out classObj))
                    storeClass = classObj as string;
                
                StoreProduct product = null;
				TryGetProduct(identifier, out product);
				if (product == null)
				{
					// An unknown class name, or a class that is not a StoreProduct, gives null,
					// and that definition is skipped.
					product = ScriptableObject.CreateInstance(storeClass) as StoreProduct;
					if (product == null)
						continue;
					product.Construct (identifier);
					Products.Add (product);
				}
                else if (product.GetType().Name != storeClass)
                {
                    StoreProduct newProduct = ScriptableObject.CreateInstance(storeClass) as StoreProduct;
                    if (newProduct == null)
                        continue;
                    
                    newProduct.Construct(identifier);
                    Products.Add (newProduct);
                    // The replacement is appended and the old instance removed, so the product
                    // moves to the end of Products.
                    Products.Remove (product);
                    product = newProduct;
                }
                
                // A product whose own Load rejects its definition is removed from the list.
                // Products missing from the definition stay in the list but disabled.
                if (product.Load (productDef))
                {
                    product.Enabled = true;
                }
                else
                {
                    Products.Remove(product);
                }
            }
            
            // Sales are rebuilt from nothing on each successful load. A missing or non-list
            // "sales" value leaves no sales, and entries that LoadSale rejects are dropped.
            List<SaleInformation> sales = new List<SaleInformation>();
            object salesObj;
            if (catalogueDefinition.TryGetValue("sales", out salesObj) && salesObj is List<object>)
            {
                foreach (object saleObj in (List<object>)salesObj)
                {
                    SaleInformation sale = LoadSale(saleObj as IDictionary<string, object>);
                    if (sale != null)
                        sales.Add(sale);
                }
            }
            this.Sales = sales;

            // Writes pending key-value changes, such as the verify flag set above, before success
            // is reported.
            KeyValueStorage.Flush();
            
            this.State = CatalogueState.Latest;
			MelriLor.Core.Log.Debug("ProductCatalogue: Updated");
			
			m_loaded = true;
						
			if (this.CatalogueUpdated != null)
				this.CatalogueUpdated();
				
			return true;
		}

		/// <summary>
		/// Reads a sale: {"name", "priority", "expires" (seconds since 1970), "products": [identifiers],
		/// "payload": {"name", "data"}, "data"}. Null when it has no name.
		/// </summary>
		private static SaleInformation LoadSale(IDictionary<string, object> saleDef)
		{
			SaleInformation sale = new SaleInformation();
			if (!MelriLor.FenbeLio.Helpers.TryGetTypedValue(saleDef, "name", out sale.Name) || string.IsNullOrEmpty(sale.Name))
				return null;

			long expires;
			// priority and expires default to 0 when missing.
			MelriLor.FenbeLio.Helpers.TryGetNumericValue(saleDef, "priority", 0L, out sale.Priority);
			MelriLor.FenbeLio.Helpers.TryGetNumericValue(saleDef, "expires", 0L, out expires);
			// expires counts seconds in UTC from the Unix epoch; e.g. 3600 is one hour after it,
			// and a missing value gives the epoch itself.
			sale.Expires = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddSeconds(expires);

			List<object> products;
			if (MelriLor.FenbeLio.Helpers.TryGetTypedValue(saleDef, "products", out products))
			{
				foreach (object product in products)
				{
					// Entries in products that are not strings are ignored.
					if (product is string)
						sale.ProductsIdentifiers.Add((string)product);
				}
			}

			IDictionary<string, object> payload;
			// Payload is created only when a payload object is present; otherwise it stays null,
			// and inside it name and data are each filled only when present.
			if (MelriLor.FenbeLio.Helpers.TryGetTypedValue(saleDef, "payload", out payload))
			{
				sale.Payload = new PayloadDescription();
				MelriLor.FenbeLio.Helpers.TryGetTypedValue(payload, "name", out sale.Payload.Name);
				MelriLor.FenbeLio.Helpers.TryGetTypedValue(payload, "data", out sale.Payload.Data);
			}

			MelriLor.FenbeLio.Helpers.TryGetTypedValue(saleDef, "data", out sale.Data);
			return sale;
		}

		/// <summary>
		/// Rebuilds products from storage. Each "st:p:" value that is a dictionary with an
		/// identifier gets a product, reused by identifier or created as a base StoreProduct, and
		/// Construct is called on it either way.
		/// </summary>
		private void LoadCatalogue()
		{
            MelriLor.Core.Collections.ReadOnlyDictionary<string, KeyValue> cache = KeyValueStorage.GetKeySpace();
            ICollection<string> keys = cache.Keys;
            foreach (string key in keys)
		    {
                KeyValue value;
				if (key.StartsWith("st:p:") && cache.TryGetValue(key, out value))
                {
                    DictionaryValue v = value as DictionaryValue;
                    if (v == null)
                        continue;
                    
                    Value valueId;
                    if (!v.TryGetValue(StoreProduct.IdentifierKey, out valueId))
                        continue;
              
                    string productIdentifier = valueId.ToString();
					StoreProduct product = Products.Find(x => x.Identifier == productIdentifier);
					if (product == null)
					{
				        string storeClass = "StoreProduct";
						product = ScriptableObject.CreateInstance(storeClass) as StoreProduct;
						Products.Add (product);
					}
					product.Construct(productIdentifier);
				}
			}

			// A stored flag overrides the asset's value; the current value is the fallback when
			// none is stored.
			this.VerifyPurchases = (bool) KeyValueStorage.GetValue(VerifyPurchaseKey, this.VerifyPurchases);
			this.State = CatalogueState.Cached;
		}
	}
}
