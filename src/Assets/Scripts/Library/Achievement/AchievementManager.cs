using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using MelriLor.Core;
using MelriLor.FenbeLio;
using Sharing;

/// <summary>
/// The player's achievements. It builds a <see cref="UserAchievement"/> for each achievement of the
/// achievement database, moves them forward as the game records what the player does (matches,
/// plays, collection, gifts, shares...), keeps their progress on the device, takes the server's
/// progress when it is given, and tells listeners when a tier is reached and waits for collection.
/// </summary>
public class AchievementManager
{
    #region Constants

    // Progress kept on the device, one entry an achievement: "tier|progress"
    private const string c_progressKeyFormat = "ach:{0}";

    // The points of a touchdown: a play scoring this many counts as one
    private const int c_touchdownPoints = 6;

    #endregion

    #region Fields

    private AchievementDatabase m_achievementDatabase;
    private AchievementTierDatabase m_tierDatabase;
    private List<UserAchievement> m_achievements;

    #endregion

    #region Events

    /// <summary>Raised when an achievement reaches a tier whose reward can be collected, and after a collection.</summary>
    public event Action AchievementTierCompleted;

    #endregion

    #region Properties

    /// <summary>The user's achievements, in the current sort order.</summary>
    public List<UserAchievement> Achievements
    {
        get
        {
            EnsureLoaded();
            return m_achievements;
        }
    }

    /// <summary>True when a shown achievement has a reward waiting to be collected.</summary>
    public bool HasCompleteAchievement
    {
        get
        {
            List<UserAchievement> achievements = Achievements;
            for (int i = 0; i < achievements.Count; i++)
            {
                if (IsShown(achievements[i]) && achievements[i].CurrentState == AchievementTierState.AwaitingCollection)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public AchievementDatabase AchievementDatabase
    {
        get
        {
            EnsureLoaded();
            return m_achievementDatabase;
        }
    }

    public AchievementTierDatabase TierDatabase
    {
        get
        {
            EnsureLoaded();
            return m_tierDatabase;
        }
    }

    #endregion

    #region Public Methods

    public UserAchievement GetAchievement(int id)
    {
        List<UserAchievement> achievements = Achievements;
        for (int i = 0; i < achievements.Count; i++)
        {
            if (achievements[i].ID == id)
            {
                return achievements[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Orders the achievements for display: rewards to collect first, then those in progress, then
    /// the completed ones; by database id within each group.
    /// </summary>
    public void SortAchievements()
    {
        Achievements.Sort((a, b) =>
        {
            int order = SortRank(a).CompareTo(SortRank(b));
            return order != 0 ? order : a.ID.CompareTo(b.ID);
        });
    }

    /// <summary>
    /// The server granted the reward of the achievement's current tier: moves it on to its next tier
    /// (keeping the progress made so far, which may already reach the next goal) and saves it.
    /// </summary>
    public void RefreshAchievementProgress(UserAchievement achievement)
    {
        if (achievement == null)
        {
            return;
        }

        if (achievement.CurrentTierIsComplete && !achievement.IsComplete)
        {
            achievement.CompleteTier();
        }

        Save(achievement);
        RaiseTierCompleted();
    }

    /// <summary>
    /// Takes the progress that the server holds: a list of { "id", "tier", "progress" }.
    /// Progress never goes back; the tier is the server's.
    /// </summary>
    public void LoadFromData(IList<object> data)
    {
        if (data == null)
        {
            return;
        }

        bool tierReached = false;
        for (int i = 0; i < data.Count; i++)
        {
            IDictionary<string, object> entry = data[i] as IDictionary<string, object>;
            if (entry == null)
            {
                continue;
            }

            int id;
            int tier;
            float progress;
            if (!entry.TryGetNumericValue("id", -1, out id))
            {
                continue;
            }

            entry.TryGetNumericValue("tier", 0, out tier);
            entry.TryGetNumericValue("progress", 0f, out progress);

            UserAchievement achievement = GetAchievement(id);
            if (achievement == null)
            {
                continue;
            }

            bool wasAwaiting = achievement.CurrentState == AchievementTierState.AwaitingCollection;
            achievement.SyncWithServer(tier, progress);
            tierReached |= !wasAwaiting && achievement.CurrentState == AchievementTierState.AwaitingCollection;
            Save(achievement);
        }

        if (tierReached)
        {
            RaiseTierCompleted();
        }
    }

    #endregion

    #region Recording

    /// <summary>The new user flow (tutorial) is finished.</summary>
    public void UnlockCompleteFunnelNUF()
    {
        SetProgressAtLeast(AchievementMetric.CompleteNuf, 1f);
    }

    /// <summary>The athlete collection changed: counts the athletes and the legends.</summary>
    public void RecordAthleteCollection()
    {
        CFUser user = AppManager.User;
        if (user == null || user.AthleteCollection == null)
        {
            return;
        }

        SetProgressAtLeast(AchievementMetric.AthletesCollected, user.AthleteCollection.Count);
        SetProgressAtLeast(AchievementMetric.LegendsMade, user.AthleteCollection.GetLegendCount());
    }

    public void UnlockCompleteAllianceTournament()
    {
        AddProgress(AchievementMetric.AllianceTournamentsCompleted, 1f);
    }

    /// <summary>A daily free gift was claimed (numGiftsClaimed: the gifts claimed so far today).</summary>
    public void UnlockDoFreeGift(int numGiftsClaimed)
    {
        if (numGiftsClaimed <= 0)
        {
            return;
        }

        AddProgress(AchievementMetric.FreeGiftsClaimed, 1f);
    }

    /// <summary>The campaign was loaded or moved on: counts the seasons completed.</summary>
    public void UnlockCompletedCampaignSeason()
    {
        CampaignModeManager campaign = AppManager.CampaignModeManager;
        if (campaign == null)
        {
            return;
        }

        SetProgressAtLeast(AchievementMetric.CampaignSeasonsCompleted, campaign.ProgressMatchSeasonToComplete);
    }

    public void UnlockDoShare(ShareType shareType)
    {
        Log.Debug("Achievement: share done ({0})", shareType);
        AddProgress(AchievementMetric.Shares, 1f);
    }

    public void RecordBeginMatch()
    {
        AddProgress(AchievementMetric.MatchesPlayed, 1f);
    }

    /// <summary>
    /// A match ended. The result is in the current match meta; wentToOvertime is a win after the
    /// fourth quarter, userEverLosing a win from behind.
    /// </summary>
    public void RecordEndMatch(bool wentToOvertime, bool userEverLosing)
    {
        MatchMeta meta = AppManager.CurrentMatchMeta;
        if (meta == null || !meta.UserWon)
        {
            return;
        }

        AddProgress(AchievementMetric.MatchesWon, 1f);

        if (wentToOvertime)
        {
            AddProgress(AchievementMetric.OvertimeWins, 1f);
        }

        if (userEverLosing)
        {
            AddProgress(AchievementMetric.ComebackWins, 1f);
        }
    }

    /// <summary>
    /// One play of a match was resolved: scoring, yards and results count for the user's offense,
    /// stops for the user's defense.
    /// </summary>
    public void RecordMatchPlayRoll(AthleteStyle playStyle, DefensivePlayStyle defensiveStyle, bool userInPossession, PlayResult result,
        float successProbability, float criticalProbability, float yardage, int pointsScored, int downsCount)
    {
        if (userInPossession)
        {
            if (pointsScored >= c_touchdownPoints)
            {
                AddProgress(AchievementMetric.Touchdowns, 1f);

                if (playStyle == AthleteStyle.ShortPass || playStyle == AthleteStyle.LongPass)
                {
                    AddProgress(AchievementMetric.PassingTouchdowns, 1f);
                }
                else if (playStyle == AthleteStyle.InsideRun || playStyle == AthleteStyle.OutsideRun)
                {
                    AddProgress(AchievementMetric.RushingTouchdowns, 1f);
                }
            }

            if (yardage > 0f)
            {
                AddProgress(AchievementMetric.YardsGained, Mathf.Round(yardage));
            }

            if (result == PlayResult.CriticalSuccess)
            {
                AddProgress(AchievementMetric.CriticalSuccesses, 1f);
            }
        }
        else if (defensiveStyle != DefensivePlayStyle.None && yardage <= 0f && pointsScored == 0
            && (result == PlayResult.Failure || result == PlayResult.CriticalFailure))
        {
            AddProgress(AchievementMetric.DefensiveStops, 1f);
        }
    }

    #endregion

    #region Private Methods

    private void EnsureLoaded()
    {
        if (m_achievements != null)
        {
            return;
        }

        m_achievementDatabase = LoadDatabase<AchievementDatabase>(AchievementDatabase.ResourcePath);
        m_tierDatabase = LoadDatabase<AchievementTierDatabase>(AchievementTierDatabase.ResourcePath);

        m_achievements = new List<UserAchievement>();
        var byId = new Dictionary<int, UserAchievement>();
        foreach (AchievementDefinition definition in m_achievementDatabase)
        {
            UserAchievement achievement = new UserAchievement(definition);
            m_achievements.Add(achievement);
            byId[definition.Id] = achievement;
        }

        foreach (AchievementTierDefinition tier in m_tierDatabase)
        {
            UserAchievement achievement;
            if (byId.TryGetValue(tier.AchievementId, out achievement))
            {
                achievement.AddTierDefinition(tier);
            }
        }

        for (int i = 0; i < m_achievements.Count; i++)
        {
            Restore(m_achievements[i]);
        }

        SortAchievements();
    }

    // The database that ships in Resources (an empty one when it is missing)
    private static T LoadDatabase<T>(string resourcePath) where T : ScriptableObject
    {
        T database = Resources.Load<T>(resourcePath);
        if (database == null)
        {
            Log.Warning("AchievementManager: no {0} at Resources/{1}", typeof(T).Name, resourcePath);
            database = ScriptableObject.CreateInstance<T>();
        }

        return database;
    }

    private static bool IsShown(UserAchievement achievement)
    {
        return achievement.Definition.Enabled && achievement.Definition.Metric != AchievementMetric.OLD_CHEEVO;
    }

    private static int SortRank(UserAchievement achievement)
    {
        switch (achievement.CurrentState)
        {
            case AchievementTierState.AwaitingCollection:
                return 0;
            case AchievementTierState.InProgress:
                return 1;
            case AchievementTierState.Complete:
                return 2;
            default:
                return 3;
        }
    }

    private void AddProgress(AchievementMetric metric, float amount)
    {
        UpdateMetric(metric, progress => progress + amount);
    }

    private void SetProgressAtLeast(AchievementMetric metric, float value)
    {
        UpdateMetric(metric, progress => Mathf.Max(progress, value));
    }

    private void UpdateMetric(AchievementMetric metric, Func<float, float> update)
    {
        bool tierReached = false;
        List<UserAchievement> achievements = Achievements;

        for (int i = 0; i < achievements.Count; i++)
        {
            UserAchievement achievement = achievements[i];
            if (achievement.Definition.Metric != metric || achievement.IsComplete || !achievement.HasCurrentTier)
            {
                continue;
            }

            bool wasTierComplete = achievement.CurrentTierIsComplete;
            float newProgress = update(achievement.CurrentProgress);
            if (newProgress == achievement.CurrentProgress)
            {
                continue;
            }

            achievement.CurrentProgress = newProgress;
            Save(achievement);

            if (!wasTierComplete && achievement.CurrentTierIsComplete)
            {
                tierReached = true;
                Log.Debug("Achievement {0} reached tier {1}", achievement.ID, achievement.CurrentTierIndex);
                ReportToPlatform(achievement);
            }
        }

        if (tierReached)
        {
            RaiseTierCompleted();
        }
    }

    // The platform's achievement (Google Play) is unlocked with the tier that the platform knows
    private static void ReportToPlatform(UserAchievement achievement)
    {
        if (string.IsNullOrEmpty(achievement.SocialPlatformAchievementID)
            || achievement.CurrentTierIndex < achievement.SocialPlatformAchievementTier
            || !Social.localUser.authenticated)
        {
            return;
        }

        Social.ReportProgress(achievement.SocialPlatformAchievementID, 100.0, null);
    }

    private void RaiseTierCompleted()
    {
        if (AchievementTierCompleted != null)
        {
            AchievementTierCompleted();
        }
    }

    private static void Save(UserAchievement achievement)
    {
        string value = string.Format(CultureInfo.InvariantCulture, "{0}|{1}", achievement.CurrentTierIndex, achievement.CurrentProgress);
        PlayerPrefs.SetString(string.Format(c_progressKeyFormat, achievement.ID), value);
    }

    private static void Restore(UserAchievement achievement)
    {
        string value = PlayerPrefs.GetString(string.Format(c_progressKeyFormat, achievement.ID), string.Empty);
        string[] parts = value.Split('|');
        if (parts.Length != 2)
        {
            return;
        }

        int tier;
        float progress;
        if (int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out tier)
            && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out progress))
        {
            achievement.SyncWithServer(tier, progress, true);
        }
    }

    #endregion
}
