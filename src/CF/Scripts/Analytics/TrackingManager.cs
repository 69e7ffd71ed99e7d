using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Analytics;
using MelriLor.Core;

/// <summary>
/// The game's tracking: keeps the device's tracking counters (<see cref="Storage"/>) and turns
/// what the player does (funnel steps, matches, shares, rewards...) into analytics events, which
/// <see cref="MelriLor.Analytics.Analytics"/> hands to Unity Analytics and AppsFlyer.
/// </summary>
public class TrackingManager
{
    #region Constants

    private const string c_appsFlyerDevKey = "cf-appsflyer";

    // Storage keys of the counters that tracking keeps
    private const string c_numSessionsKey = "a:ns";
    private const string c_levelsStartedKey = "a:ls";
    private const string c_levelsEndedKey = "a:le";
    private const string c_normalMatchesFinishedKey = "a:nmf";
    private const string c_campaignLevelKey = "a:cl";
    private const string c_funnelKeyFormat = "f:{0}:{1}";

    // Event names
    private const string c_nufFunnelEvent = "funnel.nuf";
    private const string c_matchFunnelEvent = "funnel.match";
    private const string c_tournamentFunnelEvent = "funnel.tournament";
    private const string c_allianceFunnelEvent = "funnel.alliance";
    private const string c_notificationsFunnelEvent = "funnel.notifications";
    private const string c_bracketFunnelEvent = "funnel.bracket";

    #endregion

    private readonly TrackingStorage m_storage = new TrackingStorage();
    private bool m_initialised;

    #region Properties

    public TrackingStorage Storage { get { return m_storage; } }

    /// <summary>True once the analytics providers are set up and the session is counted (from the start).</summary>
    public bool Initialised { get { return m_initialised; } }

    #endregion

    #region Set up

    public TrackingManager()
    {
        Initialise(null);
    }

    /// <summary>
    /// Registers the analytics providers, counts this session and sends the session start (done
    /// when the manager is made). Later calls only set the user id that the events are sent for;
    /// without one, the logged in user's id is taken at the first event after login.
    /// </summary>
    public void Initialise(string userId)
    {
        Analytics analytics = Analytics.Instance;

        if (!m_initialised)
        {
            analytics.AddProvider(new UnityAnalyticsProvider());
            analytics.AddProvider(new AppsFlyerAnalyticsProvider(c_appsFlyerDevKey, Application.identifier, new CFAppsFlyerProcessor()));
        }

        if (!string.IsNullOrEmpty(userId))
        {
            analytics.SetUserID(userId);
        }

        if (m_initialised)
        {
            return;
        }

        int sessions = m_storage.IncrementInt(c_numSessionsKey, 1);
        m_initialised = true;

        Send(new AnalyticEvent("Session Start")
            .AddAttribute("Session", sessions)
            .AddAttribute("Version", Application.version));
    }

    #endregion

    #region Funnels

    public void LogNufFunnelEvent(NufFunnelStep step)
    {
        LogFunnelStep(c_nufFunnelEvent, (int)step, step.ToString(), true);
    }

    public void LogMatchFunnelEvent(MatchFunnelStep step)
    {
        if (step == MatchFunnelStep.NONE)
        {
            return;
        }

        LogFunnelStep(c_matchFunnelEvent, (int)step, step.ToString(), true);
    }

    public void LogTournamentJoinFunnelEvent(TournamentJoinFunnelStep step)
    {
        LogFunnelStep(c_tournamentFunnelEvent, (int)step, step.ToString(), false);
    }

    public void LogAllianceJoinFunnelEvent(AllianceJoinFunnelStep step)
    {
        LogFunnelStep(c_allianceFunnelEvent, (int)step, step.ToString(), false);
    }

    public void LogEnableNotifiationsFunnel(EnableNotificationsFunnelStep step)
    {
        LogFunnelStep(c_notificationsFunnelEvent, (int)step, step.ToString(), false);
    }

    /// <summary>
    /// Logs the start of a daily bracket tournament (once for each bracket number).
    /// </summary>
    public void LogBracketFunnel(int bracket)
    {
        LogFunnelStep(c_bracketFunnelEvent, bracket, "Bracket" + bracket, true);
    }

    #endregion

    #region Matches and progress

    /// <summary>A match starts: counted by the caller in "a:ls".</summary>
    public void SendLevelStart()
    {
        Send(new AnalyticEvent("Level Start")
            .AddAttribute("LevelsStarted", m_storage.GetInt(c_levelsStartedKey, 0)));
    }

    /// <summary>A match ends: counted by the caller in "a:le"; the finished matches are counted here.</summary>
    public void SendLevelEnd()
    {
        int matchesFinished = m_storage.IncrementInt(c_normalMatchesFinishedKey, 1);

        Send(new AnalyticEvent("Level End")
            .AddAttribute("LevelsEnded", m_storage.GetInt(c_levelsEndedKey, 0))
            .AddAttribute("MatchesFinished", matchesFinished));
    }

    /// <summary>
    /// Reports the campaign level the player has reached, when it is higher than the last one reported.
    /// </summary>
    public void LogCampaignLevel(int level)
    {
        if (level <= m_storage.GetInt(c_campaignLevelKey, 0))
        {
            return;
        }

        m_storage.SetInt(c_campaignLevelKey, level);
        Send(new AnalyticEvent("Campaign Level").AddAttribute("Level", level));
    }

    /// <summary>
    /// A limited time event (tournament) ended for the player, with the place and rewards reached.
    /// </summary>
    public void LogLTEEnd(long lteId, int division, int tier, long rank, int premiumCurrency, int softCurrency)
    {
        Send(new AnalyticEvent("LTE End")
            .AddAttribute("LTEID", lteId)
            .AddAttribute("Division", division)
            .AddAttribute("Tier", tier)
            .AddAttribute("Rank", rank)
            .AddAttribute("PremiumCurrency", premiumCurrency)
            .AddAttribute("SoftCurrency", softCurrency));
    }

    #endregion

    #region Rewards and ads

    /// <summary>
    /// Logs the currencies a reward gave, one attribute per currency that was gained.
    /// </summary>
    public void LogCurrenciesGained(string source, CFWallet gained)
    {
        if (gained == null)
        {
            return;
        }

        AnalyticEvent currencyEvent = new AnalyticEvent("Currencies Gained").AddAttribute("Source", source ?? string.Empty);
        bool anyGained = false;

        foreach (CurrencyType currency in Enum.GetValues(typeof(CurrencyType)))
        {
            int amount = gained.GetCurrency(currency);
            if (amount > 0)
            {
                currencyEvent.AddAttribute(currency.ToString(), amount);
                anyGained = true;
            }
        }

        if (anyGained)
        {
            Send(currencyEvent);
        }
    }

    /// <summary>A rewarded video (IVI) was watched to the end.</summary>
    public void LogCompletedIvi(string placement)
    {
        Send(new AnalyticEvent("Completed IVI").AddAttribute("Placement", placement ?? string.Empty));
    }

    /// <summary>A rewarded video (IVI) was closed before its end.</summary>
    public void LogIncompleteIvi(string placement)
    {
        Send(new AnalyticEvent("Incomplete IVI").AddAttribute("Placement", placement ?? string.Empty));
    }

    #endregion

    #region Social

    public void LogSocialShare(string provider, string shareType, string sceneName)
    {
        Send(new AnalyticEvent("Social Share")
            .AddAttribute("Provider", provider ?? string.Empty)
            .AddAttribute("ShareType", shareType ?? string.Empty)
            .AddAttribute("Scene", sceneName ?? string.Empty));
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Sends a funnel event for a step; a step that counts once is sent only the first time it is reached.
    /// </summary>
    private void LogFunnelStep(string funnelName, int step, string stepName, bool onceOnly)
    {
        if (onceOnly)
        {
            string key = string.Format(c_funnelKeyFormat, funnelName, step);
            if (m_storage.GetInt(key, 0) != 0)
            {
                return;
            }

            m_storage.SetInt(key, 1);
        }

        Send(new AnalyticEvent(funnelName)
            .AddAttribute("Progression", step)
            .AddAttribute("Step", stepName));
    }

    private void Send(AnalyticEvent analyticEvent)
    {
        Analytics analytics = Analytics.Instance;
        if (string.IsNullOrEmpty(analytics.UserID) && AppManager.Exists && AppManager.User != null && AppManager.User.ID > 0)
        {
            analytics.SetUserID(AppManager.User.ID.ToString());
        }

        analytics.Send(analyticEvent);
    }

    #endregion
}
