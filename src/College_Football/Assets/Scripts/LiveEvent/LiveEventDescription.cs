using System;

using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "NewLiveEvent", menuName = "College Football/Data/Live Event")]
public class LiveEventDescription : ScriptableObject
{
    [SerializeField, RandomId] private string               m_eventGUID;
    [SerializeField] private string                         m_version;
    [SerializeField] private string                         m_popupAlertGUID;
    [SerializeField] private LiveEventPlacement             m_eventPlacement;
    [SerializeField] private Color                          m_backgroundColor;
    [SerializeField, Header("Title")] private string        m_titleKey;
    [SerializeField] private Color                          m_titleTextColor;
    [SerializeField][ResourceReference(typeof(Sprite), "Assets/Data/Payload Data/Live Events/")] private string m_tabImage;
    [NonSerialized] private Sprite                          m_loadedImage;
    [SerializeField, Header("Timer")] private Color         m_timerTextColor;
    [SerializeField] private Color                          m_timerBgColor;
    [SerializeField, Header("Info")] private string         m_infoKey;
    [SerializeField] private Color                          m_infoTextColor;
    [SerializeField] private Color                          m_infoBgColor;

    private AssetBundle m_bundle;

    public string EventGUID { get { return m_eventGUID; } }
    public string Version { get { return m_version; } }
    public string PopupAlertGUID { get { return m_popupAlertGUID; } }
    public LiveEventPlacement EventPlacement { get { return m_eventPlacement; } }
    public Color BackgroundColor { get { return m_backgroundColor; } }
    public string TitleKey { get { return m_titleKey; } }
    public Color TitleTextColor { get { return m_titleTextColor; } }
    public Sprite TabImage { get { if( !m_loadedImage ) m_loadedImage = BundleTextureManager.LoadSpriteFromBundle( m_bundle, CFUtilities.GetAssetNameFromPath( m_tabImage ), "Assets/Data/Payload Data/Live Events/" ); return m_loadedImage; } }
    public Color TimerTextColor { get { return m_timerTextColor; } }
    public Color TimerBgColor { get { return m_timerBgColor; } }
    public string InfoKey { get { return m_infoKey; } }
    public Color InfoTextColor { get { return m_infoTextColor; } }
    public Color InfoBgColor { get { return m_infoBgColor; } }
    public bool Initialised { get { return m_bundle != null; } }
    
    public void Initialise(AssetBundle bundle)
    {
        m_bundle = bundle;
    }
}
