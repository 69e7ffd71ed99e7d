using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class UiLiveEventPopupPopulator : MonoBehaviour
{
    [System.Serializable]
    private struct UiLiveEventPopupEntry
    {
        public GameObject LayoutObject;
        public Image Sticker;
        public LocaliseText Description;
    }

    [System.Serializable]
    private struct UiLiveEventPopupTab
    {
        public GameObject TabButton;
        public Graphic NormalBg;
        public LocaliseText NormalText;
        public Graphic SelectedBg;
        public LocaliseText SelectedText;
        public UiLiveEventPopupEntry[] Entries;
    }

    [Header("Background")]
    [SerializeField] private Graphic m_popupBackground;
    [SerializeField] private Graphic m_popupTop;
    [SerializeField] private Graphic m_popupBottom;
    [SerializeField] private Graphic m_gradient;
    [SerializeField] private Image m_backgroundImage;

    [Header("Header Images")]
    [SerializeField] private Image m_flavorImage;
    [SerializeField] private Image m_headingImage;
    [SerializeField] private RectTransform m_titleTopRigHeadingPos;
    [SerializeField] private RectTransform m_titleTopRigFlavorPos;
    [SerializeField] private RectTransform m_titleBottomRigHeadingPos;
    [SerializeField] private RectTransform m_titleBottomRigFlavorPos;

    [Header("Bottom section")]
    [SerializeField] private Graphic m_timerBanner;
    [SerializeField] private Graphic m_timerBg;
    [SerializeField] private Graphic m_timerText;
    [SerializeField] private LocaliseText m_title;

    [Header("Tabs Elements")]
    [SerializeField] private UiLiveEventPopupTab[] m_tabs;
    
    void Start()
    {
        LiveEventDescription targetEventDesc = null;

        if (AppManager.LiveEventsManager.EventAvailable && AppManager.LiveEventsManager.CurrentEvent.EventPlacement == LiveEventPlacement.THEME)
        {
            targetEventDesc = AppManager.LiveEventsManager.CurrentEvent;
        }

        if (targetEventDesc != null)
        {
            m_popupTop.SetColor(targetEventDesc.BackgroundColor);
            m_popupBottom.SetColor(targetEventDesc.BackgroundColor);
            m_timerBanner.SetColor(targetEventDesc.BackgroundColor);

            m_gradient.SetColor(targetEventDesc.PopupTopGradientColor);
            
            var titleLocaliserParent = m_title.transform.parent.gameObject;

            if (AppManager.DatabaseManager.LanguageDatabase.CurrentLanguage.LanguageCode == "en")
            {
                titleLocaliserParent.SetActive(false);
            }
            else
            {
                m_title.SetKey(targetEventDesc.PopupTitleKey);
                var titleBg = titleLocaliserParent.GetComponent<Image>();
                if (titleBg != null)
                {
                    titleBg.SetColor(targetEventDesc.PopupBackgroundColor);
                }
            }

            m_timerText.SetColor(targetEventDesc.TimerTextColor);
            m_popupBackground.SetColor(targetEventDesc.PopupBackgroundColor);

            if (targetEventDesc.PopupBackgroundImage == null)
            {
                m_backgroundImage.gameObject.SetActive(false);
            }
            else
            {
                m_backgroundImage.SetSprite(targetEventDesc.PopupBackgroundImage);
            }

            if (targetEventDesc.PopupFlavorImage == null)
            {
                m_flavorImage.gameObject.SetActive(false);
            }
            else
            {
                m_flavorImage.SetSprite(targetEventDesc.PopupFlavorImage);
            }

            if (targetEventDesc.PopupTitleImage == null)
            {
                m_headingImage.gameObject.SetActive(false);
            }
            else
            {
                m_headingImage.SetSprite(targetEventDesc.PopupTitleImage);
            }
            if (targetEventDesc.IsHeadingImageOnTop)
            {
                m_headingImage.rectTransform.position = m_titleTopRigHeadingPos.position;
                m_flavorImage.rectTransform.position = m_titleTopRigFlavorPos.position;
            }
            else
            {
                m_headingImage.rectTransform.position = m_titleBottomRigHeadingPos.position;
                m_flavorImage.rectTransform.position = m_titleBottomRigFlavorPos.position;
            }

            UnityEngine.Debug.Assert(targetEventDesc.PopupTabDetails.Length <= m_tabs.Length);
            
            for(int tab = 0; tab < targetEventDesc.PopupTabDetails.Length; ++tab)
            {
                m_tabs[tab].NormalBg.SetColor(targetEventDesc.BackgroundColor);
                m_tabs[tab].SelectedBg.SetColor(targetEventDesc.BackgroundColor);

                m_tabs[tab].NormalText.GetComponent<Graphic>().SetColor(targetEventDesc.TitleTextColor);
                m_tabs[tab].SelectedText.GetComponent<Graphic>().SetColor(targetEventDesc.TitleTextColor);

                m_tabs[tab].NormalText.SetKey(targetEventDesc.PopupTabDetails[tab].TabTitleKey);
                m_tabs[tab].SelectedText.SetKey(targetEventDesc.PopupTabDetails[tab].TabTitleKey);

                UnityEngine.Debug.Assert(targetEventDesc.PopupTabDetails[tab].Entries.Length <= m_tabs[tab].Entries.Length);
                
                for(int entry=0; entry < targetEventDesc.PopupTabDetails[tab].Entries.Length;++entry)
                {
                    var entryImage = targetEventDesc.PopupTabDetails[tab].Entries[entry].EntryImage;
                    if(entryImage == null)
                    {
                        m_tabs[tab].Entries[entry].Sticker.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_tabs[tab].Entries[entry].Sticker.SetSprite(targetEventDesc.PopupTabDetails[tab].Entries[entry].EntryImage);
                    }

                    var entryKey = targetEventDesc.PopupTabDetails[tab].Entries[entry].EntryKey;
                    if(entryKey == null || entryKey == string.Empty)
                    {
                        m_tabs[tab].Entries[entry].Description.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_tabs[tab].Entries[entry].Description.SetKey(targetEventDesc.PopupTabDetails[tab].Entries[entry].EntryKey);
                    }
                }

                for(int entry=targetEventDesc.PopupTabDetails[tab].Entries.Length; entry < m_tabs[tab].Entries.Length; ++entry)
                {
                    m_tabs[tab].Entries[entry].LayoutObject.Hide();
                }
            }

            for(int tab = targetEventDesc.PopupTabDetails.Length; tab < m_tabs.Length;++tab)
            {
                m_tabs[tab].TabButton.Hide();
            }
        }
        else
        {
            Log.Error("No Live Event while trying to display the live event popup");
            StartCoroutine(ClosePopup());
        }
    }

    private System.Collections.IEnumerator ClosePopup()
    {
        var transMan = AppManager.TransitionManager;
        while(transMan.LoadInProgress)
        {
            yield return 0;
        }

        transMan.BackPressed();
    }
}
