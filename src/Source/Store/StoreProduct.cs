using System;
using System.Collections.Generic;

using UnityEngine;

using MelriLor.Core;
using MelriLor.Core.Storage;

namespace MelriLor.Store
{
    /// <summary>
    /// One product of the catalogue: its identifier, what it is called, whether it is consumed on purchase
    /// or a subscription, and its purchasings (the identifiers that each platform store sells it under,
    /// e.g. a "regular" price and a sale's). A product's definition comes from the shipped catalogue asset
    /// or from the downloaded catalogue (Load), and is cached in KeyValueStorage so that the next start
    /// knows it before the download ends.
    /// </summary>
    public class StoreProduct : ScriptableObject
    {
        #region Keys
        /// <summary>Key of the product's identifier, in a definition and in its cache entry.</summary>
        public static readonly string IdentifierKey = "identifier";

        /// <summary>Prefix of the products' cache entries in KeyValueStorage.</summary>
        public static readonly string StorageKeyPrefix = "st:p:";

        /// <summary>The purchasing that is sold when the definition names none.</summary>
        public static readonly string RegularPurchasing = "regular";

        private const string DefinitionKey = "definition";
        private const string ClassKey = "class";
        private const string TitleKey = "title";
        private const string DescriptionKey = "description";
        private const string ConsumableKey = "consumable";
        private const string SubscriptionKey = "subscription";
        private const string FamilySharableKey = "family_sharable";
        private const string PurchasingKey = "purchasing";
        private const string PurchasingInUseKey = "purchasing_in_use";
        private const string PurchasingNameKey = "name";
        private const string GooglePlayKey = "google_play";
        private const string iTunesConnectKey = "itunes_connect";
        private const string AmazonKey = "amazon";
        #endregion

        #region Serialized fields
        [SerializeField] private string m_identifier;
        [SerializeField] private string m_title;
        [SerializeField] private string m_description;
        [SerializeField] private bool m_consumable = true;
        [SerializeField] private bool m_subscription;
        [SerializeField] private bool m_appStoreFamilySharable;
        [SerializeField] private List<Purchasing> m_purchasing = new List<Purchasing>();
        [SerializeField] private string m_purchasingInUse = RegularPurchasing;
        #endregion

        [NonSerialized] private bool m_enabled = true;

        #region Properties
        /// <summary>The catalogue's identifier of the product.</summary>
        public string Identifier { get { return m_identifier; } }

        /// <summary>Localisation key of the product's name.</summary>
        public string Title { get { return m_title; } }

        /// <summary>Localisation key of the product's description.</summary>
        public string Description { get { return m_description; } }

        /// <summary>Whether a purchase is used up when rewarded (and may be bought again).</summary>
        public bool Consumable { get { return m_consumable; } }

        /// <summary>Whether the product is a subscription.</summary>
        public bool Subscription { get { return m_subscription; } }

        /// <summary>Whether the App Store shares a purchase with the buyer's family.</summary>
        public bool AppStoreFamilySharable { get { return m_appStoreFamilySharable; } }

        /// <summary>Whether the latest catalogue still sells the product.</summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>Every purchasing of the product.</summary>
        public List<Purchasing> ProductPurchasing
        {
            get
            {
                if (m_purchasing == null)
                {
                    m_purchasing = new List<Purchasing>();
                }
                return m_purchasing;
            }
        }

        /// <summary>The purchasing that is sold now: the one the definition names, else the first.</summary>
        public Purchasing PurchaseInformation
        {
            get
            {
                List<Purchasing> purchasing = ProductPurchasing;
                if (purchasing.Count == 0)
                {
                    return null;
                }

                for (int i = 0; i < purchasing.Count; ++i)
                {
                    if (purchasing[i] != null && purchasing[i].Name == m_purchasingInUse)
                    {
                        return purchasing[i];
                    }
                }
                return purchasing[0];
            }
        }

        private string StorageKey { get { return StorageKeyPrefix + m_identifier; } }
        #endregion

        #region Public methods
        /// <summary>
        /// Makes this the product of that identifier, with its cached definition if there is one.
        /// </summary>
        public void Construct(string identifier)
        {
            m_identifier = identifier;
            name = identifier;

            DictionaryValue cached;
            Value definition;
            if (KeyValueStorage.TryGetKeyValue<DictionaryValue>(StorageKey, out cached) && cached.TryGetValue(DefinitionKey, out definition))
            {
                Dictionary<string, object> dict = JSON.Deserialise(definition.ToString()) as Dictionary<string, object>;
                if (dict != null)
                {
                    Read(dict);
                }
            }
        }

        /// <summary>
        /// Gets the product ready when the catalogue starts: the store's prices are asked for again.
        /// </summary>
        public void Initialise()
        {
            foreach (Purchasing purchasing in ProductPurchasing)
            {
                if (purchasing != null)
                {
                    purchasing.Pricing = null;
                }
            }

            if (string.IsNullOrEmpty(m_purchasingInUse))
            {
                m_purchasingInUse = RegularPurchasing;
            }
        }

        /// <summary>
        /// Takes the product's definition from a downloaded catalogue and caches it.
        /// Returns false when the definition cannot make a product that can be bought.
        /// </summary>
        public bool Load(IDictionary<string, object> definition)
        {
            if (definition == null)
            {
                return false;
            }

            object identifier;
            if (definition.TryGetValue(IdentifierKey, out identifier) && identifier as string != m_identifier)
            {
                Log.Warning("StoreProduct: definition of {0} given to product {1}", identifier, m_identifier);
                return false;
            }

            if (!Read(definition))
            {
                return false;
            }

            KeyValueStorage.SetDictionary(StorageKey, new List<KeyValuePair<string, Value>>
            {
                new KeyValuePair<string, Value>(IdentifierKey, Value.Create(m_identifier)),
                new KeyValuePair<string, Value>(DefinitionKey, Value.Create(JSON.Serialise(Save())))
            });
            return true;
        }

        /// <summary>The product's definition, in the catalogue's format.</summary>
        public Dictionary<string, object> Save()
        {
            Dictionary<string, object> definition = new Dictionary<string, object>();
            definition[IdentifierKey] = m_identifier;
            definition[ClassKey] = GetType().Name;
            definition[TitleKey] = m_title ?? string.Empty;
            definition[DescriptionKey] = m_description ?? string.Empty;
            definition[ConsumableKey] = m_consumable;
            definition[SubscriptionKey] = m_subscription;
            definition[FamilySharableKey] = m_appStoreFamilySharable;
            definition[PurchasingInUseKey] = m_purchasingInUse ?? RegularPurchasing;

            List<object> purchasingList = new List<object>();
            foreach (Purchasing purchasing in ProductPurchasing)
            {
                if (purchasing == null)
                {
                    continue;
                }

                Dictionary<string, object> entry = new Dictionary<string, object>();
                entry[PurchasingNameKey] = purchasing.Name;
                entry[GooglePlayKey] = purchasing.GooglePlay ?? string.Empty;
                entry[iTunesConnectKey] = purchasing.iTunesConnect ?? string.Empty;
                entry[AmazonKey] = purchasing.Amazon ?? string.Empty;
                purchasingList.Add(entry);
            }
            definition[PurchasingKey] = purchasingList;

            return definition;
        }

        public override string ToString()
        {
            return string.Format("[StoreProduct: {0}]", m_identifier);
        }
        #endregion

        #region Private methods
        private bool Read(IDictionary<string, object> definition)
        {
            List<object> purchasingDefinitions = null;
            object purchasingObj;
            if (definition.TryGetValue(PurchasingKey, out purchasingObj))
            {
                purchasingDefinitions = purchasingObj as List<object>;
            }

            if (purchasingDefinitions == null || purchasingDefinitions.Count == 0)
            {
                Log.Warning("StoreProduct: {0} has no purchasing, so it cannot be sold", m_identifier);
                return false;
            }

            List<Purchasing> purchasingList = new List<Purchasing>();
            foreach (object entryObj in purchasingDefinitions)
            {
                IDictionary<string, object> entry = entryObj as IDictionary<string, object>;
                if (entry == null)
                {
                    continue;
                }

                string purchasingName = GetString(entry, PurchasingNameKey, RegularPurchasing);
                Purchasing purchasing = new Purchasing(purchasingName);
                purchasing.GooglePlay = GetString(entry, GooglePlayKey, null);
                purchasing.iTunesConnect = GetString(entry, iTunesConnectKey, null);
                purchasing.Amazon = GetString(entry, AmazonKey, null);

                // A price the store already gave stays, as long as it is the same store product.
                Purchasing previous = m_purchasing != null ? m_purchasing.Find(p => p != null && p.Name == purchasingName) : null;
                if (previous != null && previous.ProductIdentifier == purchasing.ProductIdentifier)
                {
                    purchasing.Pricing = previous.Pricing;
                }

                purchasingList.Add(purchasing);
            }

            if (purchasingList.Count == 0)
            {
                return false;
            }

            m_purchasing = purchasingList;
            m_title = GetString(definition, TitleKey, m_title);
            m_description = GetString(definition, DescriptionKey, m_description);
            m_consumable = GetBool(definition, ConsumableKey, m_consumable);
            m_subscription = GetBool(definition, SubscriptionKey, m_subscription);
            m_appStoreFamilySharable = GetBool(definition, FamilySharableKey, m_appStoreFamilySharable);
            m_purchasingInUse = GetString(definition, PurchasingInUseKey, RegularPurchasing);
            return true;
        }

        private static string GetString(IDictionary<string, object> dict, string key, string defaultValue)
        {
            object value;
            if (dict.TryGetValue(key, out value) && value != null)
            {
                string text = value.ToString();
                return text.Length > 0 ? text : defaultValue;
            }
            return defaultValue;
        }

        private static bool GetBool(IDictionary<string, object> dict, string key, bool defaultValue)
        {
            object value;
            if (dict.TryGetValue(key, out value) && value != null)
            {
                if (value is bool)
                {
                    return (bool)value;
                }

                bool parsed;
                if (bool.TryParse(value.ToString(), out parsed))
                {
                    return parsed;
                }

                try
                {
                    return Convert.ToInt64(value) != 0;
                }
                catch (Exception)
                {
                }
            }
            return defaultValue;
        }
        #endregion
    }
}
