/*
 * Fills one campaign season on the map: the map art, every match slot, the bowl match and, for
 * seasons the player has not reached, a cloud overlay taken from a pool. Populate does this only
 * when the season changes. It can fill the matches at once or one by one in a coroutine. That
 * coroutine runs on AppManager.TransitionManager, so this class keeps its handle and stops it
 * whenever a new fill starts, the object is disabled or the season is recycled.
 * OnSeasonGetsFarFromScrollViewArea hands all pooled objects back and marks the populator empty
 * again.
 */
using UnityEngine;
using System.Collections;

public class UiCampaignSeasonPopulator : MonoBehaviour {

  public RectTransform seasonRect;

  public CampaignPoolProvider poolProvider;
  /// <summary>
  /// Entry i fills level startLevel + i, so the array length set in the inspector decides how many
  /// match slots a season gets.
  /// </summary>
  public UiCampaignMatchPopulator[] matchPopulators = new UiCampaignMatchPopulator[12];
  public UiCampaignSeasonMapPopulator mapPopulator;
  public UiCampaignBowlMatchPopulator bowlMatchPopulator;

  /// <summary>
  /// A value of -1 means no season is populated. Populate skips a season equal to this one, and
  /// recycling resets it to -1.
  /// </summary>
  int m_season = -1;

  /// <summary>
  /// Taken from the SeasonClouds pool on first need and reused until recycling returns it.
  /// </summary>
  UiCampaignCloudPopulator m_cloudsPopulator;

  /// <summary>
  /// The coroutine runs on TransitionManager, not on this object, so disabling this GameObject does
  /// not stop it; the handle lets the code stop it by hand.
  /// </summary>
  Coroutine m_MatchPopulatorAsync;

  public int Season {
    get {
      return m_season;
    }
  }

  void OnDisable() {
    // safety measure: stop coroutines if it go.disable.
    if (m_MatchPopulatorAsync != null) {
      // TransitionManager is touched only while AppManager exists.
      if (AppManager.Exists) {
        AppManager.TransitionManager.StopCoroutine(m_MatchPopulatorAsync);
      }
    }
  }

  public void Populate(int season, bool asyncPopulation, bool reversedPopulation) {
    // populates season only if the requested season is different compared to the one already populated.
    if (season != m_season && season >= 0) {
      m_season = season;
      mapPopulator.Populate(season);

      // Stopping the earlier fill keeps two coroutines from writing to the same match populators.
      if (m_MatchPopulatorAsync != null) {
        AppManager.TransitionManager.StopCoroutine(m_MatchPopulatorAsync);
      }
      if (asyncPopulation) {
        m_MatchPopulatorAsync = AppManager.TransitionManager.StartCoroutine(PopulateMatchesAsync(reversedPopulation));
      } else {
        PopulateAllMatchesOfSeason();
      }
     
      // Clouds are only shown for seasons beyond ProgressMatchSeasonToComplete.
      if (season > AppManager.CampaignModeManager.ProgressMatchSeasonToComplete) {
        if (m_cloudsPopulator == null) {
          m_cloudsPopulator = (poolProvider.GetPool(CampaignPoolProvider.PoolType.SeasonClouds) as CloudsPool).GetUIPrefabInstance(this.transform, false);
        }
        m_cloudsPopulator.Populate(season);
        m_cloudsPopulator.gameObject.SetActive(true);
      }

    }
  }



  void PopulateAllMatchesOfSeason() {
    int nTotalLevels = CampaignModeManager.TotalNumberOfLevelsInSeason;
    // Levels are numbered across seasons. With 13 levels per season, season 2 starts at level 26
    // and its bowl is level 38, the last level of the season.
    int startLevel = nTotalLevels * m_season;
    int bowlLevel = startLevel + nTotalLevels - 1;

    for (int i = 0; i < matchPopulators.Length; ++i) {

      int level = startLevel + i;

      matchPopulators[i].Populate(m_season, level, poolProvider);
    }

    bowlMatchPopulator.Populate(m_season, bowlLevel, poolProvider);
  }

  IEnumerator PopulateMatchesAsync(bool reversedPopulation) {
    int nTotalLevels = CampaignModeManager.TotalNumberOfLevelsInSeason;
    int startLevel = nTotalLevels * m_season;
    int bowlLevel = startLevel + nTotalLevels - 1;

    // Reversed order walks from the last index down to 0 and stops at -1. Forward order walks from
    // 0 up to the array length.
    int startIdx = reversedPopulation ? matchPopulators.Length - 1 : 0;
    int endIdx = reversedPopulation ? -1 : matchPopulators.Length;
    int sgnIdx = reversedPopulation ? -1 : 1;

    // The bowl match is filled at once, before the staggered match slots.
    bowlMatchPopulator.Populate(m_season, bowlLevel, poolProvider);

    for (int i = startIdx; i != endIdx; i += sgnIdx) {

      int level = startLevel + i;

      // If the array or a slot is gone during one of the waits, the fill ends early instead of
      // failing.
      if (matchPopulators == null || matchPopulators[i] == null) {
        yield break;
      }
      matchPopulators[i].Populate(m_season, level, poolProvider);
      // Each slot appears 0.2 s after the previous one, so with 12 slots the last one shows about
      // 2.2 s after the first.
      yield return new WaitForSeconds(0.2f);
    }

  }

  /// <summary>
  /// Returns all pooled match, bowl and cloud objects and resets the season to -1, so a later
  /// Populate call, even for this same season, rebuilds it.
  /// </summary>
  public void OnSeasonGetsFarFromScrollViewArea() {

    if (m_season == -1) {
      return;
    }

    if (m_MatchPopulatorAsync != null) {
      AppManager.TransitionManager.StopCoroutine(m_MatchPopulatorAsync);
    }

    for (int j = 0; j < matchPopulators.Length; ++j) {
      matchPopulators[j].RecyclePooledObjects(poolProvider);
    }
    bowlMatchPopulator.RecyclePooledObjects(poolProvider);

    if (m_cloudsPopulator != null) {
      (poolProvider.GetPool(CampaignPoolProvider.PoolType.SeasonClouds) as CloudsPool).RecyclePrefabInstance(m_cloudsPopulator, false);
      m_cloudsPopulator = null;
    }
    m_season = -1;
  }

}
