/*
 * Tracks campaign progress as a gap-free list of per-level trophy counts, indexed by global level
 * number, where season and match come from dividing by 13 levels per season and taking the
 * remainder. LoadFromData rebuilds that list from serialised data, SetLevelData updates or extends
 * it one level at a time, and the progress properties read its last entry to decide which level
 * comes next. StartMatch resolves the season definition, the regular or playoff match and a cached
 * opponent for a level, and OnNavigatingAwayFromPlayhubTab clears the chosen-level indices again.
 * Story markers are persisted through KeyValueStorage, while opponents and reward strings are
 * cached per level and per season for the life of the instance.
 */
using System.Collections.Generic;
using MelriLor.Core.Storage;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// A manager for campaign mode
/// Responsible for working out the current state of campaign, loading and saving campaign data and wrapping up queries about campaign state
/// </summary>
public class CampaignModeManager
{
    private const int nTotalSeasons = 24;
    private const int nLevelsInASeason = 13;

    /// <summary>
    /// One entry per level in play order; an entry's position is its level index, which
    /// LoadFromData and SetLevelData keep true by only ever appending at the end.
    /// </summary>
    private List<CampaignLevelData>                     m_levelsDataTable = new List<CampaignLevelData>();
    /// <summary>
    /// Filled by GetOpponentForLevel and keyed by global level index, so a level gets the same
    /// opponent, even a randomly picked one, on every later call.
    /// </summary>
    private Dictionary<int, CFOpponent>                 m_oponentsPerLevel = new Dictionary<int, CFOpponent>();
    private Dictionary<int, CampaignSeasonRewardStrings>    m_seasonRewards = new Dictionary<int, CampaignSeasonRewardStrings>();

    /// <summary>
    /// -1 means not yet read from storage; LoadFromData relies on that to read the stored values
    /// once before clamping them to the current progress level.
    /// </summary>
    private int m_seenPreMatchStory = -1;
    private int m_seenPostMatchStory = -1;

	/// <summary>
	/// Creates a new instance of <see cref="CampaignModeManager"/>.
	/// </summary>
	public CampaignModeManager()
	{
        OnNavigatingAwayFromPlayhubTab();
	}

    public int CurrentMatchLevelIndex { get; private set; } 
    public int CurrentMatchLevel { get; private set; } 
    public int CurrentMatchSeason { get; private set; } 
    public CampaignSeasonDefinition CurrentSeason { get; private set; } 
    public CampaignSeasonMatch CurrentMatch { get; private set; } 
    public bool IsPlayoffMatch { get; private set; } 
    public CampaignMapActionType LastMapActionType { get; private set; } 

    public int SeenPreMatchStory
    {
        get 
        { 
            return m_seenPreMatchStory; 
        }
        set 
        { 
            m_seenPreMatchStory = value;
            // Written to storage at once so the value survives a restart; LoadFromData reads it
            // back under the same key.
            KeyValueStorage.SetValue("cs:pre", value);
        }
    }

    public int SeenPostMatchStory
    {
        get
        {
            return m_seenPostMatchStory;
        }
        set
        {
            m_seenPostMatchStory = value;
            KeyValueStorage.SetValue("cs:post", value);
        }
    }

    /// <summary>
    /// Gets the campaign level that we are currently progressed to
    /// </summary>
    public int ProgressMatchLevelToComplete
    {
        get
        {
            // Example: with 5 entries, if the last has 2 trophies the next level is 5, but if it
            // has 0 the player must replay level 4. An empty table gives 0.
            if (m_levelsDataTable.Count > 0 && m_levelsDataTable[m_levelsDataTable.Count - 1].TrophiesEarned <= 0)
            {
                // We have failed to win the last level we played, so return that
                return m_levelsDataTable.Count - 1;
            }

            // return length because we have beaten the last one
            return m_levelsDataTable.Count;
        }
    }

    public int ProgressNormalizedMatchToComplete
    {
        get
        {
            return GetMatchNumberForLevel(ProgressMatchLevelToComplete);
        }
    }
    
    public bool IsCurrentProgressLevelUnplayed
    {
        get
        {
            int matchLevel = ProgressMatchLevelToComplete;
            // An index equal to Count means there is no entry yet, which is the usual case after
            // winning the last played level.
            if (matchLevel >= m_levelsDataTable.Count)
            {
                return true;
            }
            // A stored negative count also counts as unplayed, while 0 counts as played but lost.
            if (m_levelsDataTable[matchLevel].TrophiesEarned < 0)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Gets the campaign season that we are currently progressed to
    /// </summary>
    public int ProgressMatchSeasonToComplete
    {
        get
        {
            return GetSeasonForLevel(ProgressMatchLevelToComplete);
        }
    }

    /// <summary>
    /// Total number of seasons in campaign
    /// </summary>
    public static int TotalNumberOfSeasons
    {
        get { return nTotalSeasons; }
    }

    /// <summary>
    /// Total number of levels in a season
    /// </summary>
    public static int TotalNumberOfLevelsInSeason
    {
        get { return nLevelsInASeason; }
    }

    /// <summary>
    /// Get the Season that a specific levelId is in.
    /// </summary>
    /// <param name="levelId"></param>
    /// <returns></returns>
    public static int GetSeasonForLevel(int levelId)
    {
        // Integer division: level 30 is in season 30 / 13 = 2.
        return levelId / nLevelsInASeason;
    }

    /// <summary>
    /// Get the match count number (0..12) for a given level index
    /// </summary>
    /// <param name="levelId"></param>
    /// <returns></returns>
    public static int GetMatchNumberForLevel(int levelId)
    {
        // Level 30 is match 30 % 13 = 4 of its season.
        return levelId % nLevelsInASeason;
    }

    public static int GetLevelForSeasonAndMatch(int season, int match)
    {
        // Inverse of the two methods above: season 2, match 4 gives 2 * 13 + 4 = 30.
        return (season * nLevelsInASeason) + match;
    }

    #region Cache
    
    /// <summary>
    /// Loads cache data for debugging
    /// </summary>
    public void DebugLoad(int season = 0, int match = 0)
    {
        m_levelsDataTable.Clear();

        // Fills every level before the requested one so progress lands exactly on it: season 1,
        // match 2 creates 15 entries and ProgressMatchLevelToComplete returns 15.
        int numberOfLevelsToPopulate = (nLevelsInASeason * season) + match;

        for (int i = 0; i < numberOfLevelsToPopulate; i++)
        {
            // Integer Random.Range excludes its upper bound, so each level gets 1 to 3 trophies.
            CampaignLevelData newLevelData = new CampaignLevelData(i, Random.Range(1, 4));

            m_levelsDataTable.Add(newLevelData);
        }
    }

    public void LoadFromData(IDictionary<string, object> data)
    {
       
        List<object> trophySerialised;
        // If the "trophies" key is absent or not a list, the current table is kept unchanged.
        if (Helpers.TryGetTypedValue(data, "trophies", out trophySerialised))
        {
            m_levelsDataTable.Clear();

            for (int i=0; i < trophySerialised.Count; i++)
            {
                // Loading stops at the first null or negative entry, so the table stays a gap-free
                // prefix of played levels and anything after it is dropped.
                if (trophySerialised[i] == null)
                {
                    break;
                }

                // The entry is unboxed as long before narrowing to int, so entries must be boxed
                // longs; any other boxed type makes this cast throw InvalidCastException.
                int val = (int)((long)trophySerialised[i]);
                if (val < 0)
                {
                    break;
                }

                // The current Count is used as the index so each entry's position matches its
                // level index.
                CampaignLevelData newLevelData = new CampaignLevelData(m_levelsDataTable.Count, val);
                m_levelsDataTable.Add( newLevelData );
            }
        }

        // Storage is read only on the first load after construction; later loads keep the
        // in-memory values set through the properties.
        if (m_seenPreMatchStory < 0)
        {
            m_seenPreMatchStory = (int)KeyValueStorage.GetValue("cs:pre", 0);
            m_seenPostMatchStory = (int)KeyValueStorage.GetValue("cs:post", 0);
        }

        int currentProgressMatch = ProgressMatchLevelToComplete;
        // Clamping keeps the story markers from pointing past the level reached, e.g. a stored 20
        // becomes 15 when progress is 15. The fields are set directly, so the clamped values are
        // not written back to storage.
        m_seenPreMatchStory = Mathf.Min(m_seenPreMatchStory, currentProgressMatch);
        m_seenPostMatchStory = Mathf.Min(m_seenPostMatchStory, currentProgressMatch);

        // After loading all the level data, do the special checks
        AppManager.AchievementManager.UnlockCompletedCampaignSeason();

        // Track the campaign level the plaer has reached, in order to display on tracker sites.
        AppManager.TrackingManager.LogCampaignLevel(ProgressMatchLevelToComplete);
    }

    /// <summary>
    /// Out-of-range indices get a new entry with -1 trophies that is not added to the table, so
    /// reading it never changes progress.
    /// </summary>
    public CampaignLevelData GetLevelData(int levelIdx)
    {
        // returns empty data if there is no data yet for that level.
        if (levelIdx >= 0 && levelIdx < m_levelsDataTable.Count)
        {
            return m_levelsDataTable[levelIdx];
        }

        Debug.LogWarning("CampaignModeManager::GetLevelData::Trying to get data for a level that hasnt been played!");
        return new CampaignLevelData(levelIdx, -1);
    }

	/// <summary>
	/// Sets the level data.
    /// Change: Automatically creates level data if needed.
	/// </summary>
	/// <param name="levelIdx">Level index.</param>
	/// <param name="trophies">Trophies.</param>
    public void SetLevelData(int levelIdx, int trophies)
    {
        // Negative counts are ignored, so -1 placeholders never enter the table.
        if (trophies < 0)
        {
            return;
        }
        
        if (levelIdx >= 0 && levelIdx < m_levelsDataTable.Count)
        {
            // Overwrites the stored count with the new one, even when it is lower.
            m_levelsDataTable[levelIdx].TrophiesEarned = trophies;
        }
        else if (levelIdx == m_levelsDataTable.Count)
        {
            // Only the next unplayed level can be appended; an index past Count is ignored, so the
            // table never gets gaps.
            m_levelsDataTable.Add(new CampaignLevelData(levelIdx, trophies));
        }
    }

    public int GetNumberOfTrophiesEarnedForLevel(int levelIdx)
    {
        if (levelIdx >= 0 && levelIdx < m_levelsDataTable.Count)
        {
            return m_levelsDataTable[levelIdx].TrophiesEarned;
        }

        // -1 matches the placeholder count GetLevelData uses for levels without an entry.
        return -1;
    }

    public int GetNumberOfTrophiesEarnedForSeason(int season)
    {
        int startLevel = season * nLevelsInASeason;
        int endLevel = startLevel + nLevelsInASeason - 1;
        int totalTrophies = 0;
        
        // Sums indices from startLevel up to endLevel - 1, stopping early at the end of the table;
        // for season 1 that is levels 13 to 24. Counts of 0 or less add nothing.
        for (int i = startLevel; i < endLevel && i < m_levelsDataTable.Count; i++)
        {
            if (m_levelsDataTable[i].TrophiesEarned > 0)
            {
                totalTrophies += m_levelsDataTable[i].TrophiesEarned;
            }
        }

        return totalTrophies;
    }

    public bool HasEnoughTrophiesForBowlGame(int season)
    {
        // The season database is indexed directly, so the id is range-checked first and a bad id
        // gives false.
        if (season < 0 || season >= AppManager.DatabaseManager.CampaignSeasonDatabase.Count)
        {
            Debug.LogError("Trying to access CampaignSeasonDatabase with an invalid season Id of: " + season);
            return false;
        }

        CampaignSeasonDefinition seasonDef = AppManager.DatabaseManager.CampaignSeasonDatabase[season];
        if (seasonDef != null)
        {
            Debug.Log("GetNumberOfTrophiesEarnedForSeason (season) = " + GetNumberOfTrophiesEarnedForSeason(season));
            Debug.Log("seasonDef.CupRequirement = " + seasonDef.CupRequirement);
            // Equal counts pass: the season total only has to reach CupRequirement.
            if (GetNumberOfTrophiesEarnedForSeason(season) >= seasonDef.CupRequirement)
            {
                return true;
            }
        }
        else
        {
            Debug.LogError("No value in CampaignSeasonDatabase with a season Id of: " + season);
        }

        return false;
    }

    #endregion

    #region Opponents

    /// <summary>
    /// Gets an OpponentTeamDefinition for a level index, creating a level one if none exists
    /// </summary>
    /// <param name="levelIdx"></param>
    /// <returns></returns>
    public CFOpponent GetOpponentForLevel(int levelIdx)
    {
        CFOpponent opponent;
        // A cached opponent is returned as it is, without asking the database again.
        if (m_oponentsPerLevel.TryGetValue(levelIdx, out opponent))
        {
            return opponent;
        }

        int season = GetSeasonForLevel(levelIdx);
        int match = GetMatchNumberForLevel(levelIdx);

        CampaignSeasonDefinition seasonDef = AppManager.DatabaseManager.CampaignSeasonDatabase.GetDefinition(season);

        // Match indices below the season's match count map to regular matches, exactly the count
        // maps to the season's PlayoffMatch, and anything else, including a missing season, falls
        // back to a random team index.
        if (seasonDef != null && match < seasonDef.Matches.Count)
        {
            CampaignSeasonMatch campaignMatchDef = seasonDef.Matches[match];
            opponent = AppManager.DatabaseManager.DailyBracketTeamDatabase.GenerateOpponent(campaignMatchDef.OpponentTeam, levelIdx);
        }
        else if (seasonDef != null && match == seasonDef.Matches.Count)
        {
            CampaignSeasonMatch playoffMatchDef = seasonDef.PlayoffMatch;
            opponent = AppManager.DatabaseManager.DailyBracketTeamDatabase.GenerateOpponent(playoffMatchDef.OpponentTeam, levelIdx);
        }
        else
        {
            // Integer Random.Range excludes Count, so the index is a valid team position.
            opponent = AppManager.DatabaseManager.DailyBracketTeamDatabase.GenerateOpponent(Random.Range(0, AppManager.DatabaseManager.DailyBracketTeamDatabase.Count), levelIdx);
        }
        
        // Add would throw on a duplicate key, which the TryGetValue check above rules out.
        m_oponentsPerLevel.Add(levelIdx, opponent);

        return opponent;
    }

    #endregion

    #region Match state

    /// <summary>
    /// Prepares a campaign match for playing
    /// </summary>
    /// <param name="level"></param>
    public void StartMatch(int level)
    {
        CurrentMatchLevelIndex = level;

        CurrentMatchSeason = GetSeasonForLevel(level);
        CurrentMatchLevel = GetMatchNumberForLevel(level);
        // Cleared first so a level with no matching definition leaves CurrentMatch null and
        // IsPlayoffMatch false rather than keeping the previous match.
        CurrentMatch = null;
        IsPlayoffMatch = false;

        CurrentSeason = AppManager.DatabaseManager.CampaignSeasonDatabase[CurrentMatchSeason];
        if (CurrentSeason != null)
        {
            // Same split as GetOpponentForLevel: with 12 regular matches, match indices 0 to 11
            // are regular and index 12 selects the playoff.
            if (CurrentMatchLevel >= 0 && CurrentMatchLevel < CurrentSeason.Matches.Count)
            {
                CurrentMatch = CurrentSeason.Matches[CurrentMatchLevel];
                IsPlayoffMatch = false;
            }
            else if (CurrentMatchLevel == CurrentSeason.Matches.Count)
            {
                CurrentMatch = CurrentSeason.PlayoffMatch;
                IsPlayoffMatch = true;
            }
        }

        // Levels at or beyond current progress are first attempts and earlier levels are replays:
        // with progress 15, level 15 gives FirstPlay and level 3 gives AttemptMoreTrophies.
        LastMapActionType = (level >= ProgressMatchLevelToComplete) ? CampaignMapActionType.FirstPlay : 
                                                                      CampaignMapActionType.AttemptMoreTrophies;

        // Goes through the per-level cache, so the match uses the same opponent every earlier
        // lookup for this level returned.
        AppManager.CurrentMatchMeta.SetCampaignOpponent(GetOpponentForLevel(CurrentMatchLevelIndex));
    }

    /// <summary>
    /// A hook for when we navigated away from the campaign interface, resets our state from things like winning yest a playoff game
    /// </summary>
    public void OnNavigatingAwayFromPlayhubTab()
    {
        // Also called from the constructor, so a new manager starts with -1 indices and no action;
        // CurrentSeason, CurrentMatch and IsPlayoffMatch are left as they are.
        CurrentMatchLevelIndex = -1;
        CurrentMatchSeason = -1;
        CurrentMatchLevel = -1;
        LastMapActionType = CampaignMapActionType.None;
    }

    #endregion

    #region Rewards

    public CampaignSeasonRewardStrings GetSeasonRewardStrings(int season)
    {
        CampaignSeasonRewardStrings retVal;
        // Strings are built once per season and cached, so translations are fixed at first
        // request.
        if (m_seasonRewards.TryGetValue(season, out retVal))
        {
            return retVal;
        }
        
        CampaignRewardsDefinition playoffRewardDef   = AppManager.DatabaseManager.CampaignRewardsDatabase.GetReward( CampaignRewardsDefinition.RewardType.PlayoffWin, season );
        CampaignRewardsDefinition completeRewardDef  = AppManager.DatabaseManager.CampaignRewardsDatabase.GetReward( CampaignRewardsDefinition.RewardType.SeasonComplete, season );
        
        retVal.completionReward         = GetRewardStringForDefinition(completeRewardDef);
        retVal.playOffWinReward         = GetRewardStringForDefinition(playoffRewardDef);
        
        m_seasonRewards.Add(season, retVal);
        return retVal;
    }

    private string GetRewardStringForDefinition(CampaignRewardsDefinition def)
    {
        string str = string.Empty;

        // Checks run in a fixed order and only the first positive reward kind is shown: 50 soft
        // currency plus 10 training points yields only the soft currency text. A null definition
        // takes this first branch and shows -ERROR- in place of the amount.
        if (def == null || def.PremiumCurrency > 0)
        {
            // The <img=.../> part is an inline image tag placed between the translated label and
            // the amount.
            str = AppManager.DatabaseManager.LanguageDatabase.Translate("Currency_PC") + " <img=gold_small/> " + (def!= null ? def.PremiumCurrency.ToString() : "-ERROR-");
        }
        else if (def.SoftCurrency > 0)
        {
            str = AppManager.DatabaseManager.LanguageDatabase.Translate("Currency_SC") + " <img=silver1/> " + def.SoftCurrency;
        }
        else if (def.TrainingPoints > 0)
        {
            str = AppManager.DatabaseManager.LanguageDatabase.Translate("Currency_TP") + " <img=training/> " + def.TrainingPoints;
        }
        else if (def.RecruitPoints > 0)
        {
            str = AppManager.DatabaseManager.LanguageDatabase.Translate("Currency_RP") + " <img=legend/> " + def.RecruitPoints;
        }
        else if (def.Athletes.Length > 0)
        {
            // Athlete and play rewards show how many entries the array holds, not anything inside
            // it.
            str = AppManager.DatabaseManager.LanguageDatabase.Translate("Currency_Athlete") + " <img=duplicate/> " + def.Athletes.Length;
        }
        else if (def.Plays.Length > 0)
        {
            str = AppManager.DatabaseManager.LanguageDatabase.Translate("Currency_Play") + " <img=play/> " + def.Plays.Length;
        }
        else if (def.PremiumScoutTokens > 0)
        {
            str = AppManager.DatabaseManager.LanguageDatabase.Translate("Currency_Token") + " <img=token4/> " + def.PremiumScoutTokens;
        }
        else if (def.NewTalentTokens > 0)
        { 
            str = AppManager.DatabaseManager.LanguageDatabase.Translate("Currency_Token") + " <img=talent/> " + def.NewTalentTokens;
        }

        // Empty when no reward kind is positive.
        return str;
    }

    #endregion
}
