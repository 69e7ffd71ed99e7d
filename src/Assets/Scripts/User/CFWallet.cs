using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The user's currencies: premium (gold) and soft (silver) currency, training points, recruit
/// points, scout tickets, new talent tokens and the pep talks of each coach skill. The server's
/// wallet data names them pc, sc, tp, rp, gt1, ntt and pt0, pt1...; a wallet is also used to
/// hold a reward or the difference between two wallets.
/// </summary>
public class CFWallet
{
    #region Constants
    public const string PremiumCurrencyKey = "pc";
    public const string SoftCurrencyKey = "sc";
    public const string TrainingPointsKey = "tp";
    public const string RecruitPointsKey = "rp";
    public const string PremiumScoutTicketsKey = "gt1";
    public const string NewTalentTokensKey = "ntt";
    public const string PepTalkKeyPrefix = "pt";

    /// <summary>
    /// The number of pep talk slots (one per coach skill).
    /// </summary>
    public const int NumPepTalks = 9;

    private static readonly string[] s_currencyKeys = new string[]
    {
        PremiumCurrencyKey, SoftCurrencyKey, TrainingPointsKey, RecruitPointsKey, PremiumScoutTicketsKey, NewTalentTokensKey
    };
    #endregion Constants

    #region Fields
    private int[] m_currencies = new int[(int)CurrencyType.END];
    private int[] m_pepTalks = new int[NumPepTalks];
    #endregion Fields

    #region Properties
    public int PremiumCurrency { get { return m_currencies[(int)CurrencyType.Premium]; } }
    public int SoftCurrency { get { return m_currencies[(int)CurrencyType.Soft]; } }
    public int TrainingPoints { get { return m_currencies[(int)CurrencyType.TrainingPoints]; } }
    public int RecruitPoints { get { return m_currencies[(int)CurrencyType.RecruitPoints]; } }
    public int PremiumScoutTickets { get { return m_currencies[(int)CurrencyType.PremiumScoutTokens]; } }
    public int NewTalentTokens { get { return m_currencies[(int)CurrencyType.NewTalentTokens]; } }
    #endregion Properties

    #region Methods
    /// <summary>
    /// The amount of a currency.
    /// </summary>
    public int GetCurrency(CurrencyType type)
    {
        int index = (int)type;
        if (index < 0 || index >= m_currencies.Length)
        {
            return 0;
        }

        return m_currencies[index];
    }

    /// <summary>
    /// The pep talks of a coach skill (by the skill's id).
    /// </summary>
    public int PepTalks(int coachSkillId)
    {
        if (coachSkillId < 0 || coachSkillId >= m_pepTalks.Length)
        {
            return 0;
        }

        return m_pepTalks[coachSkillId];
    }

    /// <summary>
    /// Reads the wallet from the server's data. A partial update only changes the amounts that
    /// the data names; a full one sets the others to zero.
    /// </summary>
    public void LoadFromData(IDictionary<string, object> data, bool partial)
    {
        if (data == null)
        {
            return;
        }

        for (int i = 0; i < s_currencyKeys.Length; i++)
        {
            m_currencies[i] = ReadAmount(data, s_currencyKeys[i], partial ? m_currencies[i] : 0);
        }

        for (int i = 0; i < m_pepTalks.Length; i++)
        {
            m_pepTalks[i] = ReadAmount(data, PepTalkKeyPrefix + i, partial ? m_pepTalks[i] : 0);
        }
    }

    /// <summary>
    /// Reads the wallet from the server's data (see LoadFromData) and returns what it gained:
    /// the new amounts less the old ones.
    /// </summary>
    public CFWallet LoadFromDataWithDelta(IDictionary<string, object> data, bool partial)
    {
        CFWallet previous = new CFWallet();
        previous.CopyFrom(this);

        LoadFromData(data, partial);

        CFWallet delta = new CFWallet();
        delta.CopyFrom(this);
        delta.SubtractDelta(previous);
        return delta;
    }

    /// <summary>
    /// Makes this wallet hold the same amounts as another.
    /// </summary>
    public void CopyFrom(CFWallet other)
    {
        if (other == null)
        {
            return;
        }

        Array.Copy(other.m_currencies, m_currencies, m_currencies.Length);
        Array.Copy(other.m_pepTalks, m_pepTalks, m_pepTalks.Length);
    }

    /// <summary>
    /// Takes another wallet's amounts away from this one, leaving the difference.
    /// </summary>
    public void SubtractDelta(CFWallet other)
    {
        if (other == null)
        {
            return;
        }

        for (int i = 0; i < m_currencies.Length; i++)
        {
            m_currencies[i] -= other.m_currencies[i];
        }

        for (int i = 0; i < m_pepTalks.Length; i++)
        {
            m_pepTalks[i] -= other.m_pepTalks[i];
        }
    }

    private static int ReadAmount(IDictionary<string, object> data, string key, int defaultValue)
    {
        object value;
        if (!data.TryGetValue(key, out value) || value == null)
        {
            return defaultValue;
        }

        try
        {
            return Convert.ToInt32(value);
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }
    #endregion Methods
}
