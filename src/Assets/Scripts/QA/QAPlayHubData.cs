/*
 * Holds the play hub's daily bracket state and a list of trophy counts per campaign node. The data
 * is filled from server data or copied from the live managers or from another instance. Loading
 * stops at the first missing or negative entry, so the list is an unbroken run of recorded nodes.
 * SetCampaignScore trims or pads the list around the node it writes.
 */
using System.Collections.Generic;
using MelriLor.FenbeLio;

#pragma warning disable 0649
public class QAPlayHubData
{
    public bool CanContinueDailyBracket { get; set; }
    public int DailyBracketNumber { get; set; }

    private List<int> m_campaignTrophies;

    public int CurrentCampaignNode
    {
        get
        {
            // A last entry of zero or less marks a node that was reached but not won, so that node
            // is current. For example, [3, 2, 0] gives 2, and [3, 2] also gives 2, as the next
            // node.
            if (m_campaignTrophies.Count > 0 && m_campaignTrophies[m_campaignTrophies.Count - 1] <= 0)
            {
                return m_campaignTrophies.Count - 1;
            }
            return m_campaignTrophies.Count;
        }
    }

    public QAPlayHubData()
    {
        CanContinueDailyBracket = false;
        DailyBracketNumber = 0;
        m_campaignTrophies = new List<int>();
    }

    public int GetCampaignScore(int node)
    {
        // -1 means the node has no recorded score.
        if (node < 0 || node >= m_campaignTrophies.Count)
        {
            return -1;
        }

        return m_campaignTrophies[node];
    }

    public void SetCampaignScore(int node, int score)
    {
        if (node < 0)
        {
            return;
        }

        // A score of zero or less drops every node after this one. For example, [3, 2, 1, 2] with
        // node 1 and score 0 becomes [3, 2] before the write and [3, 0] after it.
        if (score <= 0)
        {
            int end = node + 1;
            while (m_campaignTrophies.Count > end)
            {
                m_campaignTrophies.RemoveLast();
            }
        }

        // Gaps are padded with 1, so [3] with node 4 and score 2 becomes [3, 1, 1, 1, 2].
        while (node >= m_campaignTrophies.Count)
        {
            m_campaignTrophies.Add(1);
        }

        m_campaignTrophies[node] = score;
    }

    public void LoadFromData(IDictionary<string, object> data)
    {
        bool canContinue;
        if (data.TryGetTypedValue("can_continue", false, out canContinue))
        {
            CanContinueDailyBracket = canContinue;
        }
        
        int bracket;
        if (data.TryGetTypedValue("bracket", 0, out bracket))
        {
            DailyBracketNumber = bracket;
        }
      
        List<object> trophies;
        if (data.TryGetTypedValue("trophies", out trophies))
        {
            m_campaignTrophies.Clear();
            for (int i = 0; i < trophies.Count; ++i)
            {
                if (trophies[i] == null)
                {
                    break;
                }

                // Each entry must be a boxed long, because unboxing needs the exact type before
                // the value is narrowed to int.
                int trophy = (int)((long)trophies[i]);
                if (trophy < 0)
                {
                    break;
                }

                m_campaignTrophies.Add(trophy);
            }
        }
    }

    public void CopyFrom(DailyBracketManager dailyBracketManager, CampaignModeManager campaignManager)
    {
        CanContinueDailyBracket = dailyBracketManager.CanContinue;
        DailyBracketNumber = dailyBracketManager.CurrentBracketTournament;

        m_campaignTrophies.Clear();
        // Only levels below ProgressMatchLevelToComplete are copied.
        for (int i = 0; i < campaignManager.ProgressMatchLevelToComplete; ++i)
        {
            m_campaignTrophies.Add(campaignManager.GetNumberOfTrophiesEarnedForLevel(i));
        }
    }

    public void CopyFrom(QAPlayHubData other)
    {
        m_campaignTrophies.Clear();
        m_campaignTrophies.AddRange(other.m_campaignTrophies);

        CanContinueDailyBracket = other.CanContinueDailyBracket;
        DailyBracketNumber = other.DailyBracketNumber;
    }
}
