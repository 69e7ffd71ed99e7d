/*
 * Shows the two skills an athlete gains at the next evolution step, each labelled as newly
 * unlocked, upgraded or unchanged. SetAthleteInstance stores the athlete and can call Populate,
 * which compares the skills at a base evo level with those one level higher. Start subscribes to
 * each name's OnLocalise event, so whenever a name is re-translated it is rebuilt as an icon, the
 * upper-cased name and a retagged level string.
 */
using MelriLor.Athlete;
using UnityEngine;

public class UiLegendAthleteSkillPopulator : MonoBehaviour
{
    /// <summary>
    /// One skill slot: the root that is hidden when the slot has no skill, plus its name and action
    /// labels.
    /// </summary>
    [System.Serializable]
    public struct SkillConfig
    {
        public GameObject SkillRootObject;
        public LocaliseText Name;
        public LocaliseText Action;
    }

    public enum SkillPopulationMode
    {
        // This population mode will show skills that replacing new skills
        PreviousSkillLevel,

        // This population mode will show the latest skills
        NewSkillLevel
    }

    public SkillConfig LeftSkill;
    public SkillConfig RightSkill;

    /// <summary>
    /// The skills at the upper evo level, or null when that slot has none; HasSkill1 and HasSkill2
    /// report this.
    /// </summary>
    AthleteSkill m_skill1;
    AthleteSkill m_skill2;

    AthleteInstance m_athlete;

    public bool HasSkill1
    {
        get { return m_skill1 != null; }
    }

    public bool HasSkill2
    {
        get { return m_skill2 != null; }
    }

    void Start()
    {
        if (LeftSkill.Name != null)
        {
            LeftSkill.Name.OnLocalise.AddListener(OnLeftSkillNameLocalised);
        }
        if (RightSkill.Name != null)
        {
            RightSkill.Name.OnLocalise.AddListener(OnRightSkillNameLocalised);
        }
    }

    /// <summary>
    /// Passing populate as false only stores the athlete, leaving the caller to call Populate later
    /// with its own mode.
    /// </summary>
    public void SetAthleteInstance(AthleteInstance aInstance, bool populate = true, SkillPopulationMode populationMode= SkillPopulationMode.PreviousSkillLevel)
    {
        m_athlete = aInstance;

        if (populate)
        {
            Populate(populationMode);
        }
    }

    public void Populate(SkillPopulationMode populationMode)
    {
        // Without an athlete the UI is left untouched.
        if (m_athlete == null)
        {
            return;
        }

        var skillDb = AppManager.DatabaseManager.SkillDatabase;
        var athDef = m_athlete.Definition;

        // Skip one level in the Evo level to Skip 1 i.e it is currently showing what it will have when it ascends
        int evoLevel;

        // Legends always use their rarity as the base level. Other athletes use EvoLevel - 1 in
        // PreviousSkillLevel mode and EvoLevel in NewSkillLevel mode. For example, at EvoLevel 3
        // the previous mode compares evo 2 with 3, and the new mode compares 3 with 4.
        if (m_athlete.IsLegend)
        {
            evoLevel = (int)m_athlete.Definition.Rarity;
        }
        else
        {
            evoLevel = populationMode == SkillPopulationMode.PreviousSkillLevel ? m_athlete.EvoLevel - 1 : m_athlete.EvoLevel;
        }

        // Skill ids at the base level; a negative id means the slot had no skill there.
        int oldSkill1 = m_athlete.Definition.Skill1AtEvo(evoLevel), oldSkill2 = m_athlete.Definition.Skill2AtEvo(evoLevel);

        evoLevel += 1;

        int skill1Id = athDef.Skill1AtEvo(evoLevel);
        // A negative id at the upper level leaves the slot null and hides its root object.
        m_skill1 = skill1Id >= 0 ? skillDb[skill1Id] : null;

        LeftSkill.SkillRootObject.SetVisible(m_skill1 != null);

        if (m_skill1 != null)
        {
            LeftSkill.Name.SetKey(m_skill1.NameStringKey);

            // No old skill gives "unlocked", a different id gives "upgraded", and the same id
            // clears the action label.
            if (oldSkill1 < 0)
            {
                LeftSkill.Action.SetKey("StarAchieved_SkillUnlocked");
            }
            else if (oldSkill1 != skill1Id)
            {
                LeftSkill.Action.SetKey("StarAchieved_SkillUpgraded");
            }
            else
            {
                LeftSkill.Action.SetKey("");
            }

            // Called directly so the formatted name is in place without waiting for the next
            // localise event.
            OnLeftSkillNameLocalised();
        }

        int skill2Id = athDef.Skill2AtEvo(evoLevel);
        m_skill2 = skill2Id >= 0 ? skillDb[skill2Id] : null;

        RightSkill.SkillRootObject.SetVisible(m_skill2 != null);

        if (m_skill2 != null)
        {
            RightSkill.Name.SetKey(m_skill2.NameStringKey);

            if (oldSkill2 < 0)
            {
                RightSkill.Action.SetKey("StarAchieved_SkillUnlocked");
            }
            else if (oldSkill2 != skill2Id)
            {
                RightSkill.Action.SetKey("StarAchieved_SkillUpgraded");
            }
            else
            {
                RightSkill.Action.SetKey("");
            }

            OnRightSkillNameLocalised();
        }
    }

    /// <summary>
    /// Translates "Skill_Level_" plus the skill level and rewrites size and color tags into the s
    /// and c shorthand, so "&lt;size=22&gt;" becomes "&lt;s=0.8&gt;". The result is "icon NAME
    /// &lt;c=#colour&gt;level&lt;/c&gt;", using the passive or active icon.
    /// </summary>
    void OnLeftSkillNameLocalised()
    {
        if (m_skill1 == null || LeftSkill.Name == null)
        {
            return;
        }

        string level = AppManager.DatabaseManager.LanguageDatabase.Translate("Skill_Level_" + m_skill1.Level);
        level = level.Replace("<size=22>", "<s=0.8>");
        level = level.Replace("</size>", "</s>");
        level = level.Replace("<color=", "<c=");
        level = level.Replace("</color>", "</c>");
        string colour = m_skill1.IsPassive ? "FFFFFF94" : "FFFFFF94";
        string icon = m_skill1.IsPassive ? "<img=passive/>" : "<img=active/>";
        LeftSkill.Name.OverrideText = string.Format("{3} {0} <c=#{1}>{2}</c>", LeftSkill.Name.LocalisedText.ToUpper(), colour, level, icon);
    }

    /// <summary>
    /// Same as the left slot, but for the second skill and the right-hand labels.
    /// </summary>
    void OnRightSkillNameLocalised()
    {
        if (m_skill2 == null || RightSkill.Name == null)
        {
            return;
        }

        string level = AppManager.DatabaseManager.LanguageDatabase.Translate("Skill_Level_" + m_skill2.Level);
        level = level.Replace("<size=22>", "<s=0.8>");
        level = level.Replace("</size>", "</s>");
        level = level.Replace("<color=", "<c=");
        level = level.Replace("</color>", "</c>");
        string colour = m_skill2.IsPassive ? "FFFFFF94" : "FFFFFF94";
        string icon = m_skill2.IsPassive ? "<img=passive/>" : "<img=active/>";
        RightSkill.Name.OverrideText = string.Format("{3} {0} <c=#{1}>{2}</c>", RightSkill.Name.LocalisedText.ToUpper(), colour, level, icon);
    }
}
