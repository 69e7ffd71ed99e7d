/*
 * An asset describing a live event's placement, colors, text keys and sprites for its tab, timer,
 * info panel and popup. Sprite fields hold asset paths, and the sprites come from an asset bundle
 * given to Initialise, which passes it down to every popup tab entry. Each image property loads
 * its sprite on first read and caches it in a non-serialized field. Reading one before Initialise
 * hands a null bundle to the loader.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "NewLiveEvent", menuName = "College Football/Data/Live Event")]
public class LiveEventDescription : ScriptableObject
{
    /// <summary>One tab of the live event popup: its title and the entries (sticker and text) it lists.</summary>
    [Serializable]
    public class PopupTab
    {
        [SerializeField] private string                     m_tabTitleKey;
        /// <summary>
        /// Defaults to an empty array, so Initialise can walk a new tab without meeting null.
        /// </summary>
        [SerializeField] private PopupTabEntry[]            m_entries = new PopupTabEntry[0];

        public string TabTitleKey { get { return m_tabTitleKey; } }
        public PopupTabEntry[] Entries { get { return m_entries; } }
    }

    /// <summary>One entry of a popup tab: an optional sticker image and an optional text key.</summary>
    [Serializable]
    public class PopupTabEntry
    {
        /// <summary>
        /// An asset path; only its file name is looked up in the bundle.
        /// </summary>
        [SerializeField][ResourceReference(typeof(Sprite), "Assets/Data/Payload Data/Live Events/")] private string m_entryImage;
        [SerializeField] private string                     m_entryKey;
        /// <summary>
        /// Not serialized, so it starts null each time the asset loads.
        /// </summary>
        [NonSerialized] private Sprite                      m_loadedImage;
        /// <summary>
        /// Set only through Initialise, which the owning description calls for each entry.
        /// </summary>
        [NonSerialized] private AssetBundle                 m_bundle;

        /// <summary>
        /// Follows the same optional, load-once rule as the popup sprites.
        /// </summary>
        public Sprite EntryImage { get { return LoadImage( m_bundle, m_entryImage, ref m_loadedImage ); } }
        public string EntryKey { get { return m_entryKey; } }

        public void Initialise(AssetBundle bundle)
        {
            m_bundle = bundle;
        }
    }

    /// <summary>A value of the tournament's rules that texts show where they hold [Key], written with Format.</summary>
    [Serializable]
    public class TextValue
    {
        [SerializeField] private string                     m_key;
        /// <summary>
        /// Defaults to "{0}", which writes the value unchanged.
        /// </summary>
        [SerializeField] private string                     m_format = "{0}";

        public string Key { get { return m_key; } }
        public string Format { get { return m_format; } }
    }

    [SerializeField, RandomId] private string               m_eventGUID;
    [SerializeField] private string                         m_version;
    [SerializeField] private string                         m_popupAlertGUID;
    [SerializeField] private LiveEventPlacement             m_eventPlacement;
    [SerializeField] private Color                          m_backgroundColor;
    /// <summary>
    /// Header attributes only group fields in the inspector.
    /// </summary>
    [SerializeField, Header("Title")] private string        m_titleKey;
    [SerializeField] private Color                          m_titleTextColor;
    [SerializeField][ResourceReference(typeof(Sprite), "Assets/Data/Payload Data/Live Events/")] private string m_tabImage;
    /// <summary>
    /// The cache for TabImage, filled on its first successful load.
    /// </summary>
    [NonSerialized] private Sprite                          m_loadedImage;
    [SerializeField, Header("Timer")] private Color         m_timerTextColor;
    [SerializeField] private Color                          m_timerBgColor;
    [SerializeField, Header("Info")] private string         m_infoKey;
    [SerializeField] private Color                          m_infoTextColor;
    [SerializeField] private Color                          m_infoBgColor;
    [SerializeField] private string                         m_requirementKey;
    [SerializeField] private TextValue[]                    m_textValues = new TextValue[0];
    [SerializeField, Header("Popup")] private string        m_popupTitleKey;
    [SerializeField] private Color                          m_popupBackgroundColor;
    [SerializeField] private Color                          m_popupTopGradientColor;
    [SerializeField][ResourceReference(typeof(Sprite), "Assets/Data/Payload Data/Live Events/")] private string m_popupBackgroundImage;
    [SerializeField][ResourceReference(typeof(Sprite), "Assets/Data/Payload Data/Live Events/")] private string m_popupFlavorImage;
    [SerializeField][ResourceReference(typeof(Sprite), "Assets/Data/Payload Data/Live Events/")] private string m_popupTitleImage;
    /// <summary>
    /// Caches for the three popup sprites; like every NonSerialized field, each starts null after
    /// the asset loads.
    /// </summary>
    [NonSerialized] private Sprite                          m_loadedPopupBackgroundImage;
    [NonSerialized] private Sprite                          m_loadedPopupFlavorImage;
    [NonSerialized] private Sprite                          m_loadedPopupTitleImage;
    [SerializeField] private bool                           m_isHeadingImageOnTop;
    /// <summary>
    /// Empty by default, so Initialise's loop does nothing on a new asset.
    /// </summary>
    [SerializeField] private PopupTab[]                     m_popupTabDetails = new PopupTab[0];

    /// <summary>
    /// Null until Initialise runs. Initialised reports whether it was set, and every sprite
    /// property loads from it.
    /// </summary>
    private AssetBundle m_bundle;

    public string EventGUID { get { return m_eventGUID; } }
    public string Version { get { return m_version; } }
    public string PopupAlertGUID { get { return m_popupAlertGUID; } }
    public LiveEventPlacement EventPlacement { get { return m_eventPlacement; } }
    public Color BackgroundColor { get { return m_backgroundColor; } }
    public string TitleKey { get { return m_titleKey; } }
    public Color TitleTextColor { get { return m_titleTextColor; } }
    /// <summary>
    /// Unlike the LoadImage properties, it does not check for an empty path before loading. The
    /// result is kept only once it is a live sprite.
    /// </summary>
    public Sprite TabImage { get { if( !m_loadedImage ) m_loadedImage = BundleTextureManager.LoadSpriteFromBundle( m_bundle, CFUtilities.GetAssetNameFromPath( m_tabImage ), "Assets/Data/Payload Data/Live Events/" ); return m_loadedImage; } }
    public Color TimerTextColor { get { return m_timerTextColor; } }
    public Color TimerBgColor { get { return m_timerBgColor; } }
    public string InfoKey { get { return m_infoKey; } }
    public Color InfoTextColor { get { return m_infoTextColor; } }
    public Color InfoBgColor { get { return m_infoBgColor; } }
    public string RequirementKey { get { return m_requirementKey; } }
    public TextValue[] TextValues { get { return m_textValues; } }
    public string PopupTitleKey { get { return m_popupTitleKey; } }
    public Color PopupBackgroundColor { get { return m_popupBackgroundColor; } }
    public Color PopupTopGradientColor { get { return m_popupTopGradientColor; } }
    public Sprite PopupBackgroundImage { get { return LoadImage( m_bundle, m_popupBackgroundImage, ref m_loadedPopupBackgroundImage ); } }
    public Sprite PopupFlavorImage { get { return LoadImage( m_bundle, m_popupFlavorImage, ref m_loadedPopupFlavorImage ); } }
    public Sprite PopupTitleImage { get { return LoadImage( m_bundle, m_popupTitleImage, ref m_loadedPopupTitleImage ); } }
    public bool IsHeadingImageOnTop { get { return m_isHeadingImageOnTop; } }
    public PopupTab[] PopupTabDetails { get { return m_popupTabDetails; } }
    public bool Initialised { get { return m_bundle != null; } }
    
    /// <summary>
    /// Passes the bundle to every entry of every tab. Sprites already cached are kept, so a later
    /// call with another bundle does not reload them.
    /// </summary>
    public void Initialise(AssetBundle bundle)
    {
        m_bundle = bundle;
        foreach( PopupTab tab in m_popupTabDetails )
        {
            foreach( PopupTabEntry entry in tab.Entries )
            {
                entry.Initialise( bundle );
            }
        }
    }

    // An optional image: none when no path is set, else loaded once from the bundle
    private static Sprite LoadImage(AssetBundle bundle, string path, ref Sprite loaded)
    {
        if( string.IsNullOrEmpty( path ) )
        {
            return null;
        }

        // Unity's object test: a cached sprite that has been destroyed reads as false and is
        // loaded again.
        if( !loaded )
        {
            // Only the file name of the stored path is used as the bundle asset name, with the
            // fixed Live Events folder passed alongside.
            loaded = BundleTextureManager.LoadSpriteFromBundle( bundle, CFUtilities.GetAssetNameFromPath( path ), "Assets/Data/Payload Data/Live Events/" );
        }

        return loaded;
    }
}
