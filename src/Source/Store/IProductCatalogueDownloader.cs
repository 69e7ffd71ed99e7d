using System.Collections;

namespace MelriLor.Store
{
    /// <summary>
    /// Fetches the latest product catalogue and hands it to the catalogue (ProductCatalogue.Load).
    /// The catalogue runs Download as a coroutine on the StoreManager.
    /// </summary>
    public interface IProductCatalogueDownloader
    {
        IEnumerator Download();
    }
}
