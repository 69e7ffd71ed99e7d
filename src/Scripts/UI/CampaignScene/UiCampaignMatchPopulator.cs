/*
 * Fills a campaign match button with pooled child objects chosen by its state. For an unlocked
 * match it reads the trophy count, then shows the animated unlock for the next match to play, the
 * opponent helmet with a trophy display for a partly won match, or a completed marker at three
 * trophies. Each pooled instance is fetched once and kept in its field until RecyclePooledObjects
 * returns it to its pool and clears the field, before the base class recycles its own objects.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 618

/// <summary>
/// Populator for the displayable campaign match buttons
/// </summary>
public class UiCampaignMatchPopulator : UiCampaignBaseMatchPopulator
{
    private int m_trophies;

    private UiCampaignTrophiesPopulator m_matchInProgressPopulator;
    private UiCampaignAnimatedMatchPopulator m_matchAnimated;
    private RectTransform m_matchCompleted;

    public int Trophies
    {
        get { return m_trophies; }
    }

    protected override void DerivedMatchPopulation(CampaignPoolProvider pools)
    {
        if (!Locked)
        {
            UpdateTrophies();

            // Below 3 trophies the button stays playable; the next match to play always lands here
            // because UpdateTrophies gives it 0.
            if (m_trophies < 3)
            {
                // Match in progress or ready to play, core objects and currect trophy display
                if (AppManager.CampaignModeManager.ProgressMatchLevelToComplete == Match)
                {
                    // An instance held from an earlier population is reused; the pool is asked
                    // only when none is held.
                    if(m_matchAnimated == null)
                    {
                        m_matchAnimated = (pools.GetPool(CampaignPoolProvider.PoolType.MatchAnimated) as MatchAnimatedPool).GetUIPrefabInstance(this.transform);
                    }

                    this.PopulateHelmetInstance(m_matchAnimated.Populate(UiCampaignAnimatedMatchPopulator.MatchAnimatorType.NormalMatch, UiCampaignAnimatedMatchPopulator.MatchAnimatorTriggerType.Unlock));
                    m_matchAnimated.gameObject.SetActive(true);
                }
                else
                {
                    this.PopulateOpponentTeamHelmet(pools.GetPool(CampaignPoolProvider.PoolType.MatchHelmet) as TeamHelmetObjectPool);

                    if (m_matchInProgressPopulator == null)
                    {
                        m_matchInProgressPopulator = (pools.GetPool(CampaignPoolProvider.PoolType.MatchFinished) as MatchFinishedPool).GetUIPrefabInstance(this.transform);
                    }

                    // e.g. 2 trophies are converted by GetTrophiesForCount and shown by the
                    // in-progress display.
                    m_matchInProgressPopulator.PopulateTrophies(CampaignSeasonDefinition.GetTrophiesForCount(m_trophies));
                    m_matchInProgressPopulator.gameObject.SetActive(true);

                }

                Button.EnableInput();
            }
            else if (m_trophies == 3)
            {
                // At exactly 3 trophies only the completed marker is shown and EnableInput is not
                // called in this branch.
                if (m_matchCompleted == null)
                {
                    m_matchCompleted = (pools.GetPool(CampaignPoolProvider.PoolType.MatchCompleted) as RectTransformPool).GetUIPrefabInstance(this.transform);
                }

                m_matchCompleted.gameObject.SetActive(true);
            }
        }
    }

    private void UpdateTrophies()
    {
        // Locked matches and the next match to play count as 0 trophies without a level data
        // lookup.
        if (Locked || Match == AppManager.CampaignModeManager.ProgressMatchLevelToComplete)
        {
            m_trophies = 0;
        }
        else
        {
            CampaignLevelData levelData = AppManager.CampaignModeManager.GetLevelData(Match);
            m_trophies = levelData.TrophiesEarned;
        }
    }

    public override void RecyclePooledObjects(CampaignPoolProvider pools)
    {
        if(m_matchInProgressPopulator != null)
        {
            (pools.GetPool(CampaignPoolProvider.PoolType.MatchFinished) as MatchFinishedPool).RecyclePrefabInstance(m_matchInProgressPopulator);
            // Cleared so the next population fetches a fresh instance instead of using one already
            // back in its pool.
            m_matchInProgressPopulator = null;
        }

        if(m_matchCompleted != null)
        {
            (pools.GetPool(CampaignPoolProvider.PoolType.MatchCompleted) as RectTransformPool).RecyclePrefabInstance(m_matchCompleted);
            m_matchCompleted = null;
        }

        if (m_matchAnimated != null)
        {
            (pools.GetPool(CampaignPoolProvider.PoolType.MatchAnimated) as MatchAnimatedPool).RecyclePrefabInstance(m_matchAnimated);
            m_matchAnimated = null;
        }

        base.RecyclePooledObjects(pools);
    }
}
