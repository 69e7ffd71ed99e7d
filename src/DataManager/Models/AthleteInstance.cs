/*
 * Holds one athlete's progress (level, evolution level, dream progress, duplicates and legend
 * status) on top of a definition and appearance, and turns that into stats and upgrade checks.
 * Initialise or LoadFromData fills the state. The stat properties scale the definition's base
 * values through GetPowerForLevel, which combines the definition's level power, a legend bonus
 * fetched lazily from the owner and a flat dream bonus. CanEvolve and CanMakeLegend add up costs
 * from the user's cost row and compare them with the current user's wallet, but spend nothing.
 * Skills and dreams are looked up through AppManager's databases.
 */
using UnityEngine;
using System.Collections;
using MelriLor;
using MelriLor.Core;
using MelriLor.SaveLoad.Providers;
using System.Collections.Generic;
using MelriLor.FenbeLio;
using CoinFootball.Core;
using CoinFootball.UI;
using FullSerializer;
using CoinFootball;

public class AthleteInstance
{
    public AthleteInstance()
    {
        SeenOnAthleteSelection = false;
    }

    static readonly Dictionary<AthletePosition, string> AthletePositionTexts = new Dictionary<AthletePosition, string>()
    {
        { AthletePosition.QB, "Quarter Back" },
        { AthletePosition.RB, "Running Back" },
        { AthletePosition.WR, "Wide Receiver" },
        { AthletePosition.TE, "Tight End" },
        { AthletePosition.C, "Center" },
        { AthletePosition.MLB, "Middle Linebacker" },
        { AthletePosition.OLB, "Outside Linebacker" },
        { AthletePosition.CB, "Corner Back" },
        { AthletePosition.S, "Safety" },
        { AthletePosition.DT, "Defensive Tackle" },
    };

    private int m_level;
    private int m_evoLevel;

    private AthleteDefinition m_athleteDefinition;
    private AthleteAppearance m_athleteAppearance;

    private float m_dreamProgress;
    private bool m_isLegend;
    private int m_numDupes;

    private CFPlayer m_userOrOpponentOwner;

    /// <summary>
    /// Minus one means the bonus has not been fetched yet; the first read of
    /// PercentageBoostFromLegendBonus fills it, and CopyFrom carries the cached value across.
    /// </summary>
    private int m_percentageBoostFromLegendBonus = -1;

    public int Level { get { return m_level; } }
    public int EvoLevel { get { return m_evoLevel; } }
    public AthleteDefinition Definition { get { return m_athleteDefinition; } }
    public AthleteAppearance Appearance { get { return m_athleteAppearance; } }
    public float DreamProgressProportion { get { return m_dreamProgress; } }
    /// <summary>
    /// Turns the stored 0–1 proportion back into event units, e.g. 0.25 of an EventAmount of 20
    /// gives 5.
    /// </summary>
    public float DreamProgressActual { get { return m_dreamProgress * GetDream().EventAmount; } }
    public bool DreamCompleteBeforeMatch { get; set; }
    public bool IsLegend { get { return m_isLegend; } }
    public int NumDupes { get { return m_numDupes; } }
    public bool SeenOnAthleteSelection { get; private set; }
    public bool SeenLegend { get; set; }
    public AthletePosition Position { get { return m_athleteDefinition.Position; } }

    public CFPlayer UserOrOpponentOwner { get { return m_userOrOpponentOwner; } }

    /// <summary>
    /// Lazy read: while the cache is negative it calls GetLegendBonusFromOwner first, so if the
    /// owner returns a negative bonus, it is fetched again on every read.
    /// </summary>
    public int PercentageBoostFromLegendBonus
    {
        get
        {
            if(m_percentageBoostFromLegendBonus < 0)
            {
                GetLegendBonusFromOwner();
            }
            return m_percentageBoostFromLegendBonus;
        }
    }

    /// <summary>
    /// Sets only the definition and appearance; level, evolution level, dream progress, legend flag
    /// and dupes keep their current values, which are the defaults on a fresh instance.
    /// </summary>
    public void Initialise(AthleteDefinition definition, AthleteAppearance appearance)
    {
        m_athleteDefinition = definition;
        m_athleteAppearance = appearance;
    }

    public void Initialise(AthleteDefinition definition, AthleteAppearance appearance, int level, int evoLevel, float dreamProgress, bool isLegend, int numDupes)
    {
        m_athleteDefinition = definition;
        m_athleteAppearance = appearance;
        m_level = level;
        m_evoLevel = evoLevel;
        m_dreamProgress = dreamProgress;
        m_isLegend = isLegend;
        m_numDupes = numDupes;
    }

    /// <summary>
    /// Updates progress fields only and keeps the existing definition and appearance, so a
    /// definition must already be set before stats or skills are read.
    /// </summary>
    public void Initialise(int level, int evoLevel, float dreamProgress, bool isLegend, int numDupes)
    {
        m_level = level;
        m_evoLevel = evoLevel;
        m_dreamProgress = dreamProgress;
        m_isLegend = isLegend;
        m_numDupes = numDupes;
    }

    public void SetOwner(CFPlayer theOwner)
    {
        m_userOrOpponentOwner = theOwner;
    }

    public void SetToSeenOnAthleteSelection()
    {
        SeenOnAthleteSelection = true;
    }

    /// <summary>
    /// Recomputes the cached bonus for this athlete's position, from the owner if SetOwner was
    /// called and otherwise from the current user; calling it again refreshes a stale cache.
    /// </summary>
    public void GetLegendBonusFromOwner()
    {
        if (m_userOrOpponentOwner == null)
        {
            Log.Debug("GetLegendBonusFromOwner, no owner");
            m_percentageBoostFromLegendBonus = AppManager.User.GetLegendBonusForPosition(Definition.Position);
        }
        else
        {
            m_percentageBoostFromLegendBonus = m_userOrOpponentOwner.GetLegendBonusForPosition(Definition.Position);
        }
    }

    /// <summary>
    /// Reads progress fields from saved data and leaves definition, appearance and owner untouched.
    /// Because is_legend is read through an out parameter, m_isLegend is always reassigned by that
    /// call, whether or not the key exists.
    /// </summary>
    public void LoadFromData(IDictionary<string, object> data)
    {
        CFUtilities.TryGetNumericValue(data, "level", ref m_level);
        CFUtilities.TryGetNumericValue(data, "evo_level", ref m_evoLevel);
        CFUtilities.TryGetNumericValue(data, "dream_progress", ref m_dreamProgress);
        CFUtilities.TryGetNumericValue(data, "num_dupes", ref m_numDupes);

        Helpers.TryGetTypedValue<bool>(data, "is_legend", out m_isLegend);
    }

    /// <summary>
    /// Copies progress, the cached bonus and the owner, but not DreamCompleteBeforeMatch,
    /// SeenOnAthleteSelection or SeenLegend.
    /// </summary>
    public void CopyFrom(AthleteInstance other)
    {
        m_athleteDefinition = other.m_athleteDefinition;
        m_athleteAppearance = other.m_athleteAppearance;
        m_level = other.m_level;
        m_evoLevel = other.m_evoLevel;
        m_isLegend = other.m_isLegend;
        m_numDupes = other.m_numDupes;
        m_dreamProgress = other.m_dreamProgress;
        m_percentageBoostFromLegendBonus = other.m_percentageBoostFromLegendBonus;
        m_userOrOpponentOwner = other.m_userOrOpponentOwner;
    }

    /// <summary>
    /// A negative skill index means there is no skill at this evolution level. Both skills set
    /// gives two, only skill 1 gives one, and skill 2 without skill 1 gives an empty array, as does
    /// having neither.
    /// </summary>
    public AthleteSkill[] GetCurrentSkills()
    {
        if (m_athleteDefinition.Skill2AtEvo(m_evoLevel) >= 0)
        {
            if (m_athleteDefinition.Skill1AtEvo(m_evoLevel) >=0)
            {
                return new AthleteSkill[2] { AppManager.DatabaseManager.SkillDatabase[m_athleteDefinition.Skill1AtEvo(m_evoLevel)], AppManager.DatabaseManager.SkillDatabase[m_athleteDefinition.Skill2AtEvo(m_evoLevel)] };
            }
            else
            {
                return new AthleteSkill[0];
            }
            
        }
        else if (m_athleteDefinition.Skill1AtEvo(m_evoLevel) >= 0)
        {
            return new AthleteSkill[1] { AppManager.DatabaseManager.SkillDatabase[m_athleteDefinition.Skill1AtEvo(m_evoLevel)] };
        }
        else
        {
            return new AthleteSkill[0];
        }            
    }

    public int GetStat(AthleteStyle whichStyle)
    {
        switch(whichStyle)
        {
            case AthleteStyle.InsideRun:
                return InsideRun;
            case AthleteStyle.OutsideRun:
                return OutsideRun;
            case AthleteStyle.ShortPass:
                return ShortPass;
            case AthleteStyle.LongPass:
                return LongPass;
        }
        return 0;
    }

    /// <summary>
    /// Like GetStat, but for any level; a negative level falls back to the current level inside
    /// GetPowerForLevel. Results truncate toward zero, e.g. a base of 50 at power 1.23 gives 61.
    /// </summary>
    public int GetStatForLevel(AthleteStyle whichStyle, int level)
    {
        switch (whichStyle)
        {
            case AthleteStyle.InsideRun:
                return (int)((float)m_athleteDefinition.InsideRun * GetPowerForLevel(level));
            case AthleteStyle.OutsideRun:
                return (int)((float)m_athleteDefinition.OutsideRun * GetPowerForLevel(level));
            case AthleteStyle.ShortPass:
                return (int)((float)m_athleteDefinition.ShortPass * GetPowerForLevel(level));
            case AthleteStyle.LongPass:
                return (int)((float)m_athleteDefinition.LongPass * GetPowerForLevel(level));
        }
        return 0;
    }

    /// <summary>
    /// Debug-only step. At a multiple of ten that the evolution level has not caught up with, the
    /// call evolves instead of levelling: from level 10 at evo 0, the first call sets evo 1, and
    /// the next finds 10/10 not above 1 and raises the level to 11. Evolving at level (rarity+1)*10
    /// also makes the athlete a legend and refreshes the user's legend bonuses. Legends are never
    /// changed.
    /// </summary>
    public void DebugAddLevel()
    {
        if (AppManager.Instance.DebugMode)
        {
            if (m_isLegend == true)
                return;

            if ((m_level % 10) == 0 && (m_level / 10) > m_evoLevel)
            {
                m_evoLevel++;
                if (m_level == (((int)m_athleteDefinition.Rarity + 1) * 10))
                {
                    m_isLegend = true;
                    AppManager.User.UpdateLegendBonuses();
                }
            }
            else
            {
                ++m_level; 
            }
        }        
    }

    private float GetPowerForLevel(int level)
    {
        if(level < 0)
        {
            level = m_level;
        }

        // Example: a 15 percent legend bonus gives 1.15, and a complete dream adds a flat 0.1 to
        // make 1.25, so the two bonuses add rather than multiply.
        float legendBonusPercent = 1.0f + (float)PercentageBoostFromLegendBonus * 0.01f;

        if (IsDreamComplete())
        {
            legendBonusPercent += 0.1f;
        }

        return m_athleteDefinition.GetCalculatedPower(level) * legendBonusPercent;
    }

    /// <summary>
    /// Current-level stats: each is the base value times GetPowerForLevel, truncated to int.
    /// </summary>
    public int ShortPass { get { float power = m_athleteDefinition.ShortPass * GetPowerForLevel(-1); return (int)power; } }
    public int LongPass { get { float power = m_athleteDefinition.LongPass * GetPowerForLevel(-1); return (int)power; } }
    public int InsideRun { get { float power = m_athleteDefinition.InsideRun * GetPowerForLevel(-1); return (int)power; } }
    public int OutsideRun { get { float power = m_athleteDefinition.OutsideRun * GetPowerForLevel(-1); return (int)power; } }

    public AthleteDream GetDream()
    {
        return AppManager.DatabaseManager.DreamDatabase.GetDefinition(m_athleteDefinition.Dream);
    }

    /// <summary>
    /// Exact equality works here because IncrementDreamProgress clamps to exactly 1.0; a
    /// SetDreamProgress value just below 1 does not count as complete.
    /// </summary>
    public bool IsDreamComplete()
    {
        return m_dreamProgress == 1.0f;
    }

    public void SetDreamProgress(float progress)
    {
        m_dreamProgress = progress;
    }

    /// <summary>
    /// Progress arrives in event units and is turned into a proportion, e.g. 5 against an
    /// EventAmount of 20 adds 0.25. The sum is clamped to 0–1, so overshooting lands on exactly 1.
    /// </summary>
    public void IncrementDreamProgress(float progress)
    {   
        float dreamProp = progress / GetDream().EventAmount;
        m_dreamProgress += dreamProp;
        m_dreamProgress = Mathf.Clamp(m_dreamProgress, 0.0f, 1.0f);
    }

    public void AddDupe()
    {
        ++m_numDupes;
    }

    /// <summary>
    /// Never lowers the count below one; at one or zero nothing changes.
    /// </summary>
    public void RemoveDupe()
    {
        if(m_numDupes > 1)
        {
            --m_numDupes;
        }
    }

    public static string GetPositionText(AthletePosition pos)
    {
        return CFUtilities.GetPositionStringLong(pos, true, false, false);
    }

    /// <summary>
    /// Checks three requirements in order: duplicates for the current evolution level, training
    /// points for every level from the current one up to (EvoLevel+1)*10 exclusive, then the
    /// star-up cost. Example: evo 1 at level 14 adds the costs for levels 14 to 19, and at level 20
    /// or above that sum is zero. Affordability uses AppManager.User's wallet even when another
    /// player owns this athlete.
    /// </summary>
    public bool CanEvolve()
    {
        if (IsLegend)
            return false;

        CostRowDefinition def = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser();
        int duplicatesRequired = def.NumDupesRequiredForEvo(this.EvoLevel);

        if (NumDupes >= duplicatesRequired)
        {
            int trainingPointsCost = 0;
            int tnl = (EvoLevel + 1) * 10;
            int num = tnl - Level;
            for (int l = 0; l < num; l++)
            {
                trainingPointsCost += def.TrainingCostForLevel(Level + l);
            }

            if (AppManager.User.Wallet.TrainingPoints >= trainingPointsCost)
            {
                int softCurrencyCost = def.StarUpCostForEvo(EvoLevel);
                if (AppManager.User.Wallet.SoftCurrency >= softCurrencyCost)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Prices a jump straight to legend, with rarity counted from one: it needs rarity*2
    /// duplicates, the training costs for every level below rarity*10, and the star-up cost of each
    /// remaining evolution level. Example: a rarity enum value of 2 gives 3, so 6 dupes, levels up
    /// to 30, and star-up costs for evo levels m_evoLevel through 2.
    /// </summary>
    public bool CanMakeLegend()
    {
        if (IsLegend)
            return false;

        CostRowDefinition def = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser();
        int rarity = ((int)Definition.Rarity + 1);
        int duplicatesRequired = rarity * 2;

        if (NumDupes >= duplicatesRequired)
        {
            int trainingPointsCost = 0;
            int num = ((rarity * 10) - Level);
            for (int l = 0; l < num; l++)
            {
                trainingPointsCost += def.TrainingCostForLevel(Level + l);
            }

            if (AppManager.User.Wallet.TrainingPoints >= trainingPointsCost)
            {
                int softCurrencyCost = 0;
                for (int i = m_evoLevel; i < rarity; i++)
                {
                    softCurrencyCost += def.StarUpCostForEvo(i);
                }

                if (AppManager.User.Wallet.SoftCurrency >= softCurrencyCost)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
