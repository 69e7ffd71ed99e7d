namespace MelriLor.Store
{
    /// <summary>
    /// The platform stores that sell the catalogue's products.
    /// </summary>
    public enum StoreType
    {
        GooglePlay,
        iTunesConnect,
        Amazon,

        /// <summary>Apple's App Store, which iTunes Connect's identifiers name.</summary>
        AppStore = iTunesConnect
    }
}
