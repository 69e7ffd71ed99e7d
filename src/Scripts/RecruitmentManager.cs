using System;
using System.Collections.Generic;

using CF.Online;
using MelriLor.FenbeLio;

/// <summary>
/// Recruiting (the gacha): the talent that the last recruit drafted, which the talent takeover shows;
/// the id of the gacha being run, so that a recruit the user never saw is told apart from the ones
/// seen; the odds of each rarity; and when the next free scout is due.
/// </summary>
public class RecruitmentManager
{
    private List<AthleteRecruitData> m_draftedAthletes = new List<AthleteRecruitData>();
    private List<PlayRecruitData> m_draftedPlays = new List<PlayRecruitData>();
    private readonly GachaChanceData m_gachaChances = new GachaChanceData();
    private long m_nextFreeScoutTime;

    #region Properties
    /// <summary>The id of the gacha being run, which the recruit request sends to the server.</summary>
    public string GachaID { get; set; }

    /// <summary>The chance of each rarity, by kind of recruit.</summary>
    public GachaChanceData GachaChances
    {
        get { return m_gachaChances; }
    }

    /// <summary>The athletes that the last recruit drafted.</summary>
    public List<AthleteRecruitData> DraftedAthletes
    {
        get { return m_draftedAthletes; }
    }

    /// <summary>The plays that the last recruit drafted.</summary>
    public List<PlayRecruitData> DraftedPlays
    {
        get { return m_draftedPlays; }
    }

    /// <summary>Server time (epoch seconds) at which the next free scout is due.</summary>
    public long NextFreeScoutTime
    {
        get { return m_nextFreeScoutTime; }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Takes the talent that a recruit drafted. The user sees it now, so its gacha is not a missed one.
    /// </summary>
    public void SetDraftedTalent(List<AthleteRecruitData> athletes, List<PlayRecruitData> plays)
    {
        m_draftedAthletes = athletes ?? new List<AthleteRecruitData>();
        m_draftedPlays = plays ?? new List<PlayRecruitData>();

        if (!string.IsNullOrEmpty(GachaID) && AppManager.Exists && AppManager.MissedGachaManager != null)
        {
            AppManager.MissedGachaManager.LastSeenGachaId = GachaID;
        }
    }

    /// <summary>Takes the recruit status that the server sends: when the next free scout is due.</summary>
    public void LoadFromData(IDictionary<string, object> data)
    {
        if (data == null)
        {
            return;
        }

        data.TryGetNumericValue("next_free_scout", m_nextFreeScoutTime, out m_nextFreeScoutTime);
    }

    /// <summary>The athletes that a finished campaign season rewarded become the talent to show.</summary>
    public void PostCampaignSeason()
    {
        CampaignService campaignService = AppManager.OnlineServiceManager.GetCFService<CampaignService>();
        m_draftedAthletes = campaignService.DraftedAthletes != null
            ? new List<AthleteRecruitData>(campaignService.DraftedAthletes)
            : new List<AthleteRecruitData>();
        m_draftedPlays = new List<PlayRecruitData>();
    }

    /// <summary>Seconds until the next free scout; 0 when one is available.</summary>
    public int ScoutTimeRemaining()
    {
        long remaining = m_nextFreeScoutTime - CFUtilities.GetCurrentServerTime();
        return remaining > 0 ? (int)Math.Min(remaining, int.MaxValue) : 0;
    }
    #endregion
}
