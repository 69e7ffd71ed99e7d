/*
 * Shows a division leaderboard with the top three entries in fixed slots, the full score list in a
 * scrolling view, and a speech bubble whose text depends on the player's rank and tier. Populate
 * copies the leaderboard scores into m_scores. PopulateChild reads that list for each row, and
 * Update uses it to scroll to the player's own entry a few frames later. The bubble's localised
 * text is a format string filled from m_value0 and m_value1, so those values must be computed
 * before OnSpeechBubbleTextLocalised runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class UiTournamentInfoRankingsPopulator : ScrollRectContentPopulator
{
    public LocaliseText DivisionName;
    public UiLeaderboardEntryPopulator[] Top3Ranks;
    public ScrollRectContentLayout ScrollContent;
    public GameObject Top3RanksLoadingSpinner;
    public GameObject LeaderboardLoadingSpinner;
    public LocaliseText SpeechBubbleText;
    /// <summary>
    /// First bubble format argument: the score gap to first place or the number of places to climb,
    /// depending on the case chosen in Populate.
    /// </summary>
    private int m_value0;
    /// <summary>
    /// Second bubble format argument, set only in the lower-tier case to the tier number minus one.
    /// </summary>
    private int m_value1;

    [System.NonSerialized]
    public bool Populated;

    private List<CFLeaderboardScore> m_scores;
    /// <summary>
    /// Update calls left before the auto-scroll fires; zero means idle.
    /// </summary>
    private int m_autoScroll;

    private void OnStart()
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

    void Update()
    {
        // Counts down once per Update, so the value 3 set in Populate jumps on the third Update
        // after it. Only the first entry flagged IsUser is targeted, and nothing happens if no
        // entry is flagged.
        if (m_autoScroll > 0)
        {
            --m_autoScroll;

            if (m_autoScroll == 0)
            {
                for (int i = 0; i < m_scores.Count; ++i)
                {
                    if (m_scores[i].IsUser)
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
        if (Populated)
        {
            return;
        }

        DivisionName.SetKey(string.Format("Tournament_Division_{0}", AppManager.MultiplayerManager.CurrentDivision));

        List<CFLeaderboardScore> topScores = AppManager.MultiplayerManager.TopScores;

        // With fewer than three top scores the spinner is shown and the slots that do have scores
        // are hidden.
        if (topScores == null || topScores.Count < 3)
        {
            Top3RanksLoadingSpinner.Show();

            for (int j = 0; topScores != null && j < topScores.Count && j < Top3Ranks.Length; ++j)
            {
                Top3Ranks[j].Hide();
            }
        }
        else
        {
            Top3RanksLoadingSpinner.Hide();

            for (int j = 0; topScores != null && j < topScores.Count && j < Top3Ranks.Length; ++j)
            {
                Top3Ranks[j].Show();
                Top3Ranks[j].Populate(topScores[j]);
            }
        }

        // A new list is built on each call, so m_scores is a separate list from the manager's
        // LeaderboardScores.
        m_scores = new List<CFLeaderboardScore>();
        m_scores.AddRange(AppManager.MultiplayerManager.LeaderboardScores);

        if (ScrollContent.ElementCount != m_scores.Count)
        {
            ScrollContent.ElementCount = m_scores.Count;
        }
        else
        {
            ScrollContent.Repopulate();
        }

        m_autoScroll = 3;

        LeaderboardLoadingSpinner.SetVisible(m_scores.Count == 0);

        CFLeaderboardScore user = AppManager.MultiplayerManager.UserScore;

        if (user == null || user.Rank <= 0)
        {
            SpeechBubbleText.SetKey("Tournament_Info_Speech_NoRank");
        }
        else if (user.Rank == 1)
        {
            SpeechBubbleText.SetKey("Tournament_Info_Speech_First");
        }
        else if (user.Tier == 1)
        {
            //calculate value then set speech bubble
            CFLeaderboardScore topScore = null;
            if (AppManager.MultiplayerManager.TopScores != null && AppManager.MultiplayerManager.TopScores.Count > 0)
            {
                topScore = AppManager.MultiplayerManager.TopScores[0];
            }
            // For example, a top score of 1500 and a user score of 1200 give 301, one more than
            // the gap; with no top score it falls back to 1.
            m_value0 = topScore != null ? (int)(topScore.Score - user.Score) + 1 : 1;
            SpeechBubbleText.SetKey("Tournament_Info_Speech_Tier1");
        }
        else
        {
            //calculate value then set speech bubble
            TournamentTier lowerTier = AppManager.MultiplayerManager.CurrentTournament.GetTier(user.Division, user.Tier);
            // For example, rank 57 in a tier whose MinRank is 51 gives 7; if no tier is found it
            // uses rank minus one. Tier 3 gives m_value1 = 2.
            m_value0 = lowerTier != null ? user.Rank - lowerTier.MinRank + 1 : user.Rank - 1;
            m_value1 = user.Tier - 1;

            if (m_value0 == 1)
            {
                SpeechBubbleText.SetKey("Tournament_Info_Speech_LowerTier1");
            }
            else
            {
                SpeechBubbleText.SetKey("Tournament_Info_Speech_LowerTeir");
            }
        }

        // Formats immediately with the values just computed instead of waiting for the OnLocalise
        // event.
        OnSpeechBubbleTextLocalised();

        Populated = true;
    }

    public override void PopulateChild(GameObject child, int index)
    {
        UiLeaderboardEntryPopulator populator = child.GetComponentInChildren<UiLeaderboardEntryPopulator>();
        if (populator != null && index >= 0 && m_scores != null && index < m_scores.Count)
        {
            populator.Populate(m_scores[index]);
        }
    }

    private void OnSpeechBubbleTextLocalised()
    {
        if (SpeechBubbleText != null)
        {
            // LocalisedText is used as a format string whose {0} and {1} placeholders take
            // m_value0 and m_value1.
            SpeechBubbleText.OverrideText = string.Format(SpeechBubbleText.LocalisedText, m_value0, m_value1);
        }
    }
}
