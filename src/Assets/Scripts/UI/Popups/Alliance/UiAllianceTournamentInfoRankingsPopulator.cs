/*
 * Fills an alliance tournament panel: up to three top-score slots, a scrolling leaderboard, and a
 * title and speech bubble naming the leaderboard. Populate runs on enable, reads scores from the
 * alliance multiplayer manager, copies the full list into m_scores and sizes the scroll content,
 * whose rows are filled through PopulateChild. After populating, Update counts down a few frames
 * and then jumps the list to the player's own alliance. The speech bubble text is rebuilt whenever
 * it is localised.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using CF.Online;

public class UiAllianceTournamentInfoRankingsPopulator : ScrollRectContentPopulator
{
    public UiAllianceLeaderboardEntryPopulator[] Top3Ranks;
    public ScrollRectContentLayout ScrollContent;
    public GameObject Top3RanksLoadingSpinner;
    public GameObject LeaderboardLoadingSpinner;
    public LocaliseText SpeechBubbleText;
    public LocaliseText TournamentTitleText;

    private int m_value0;
    private int m_value1;

    List<CFAllianceLeaderboardScore> m_scores;

    [System.NonSerialized]
    public bool Populated = false;

    /// <summary>
    /// Frames left before jumping to the user's alliance; zero means no jump is pending.
    /// </summary>
    private int m_autoScroll;

    private void Start()
    {
        if (SpeechBubbleText != null)
        {
            SpeechBubbleText.OnLocalise.AddListener(OnSpeechBubbleTextLocalised);
        }
    }

    private void OnEnable()
    {
        Populate();
    }

    private void Update()
    {
        if (m_autoScroll > 0)
        {
            m_autoScroll--;
            if (m_autoScroll == 0)
            {
                for (int i = 0; i < m_scores.Count; ++i)
                {
                    if (m_scores[i].IsUserAlliance)
                    {
                        ScrollContent.JumpToIndex(i);
                        break;
                    }
                }
            }
        }
    }

    public void Populate()
    {
        // Populated is only set at the end of this method, so later enables keep showing the
        // earlier data.
        if (Populated)
        {
            return;
        }

        TournamentTitleText.SetKey(AppManager.AllianceMultiplayerManager.LeaderboardName);
        List<CFAllianceLeaderboardScore> scores = AppManager.AllianceMultiplayerManager.TopAllianceScores;

        if (scores == null)
        {
            Top3RanksLoadingSpinner.Show();
        }
        else
        {
            int nullonlineAllianceScores = 0;
            // Fills at most Top3Ranks.Length slots, so with 2 scores and 3 slots the third slot is
            // left as it was.
            for (int i = 0; scores != null && i < scores.Count && i < Top3Ranks.Length; ++i)
            {
                if (scores[i] == null)
                {
                    Top3Ranks[i].Hide();
                    ++nullonlineAllianceScores;
                }
                else
                {
                    Top3Ranks[i].Show();
                    Top3Ranks[i].Populate(scores[i]);
                }
            }
        }
        m_scores = new List<CFAllianceLeaderboardScore>();
        m_scores.AddRange(AppManager.AllianceMultiplayerManager.AllianceLeaderboardScores);

        if (ScrollContent.ElementCount != m_scores.Count)
        {
            ScrollContent.ElementCount = m_scores.Count;
        }
        else
        {
            ScrollContent.Repopulate();
        }

        // Update decrements this once per frame (3, 2, 1, 0), so the jump happens on the third
        // Update.
        m_autoScroll = 3;

        OnSpeechBubbleTextLocalised();

        Populated = true;
    }

    public override void PopulateChild(GameObject child, int index)
    {
        UiAllianceLeaderboardEntryPopulator entryPopulator = child.GetComponentInChildren<UiAllianceLeaderboardEntryPopulator>();

        if (entryPopulator != null && index >= 0 && m_scores != null && index < m_scores.Count)
        {
            entryPopulator.Populate(m_scores[index]);
        }
    }

    #region Events
    private void OnSpeechBubbleTextLocalised()
    {
        if (SpeechBubbleText != null)
        {
            string leaderboardName = AppManager.DatabaseManager.LanguageDatabase.Translate(AppManager.AllianceMultiplayerManager.LeaderboardName);
            // The localised text holds a format slot that receives the translated leaderboard
            // name.
            SpeechBubbleText.OverrideText = string.Format(SpeechBubbleText.LocalisedText, leaderboardName);
        }
    }

    #endregion Events
}
