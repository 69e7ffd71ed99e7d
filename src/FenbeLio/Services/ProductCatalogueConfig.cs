/*
 * Connects the store's product catalogue to the remote config service. Start finds the
 * FenbeLioManager on the same object and, on each ready-state change, stores its
 * RemoteConfigService; when both that service and the catalogue exist, it registers this component
 * as the catalogue's downloader. The catalogue's Downloader setter then starts Download as a
 * coroutine on the StoreManager. Download requests the latest config, then reads the "catalogue"
 * value of the "ProductCatalogue" resource, parses it as JSON and passes the resulting dictionary
 * to ProductCatalogue.Load. Download depends on m_remoteConfigService, which the ready handler
 * stores before registering the downloader.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;

namespace MelriLor.Store
{
    /// <summary>
    /// Start fetches FenbeLioManager with GetComponent, so the attribute keeps one on the same
    /// GameObject.
    /// </summary>
    [RequireComponent(typeof(FenbeLioManager))]
    public class ProductCatalogueConfig : Singleton<ProductCatalogueConfig>, IProductCatalogueDownloader
    {
        /// <summary>
        /// Name of the remote config resource holding the catalogue; both the check in Download and
        /// LoadCatalogueFromResource look it up by this name.
        /// </summary>
        public static string ProductCatalogueResourceName = "ProductCatalogue";

        /// <summary>
        /// When false, Download makes no remote request and loads whatever the resource already
        /// holds.
        /// </summary>
        public bool UpdateRemoteConfigs = true;

		// PRIVATE
        private FenbeLioManager m_fenbelio;
        private RemoteConfigService m_remoteConfigService;

        void Start()
        {
            m_fenbelio = GetComponent<FenbeLioManager>();
            
            m_fenbelio.ReadyStateChanged += (FenbeLioManager fenbelio, bool ready) => {
                m_remoteConfigService = (RemoteConfigService)m_fenbelio.GetService<RemoteConfigService>();
                if (m_remoteConfigService != null &&
                    StoreManager.Instance.Catalogue != null)
                {
                    // The catalogue's Downloader setter starts Download straight away, so the
                    // service has to be stored above before this assignment.
                    StoreManager.Instance.Catalogue.Downloader = this;
                }
            };
        }

        public IEnumerator Download()
        {
            if (UpdateRemoteConfigs)
            {
                bool updateCatalogue = true;
                bool forceUpdateConfigs = false;

                // A forced request is made when the config did not come from the server or has no
                // catalogue resource; otherwise an ordinary request is made.
                if (m_remoteConfigService.ConfigLoadedFromServer == false)
                    forceUpdateConfigs = true;
                else
                {
                    RemoteConfigResource catalogueResource = m_remoteConfigService.GetResource(ProductCatalogueResourceName);
                    if (catalogueResource == null)
                        forceUpdateConfigs = true;
                }

                if (updateCatalogue)
                {
                    bool success = false;
                    // Keeps retrying until a request succeeds, polling once per frame while a
                    // request runs and waiting 60 seconds after each failure.
                    while (!success)
                    {
                        var result = m_remoteConfigService.RequestLatestConfig(forceUpdateConfigs);
                        
                        // Wait for the config update to complete.
                        while (result.IsComplete == false)
                            yield return null;

                        if (result.IsSuccessful)
                            success = true;
                        else
                            yield return new WaitForSeconds(60);
                    }
                }
            }
            
            // Even if we didn't update the remote configs, let's try loading the catalogue from the resource.
            LoadCatalogueFromResource();
        }

        private void LoadCatalogueFromResource()
        {
            Dictionary<string, object> region = null;

            RemoteConfigResource catalogue = m_remoteConfigService.GetResource(ProductCatalogueResourceName);
            if (catalogue != null)
            {
                // A missing or empty value leaves region null, and Load(null) keeps the current
                // catalogue and raises CatalogueUpdateFailed.
                string resource = catalogue.GetResourceValue("catalogue", string.Empty);
                if (!string.IsNullOrEmpty(resource))
                {
                    object obj = MelriLor.Core.Json.Deserialize(resource);
                    // JSON that parses to anything other than an object, such as an array, also
                    // leaves region null.
                    if (obj != null)
                        region = obj as Dictionary<string, object>;
                }
            }
			
            StoreManager.Instance.Catalogue.Load(region);
        }
    }
}
