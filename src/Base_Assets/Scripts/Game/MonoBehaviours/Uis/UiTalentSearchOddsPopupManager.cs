using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiTalentSearchOddsPopupManager : MonoBehaviour, IAndroidBackButtonListener {

    [SerializeField]
    private GameObject m_eventIncreasedChanceBanner;
    [SerializeField]
    private GameObject m_loadingSpinner;
    [SerializeField]
    private GameObject m_infoPanel;
    GachaChanceData m_gachaData;
    [SerializeField]
    private Color m_zeroChanceColor = Color.grey;
    [SerializeField]
    private Text[] m_oddsTextArray = new Text[15];

    #region UI Event hooks
    public void OnBackButtonPressed()
    {
        this.GetComponent<UiBackAfterAnimation>().OnBackButtonPressed();
    }
    #endregion
    
    #region Unity Callbacks

    // Use this for initialization
    IEnumerator Start () 
    {
        m_gachaData = AppManager.RecruitmentManager.GachaChances;
        m_gachaData.OnChancesUpdated += Refresh;
        
        m_infoPanel.Hide();
        m_loadingSpinner.Show();

        var recruitService = AppManager.OnlineServiceManager.GetCFService<CF.Online.RecruitService>();
        var request = recruitService.GetGachaChances();
        yield return request.Wait();

        m_infoPanel.Show();
        m_loadingSpinner.Hide();
    }

    void OnDestroy()
    {        
        m_gachaData.OnChancesUpdated -= Refresh;
    }

    private void Refresh()
    {
        // Rarity
        for(AthleteRarity rarity = AthleteRarity.OneStar; rarity <= AthleteRarity.MaxRarity; ++rarity)
        {
            // Recruitment Type
            for(RecruitmentType recruitmentType = RecruitmentType.FreeSpeedUp; recruitmentType <= RecruitmentType.PCPremiumMultiPull; ++recruitmentType)
            {
                int index = (int)rarity * 3 + ((int)recruitmentType - 1);
                float weight = m_gachaData.GetWeight(recruitmentType, rarity);
                m_oddsTextArray[index].text = AppManager.DatabaseManager.LanguageDatabase.LocalizedFormat("{0:N1} %", weight);
                if(weight <= 0f)
                {
                    m_oddsTextArray[index].color = m_zeroChanceColor;
                }
            }
        }

        if(m_gachaData.IsAlternate){
            m_gachaData.UpdateLiveEvent();
            m_eventIncreasedChanceBanner.GetComponent<Image>().SetColor(m_gachaData.BgColor);
            var text = m_eventIncreasedChanceBanner.GetComponentInChildren<MelriLor.UI.SmartText>();
            text.SetColor(m_gachaData.TextColor);
            var db = AppManager.DatabaseManager.LanguageDatabase;
            text.SetText(db.TranslateWithParameters("TalentPopup_Odds_IncreasedChances", db.Translate(m_gachaData.EventName)));
            m_eventIncreasedChanceBanner.Show();
        } else {
            m_eventIncreasedChanceBanner.Hide();
        }
    }
    #endregion //Unity Callbacks
}
