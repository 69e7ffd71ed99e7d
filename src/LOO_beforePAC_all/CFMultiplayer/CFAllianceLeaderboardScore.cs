/*
 * Represents one alliance's row on a tournament leaderboard, filled from constructor values, a
 * server dictionary or the user's own alliance. Tier is derived from rank through a tournament's
 * GetTierForRank, so it stays -1, or keeps its old value, until a tournament supplies a match.
 * CompareTo orders rows by score, highest first, and breaks ties by the lower rank.
 */
using UnityEngine;
using System.Collections.Generic;
using MelriLor.FenbeLio;

public class CFAllianceLeaderboardScore : System.IComparable<CFAllianceLeaderboardScore>
{
    public CFAllianceLeaderboardScore(long allianceID, string allianceName, long score, int rank, int color, int logo)
    {
        AllianceID = allianceID;
        Score = score;
        AllianceName = allianceName;
        m_rank = rank;
        // Stays -1 until a tier is found; this constructor sets m_rank directly and skips the tier
        // lookup that the Rank setter does.
        Tier = -1;

        AllianceLogo = logo;
        AllianceColor = color;
        IsUserAlliance = false;
    }

    public CFAllianceLeaderboardScore()
    {
        
    }

    public CFAllianceLeaderboardScore(TournamentEvent te, IDictionary<string, object> data)
    {
        LoadFromData(te, data);
    }

    public long AllianceID { get; private set; }
    public string AllianceName { get; private set; }
    public long Score { get; set; }
    public int Tier { get; set; }
    public int AllianceLogo { get; private set; }
    public int AllianceColor { get; private set; }
    public bool IsUserAlliance { get; private set; }
    private int m_rank;

    /// <summary>
    /// Setting Rank re-derives Tier from the current alliance tournament; with no tournament or no
    /// matching tier, Tier keeps its old value.
    /// </summary>
    public int Rank { 
        get {
            return m_rank;
        } 
        set {
            m_rank = value;
            var te = AppManager.AllianceMultiplayerManager.CurrentAllianceTournament;
            if (te != null) {
                var tier = te.GetTierForRank(1, m_rank);
                if (tier != null) {
                    Tier = tier.ID;
                }
            }
        }
    }

    /// <summary>
    /// Copies the identity fields from the user's alliance but keeps rank, score and tier.
    /// </summary>
    public void SetUserAlliance()
    {
        AllianceData data = AppManager.AllianceManager.Alliance;
        IsUserAlliance = true;
        AllianceID = data.AllianceId;
        AllianceName = data.Name;
        AllianceLogo = data.Icon;
        AllianceColor = data.Color;
    }

    /// <summary>
    /// Writes m_rank directly, so the tier lookup is skipped and the other entry's tier is taken as
    /// it is.
    /// </summary>
    public void UpdateRankAndScore(CFAllianceLeaderboardScore other)
    {
        m_rank = other.m_rank;
        Score = other.Score;
        Tier = other.Tier;
    }

    public void LoadFromData(TournamentEvent te, IDictionary<string, object> data)
    {
        string allianceName;
        long allianceID;
        long score;
        int rank;

        // Fields are replaced only when alliance_id, score and rank are all present. Otherwise the
        // previous values stay, yet the tier is still recomputed from the current rank, so te must
        // not be null.
        if (Helpers.TryGetTypedValue(data, "alliance_id", out allianceID) &&
            Helpers.TryGetTypedValue(data, "score", out score) &&
            Helpers.TryGetTypedValue(data, "rank", out rank)) {
            int logo;
            Helpers.TryGetNumericValue(data, "alliance_logo", 0, out logo);
            int color;
            Helpers.TryGetNumericValue(data, "alliance_colour", 0, out color);
            if (Helpers.TryGetTypedValue(data, "alliance_name", out allianceName)) {
                // A name containing % is treated as URL-escaped and decoded, for example %20
                // becomes a space.
                if (!string.IsNullOrEmpty(allianceName) && allianceName.Contains("%")) {
                    allianceName = WWW.UnEscapeURL(allianceName);
                }
				AllianceName = allianceName;
			} else {
				AllianceName = "UNKNOWN";
			}
            AllianceID = allianceID;
			Score = score;
            m_rank = rank;
            AllianceLogo = logo;
            AllianceColor = color;
        }

        var tier = te.GetTierForRank(1, Rank);
        if (tier != null) {
            Tier = tier.ID;
        }
        IsUserAlliance = false;
    }

    public void ClearScore()
    {
        Score = 0;
        m_rank = -1;
        Tier = 0;
    }

    /// <summary>
    /// other.Score.CompareTo(Score) reverses the usual order: a row with 500 compared against one
    /// with 300 gives a negative result, so 500 sorts first.
    /// </summary>
    public int CompareTo(CFAllianceLeaderboardScore other)
    {
        int compareScores = other.Score.CompareTo(Score);

        if (compareScores == 0)
        {
            return Rank.CompareTo(other.Rank);
        }
        else
        {
            return compareScores;
        }
    }

}
