using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.FenbeLio;

/// <summary>
/// The definition of an athlete: name, position, rarity, base stats (at level 1), dream and
/// the skills that each evolution level gives. The user's AthleteInstance adds level and evolution.
/// </summary>
[Serializable]
public class AthleteDefinition : DatabaseDefinition
{
    #region Constants
    /// <summary>
    /// Stats grow by this share of their base value for each level above the first, unless the data says otherwise.
    /// </summary>
    private const float DefaultPowerPerLevel = 0.05f;
    private const int RandomStatMin = 20;
    private const int RandomStatMax = 60;
    #endregion Constants

    #region Serialized Fields
    [SerializeField] private Name m_name;
    [SerializeField] private AthletePosition m_position;
    [SerializeField] private AthleteRarity m_rarity;
    [SerializeField] private int m_number;
    [SerializeField] private int m_height = 70;
    [SerializeField] private int m_insideRun;
    [SerializeField] private int m_outsideRun;
    [SerializeField] private int m_shortPass;
    [SerializeField] private int m_longPass;
    [SerializeField] private float m_powerPerLevel = DefaultPowerPerLevel;
    [SerializeField] private int m_dream = -1;
    [SerializeField] private int m_gachaVersion;
    [SerializeField] private int[] m_skill1PerEvo = new int[0];
    [SerializeField] private int[] m_skill2PerEvo = new int[0];
    #endregion Serialized Fields

    #region Properties
    public Name Name { get { return m_name; } }
    public string FullName { get { return m_name.FullName; } }
    public AthletePosition Position { get { return m_position; } }
    public AthleteRarity Rarity { get { return m_rarity; } }

    /// <summary>
    /// The shirt number.
    /// </summary>
    public int Number { get { return m_number; } }

    /// <summary>
    /// Height in inches; the model is scaled from it.
    /// </summary>
    public int Height { get { return m_height; } }
    public int InsideRun { get { return m_insideRun; } }
    public int OutsideRun { get { return m_outsideRun; } }
    public int ShortPass { get { return m_shortPass; } }
    public int LongPass { get { return m_longPass; } }

    /// <summary>
    /// The id of the athlete's dream in the DreamDatabase.
    /// </summary>
    public int Dream { get { return m_dream; } }

    /// <summary>
    /// The recruiting release the athlete came with; newer athletes have a higher version.
    /// </summary>
    public int GachaVersion { get { return m_gachaVersion; } }

    /// <summary>
    /// The highest evolution level: one per star.
    /// </summary>
    public int MaxEvoLevel { get { return (int)m_rarity + 1; } }
    #endregion Properties

    #region Methods
    /// <summary>
    /// The factor that the base stats are multiplied by at the given level.
    /// </summary>
    public float GetCalculatedPower(int level)
    {
        return 1.0f + Mathf.Max(0, level - 1) * m_powerPerLevel;
    }

    /// <summary>
    /// Id of the first skill at an evolution level, or -1 if the athlete has none yet.
    /// </summary>
    public int Skill1AtEvo(int evoLevel)
    {
        return SkillAtEvo(m_skill1PerEvo, evoLevel);
    }

    /// <summary>
    /// Id of the second skill at an evolution level, or -1 if the athlete has none yet.
    /// </summary>
    public int Skill2AtEvo(int evoLevel)
    {
        return SkillAtEvo(m_skill2PerEvo, evoLevel);
    }

    /// <summary>
    /// Id of the skill in the given slot (0 or 1) once fully evolved, or -1 if that slot never gets one.
    /// </summary>
    public int GetSkillForMaxEvo(int slot)
    {
        return slot == 0 ? Skill1AtEvo(MaxEvoLevel) : Skill2AtEvo(MaxEvoLevel);
    }

    /// <summary>
    /// Gives the athlete random base stats; used when a definition came without any.
    /// </summary>
    public void RandomiseStats()
    {
        m_insideRun = UnityEngine.Random.Range(RandomStatMin, RandomStatMax);
        m_outsideRun = UnityEngine.Random.Range(RandomStatMin, RandomStatMax);
        m_shortPass = UnityEngine.Random.Range(RandomStatMin, RandomStatMax);
        m_longPass = UnityEngine.Random.Range(RandomStatMin, RandomStatMax);
    }

    public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
    {
        Helpers.TryGetNumericValue(dict, "id", -1, out m_id);

        string first;
        string last;
        string suffix;
        Helpers.TryGetTypedValue(dict, "first_name", string.Empty, out first);
        Helpers.TryGetTypedValue(dict, "last_name", string.Empty, out last);
        Helpers.TryGetTypedValue(dict, "suffix", string.Empty, out suffix);
        m_name = new Name(first ?? string.Empty, last ?? string.Empty, suffix ?? string.Empty);

        int value;
        Helpers.TryGetNumericValue(dict, "position", (int)AthletePosition.QB, out value);
        m_position = (AthletePosition)value;
        Helpers.TryGetNumericValue(dict, "rarity", (int)AthleteRarity.OneStar, out value);
        m_rarity = (AthleteRarity)value;

        Helpers.TryGetNumericValue(dict, "number", 0, out m_number);
        Helpers.TryGetNumericValue(dict, "height", 70, out m_height);
        Helpers.TryGetNumericValue(dict, "inside_run", 0, out m_insideRun);
        Helpers.TryGetNumericValue(dict, "outside_run", 0, out m_outsideRun);
        Helpers.TryGetNumericValue(dict, "short_pass", 0, out m_shortPass);
        Helpers.TryGetNumericValue(dict, "long_pass", 0, out m_longPass);
        Helpers.TryGetNumericValue(dict, "power_per_level", DefaultPowerPerLevel, out m_powerPerLevel);
        Helpers.TryGetNumericValue(dict, "dream", -1, out m_dream);
        Helpers.TryGetNumericValue(dict, "gacha_version", 0, out m_gachaVersion);

        m_skill1PerEvo = ReadSkillIds(dict, "skill1");
        m_skill2PerEvo = ReadSkillIds(dict, "skill2");
    }

    private static int SkillAtEvo(int[] skillsPerEvo, int evoLevel)
    {
        if (skillsPerEvo == null || skillsPerEvo.Length == 0)
        {
            return -1;
        }

        int index = Mathf.Clamp(evoLevel, 0, skillsPerEvo.Length - 1);
        return skillsPerEvo[index];
    }

    /// <summary>
    /// A skill list is given per evolution level, as a list of ids or as "a|b|c"; -1 means no skill.
    /// </summary>
    private static int[] ReadSkillIds(IDictionary<string, object> dict, string key)
    {
        object raw;
        if (dict == null || !dict.TryGetValue(key, out raw) || raw == null)
        {
            return new int[0];
        }

        List<object> list = raw as List<object>;
        if (list != null)
        {
            int[] ids = new int[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                ids[i] = Convert.ToInt32(list[i]);
            }
            return ids;
        }

        string text = raw as string;
        if (!string.IsNullOrEmpty(text))
        {
            string[] parts = text.Split('|');
            int[] ids = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                int id;
                ids[i] = int.TryParse(parts[i], out id) ? id : -1;
            }
            return ids;
        }

        return new int[] { Convert.ToInt32(raw) };
    }
    #endregion Methods
}
