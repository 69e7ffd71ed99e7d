/*
 * Fills a division prize list. Start gathers the UiTierRewardPopulator components already under
 * Content, then Populate writes the division header. It then hands the current division's tier
 * list, those populators and Template to CFUtilities.PopulateScrollableList.
 */
using UnityEngine;
using System.Collections.Generic;


public class UiTierPrizesManager : MonoBehaviour
{
    public GameObject Content;
    public GameObject Template;

    public UnityEngine.UI.Text DivisionText;

    private List<UiTierRewardPopulator> m_populators;

	void Start ()
    {
        m_populators = new List<UiTierRewardPopulator>();
        Content.GetComponentsInChildren<UiTierRewardPopulator>( m_populators );
        
        Populate();
    }

    void Populate()
    {
        DivisionText.text = string.Format( "Division {0} PRIZES", AppManager.MultiplayerManager.CurrentDivision );
        List<TournamentTier> tiers = AppManager.MultiplayerManager.CurrentTournament.GetPartition( AppManager.MultiplayerManager.CurrentDivision ).Tiers;
        CFUtilities.PopulateScrollableList( tiers, m_populators, Template, Content.transform );
    }
}
