/*
 * Drives the alliance treasury panel. With no current treasury event it shows a loading state;
 * otherwise it fills in the countdown, the progress toward the next boost level and the boost
 * earned from the previous event. Populating runs as a coroutine guarded by m_populateRoutine, so
 * only one runs at a time. It is triggered on enable, by the treasury manager's refresh event, and
 * from Update once an event appears. Update also refreshes the timer each frame, rewriting the
 * text only when the second count changes and falling back to loading once time runs out.
 */
using CF;
using MelriLor.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceTreasuryManager : MonoBehaviour
{
    /// <summary>
    /// Shows wins, target and the translated wins label with group separators. For example, 1234,
    /// 2000 and "Wins" give "1,234 / 2,000 Wins" in an English culture.
    /// </summary>
    private const string WINS_BAR_FORMAT = "{0:N0} / {1:N0} {2}";

    public UITab AllianceRewardsTab;

    public SmartText TimerText;

    [Header("Next Bonus")]
    public Text NextBonusWinsText;
    public Text NextBonusLevelText;
    public Slider NextBonusBar;

    [Header("Current Bonus")]
    public UiAllianceBoostIconPopulator BoostIcon;
    public Text CurrentBonusInfoText;

    public GameObject LoadingState;
    public GameObject NextBonusParent;
    public GameObject CurrentBonusParent;
    public GameObject InfoButton;

    private AllianceTreasuryManager m_treasuryManager;
    private bool m_updateTimer;
    /// <summary>
    /// Last second count written, so the timer text is only rebuilt when the value changes.
    /// </summary>
    private int m_prevTime;
    private string m_timerFormat;
    private string m_winsFormat;
    /// <summary>
    /// Set when populating found no current event. While it is set, Update polls HasCurrentEvent
    /// and repopulates once an event exists.
    /// </summary>
    private bool m_noEvent;
    private Coroutine m_populateRoutine;
    /// <summary>
    /// Set at the end of PopulateState so that Populate can tell whether the coroutine already ran
    /// to completion.
    /// </summary>
    private bool m_populateFinished;

    private void Awake()
    {
        m_treasuryManager = AppManager.AllianceTreasuryManager;
        m_timerFormat = AppManager.DatabaseManager.LanguageDatabase.Translate("Common_Timer_EndsIn");
        m_winsFormat = AppManager.DatabaseManager.LanguageDatabase.Translate("Treasury_Wins");
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps Populate off the manager's event while
    /// the panel is inactive.
    /// </summary>
    private void OnEnable()
    {
        m_treasuryManager.OnEventsRefreshed += Populate;
        Populate();
    }

    private void OnDisable()
    {
        m_treasuryManager.OnEventsRefreshed -= Populate;
        if (m_populateRoutine != null)
        {
            // Stopping and clearing the routine lets the next enable start a fresh populate.
            StopCoroutine(m_populateRoutine);
        }

        m_populateRoutine = null;
    }

    private void Update()
    {
        if (m_updateTimer)
        {
            PopulateTimer();
        }

        if (m_noEvent && m_treasuryManager.HasCurrentEvent)
        {
            m_noEvent = false;
            Populate();
        }
    }

    public void PopulateTimer()
    {
        int tsec = m_treasuryManager.GetTimeRemaining();
        // A negative count means the event has ended, so timer updates stop and the panel shows
        // loading. m_noEvent is not set here, so loading stays until a refresh event or a
        // re-enable calls Populate.
        if (tsec < 0)
        {
            m_updateTimer = false;
            TimerText.SetText(string.Empty);
            ShowLoadingState();
            return;
        }

        if (m_prevTime == tsec)
        {
            return;
        }

        m_prevTime = tsec;

        string timeRemaining = CFUtilities.GetFormattedTimeRemaining(tsec);

        string str = string.Format(m_timerFormat, timeRemaining);
        TimerText.SetText(str);
    }

    /// <summary>
    /// PopulateState has no yield before its end, so StartCoroutine runs it to completion
    /// immediately. It clears m_populateRoutine itself, but the return value of StartCoroutine then
    /// overwrites the field. Checking m_populateFinished clears it again; otherwise every later
    /// call would be ignored.
    /// </summary>
    public void Populate()
    {
        if (m_populateRoutine == null)
        {
            m_populateFinished = false;
            m_populateRoutine = StartCoroutine(PopulateState());
            if (m_populateFinished)
            {
                m_populateRoutine = null;
            }
        }
    }

    private IEnumerator PopulateState()
    {
        if (!m_treasuryManager.HasCurrentEvent)
        {
            m_noEvent = true;
            m_updateTimer = false;
            TimerText.SetText(string.Empty);
            ShowLoadingState();

            m_populateRoutine = null;
            m_populateFinished = true;
            yield break;
        }

        m_updateTimer = true;
        ShowActiveState();

        AllianceBoostDatabase boostDatabase = AppManager.DatabaseManager.AllianceBoostDatabase;
        AllianceTreasuryEvent currentEvent = m_treasuryManager.CurrentEvent;

        int wins = currentEvent.Wins;
        // The level comes from current wins, and maxWins is the win target for that level. For
        // example, 7 wins with a target of 10 shows "7 / 10" and a bar at 70%. Wins at or above
        // the target show the translated max label instead.
        int level = boostDatabase.GetLevelForWins(wins);
        int maxWins = boostDatabase.GetMaxWinsForLevel(level);

        if (NextBonusBar != null)
        {
            NextBonusBar.maxValue = maxWins;
            NextBonusBar.value = wins;
        }

        if (wins < maxWins)
        {
            string bonusWins = string.Format(WINS_BAR_FORMAT, wins, maxWins, m_winsFormat);
            NextBonusWinsText.SetText(bonusWins);
        }
        else
        {
            NextBonusWinsText.SetText(AppManager.DatabaseManager.LanguageDatabase.Translate("Common_Max"));
        }

        NextBonusLevelText.SetText(level.ToString("N0"));

        // The active boost comes from the previous event, with its level derived from that event's
        // wins. The description appears only when a boost exists and its stored BoostLevel is
        // above zero.
        AllianceTreasuryEvent prevEvent = m_treasuryManager.PreviousEvent;
        int prevLevel = boostDatabase.GetLevelForWins(prevEvent.Wins);
        BoostIcon.Populate(prevEvent.Boost, prevLevel);

        if (prevEvent.Boost != null &&
            prevEvent.BoostLevel > 0)
        {
            CurrentBonusInfoText.SetText(prevEvent.Boost.GetLocalisedDescriptionForLevel(prevLevel));
        }
        else
        {
            CurrentBonusInfoText.SetText(AppManager.DatabaseManager.LanguageDatabase.Translate("AllianceBoost_None"));
        }

        m_populateRoutine = null;
        m_populateFinished = true;
    }

    private void ShowLoadingState()
    {
        TimerText.SetText(string.Empty);
        LoadingState.Show();
        CurrentBonusParent.Hide();
        NextBonusParent.Hide();
        InfoButton.Hide();
    }

    private void ShowActiveState()
    {
        LoadingState.Hide();
        CurrentBonusParent.Show();
        NextBonusParent.Show();
        InfoButton.Show();
    }
}
