/*
 * Fills a two-slot skill panel from an athlete's definition. Assigning AthleteInstance runs
 * Populate unless IgnoreAthleteChange is set. Populate looks up the skill ids for the chosen evo
 * level in the skill database and caches them in m_skill1 and m_skill2. It then sets each slot to
 * shown, locked or hidden and pushes the text keys. The four localise handlers read those cached
 * skills to rewrite the name and description text. Start hooks the same handlers to OnLocalise, so
 * the formatting is applied again whenever the text re-localises.
 */
using MelriLor.Core;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiAthleteSkillPopulator : MonoBehaviour
{
    public SkillConfig LeftSkill;
    public SkillConfig RightSkill;

    /// <summary>
    /// When true, assigning AthleteInstance only stores the athlete, and the caller must call
    /// Populate itself, for example with previousEvo.
    /// </summary>
    public bool IgnoreAthleteChange = false;

    private AthleteInstance m_athlete;
    /// <summary>
    /// Cached lookups for each slot, or null when the athlete has no skill there at the populated
    /// evo level; the localise handlers do nothing while these are null.
    /// </summary>
    private AthleteSkill m_skill1;
    private AthleteSkill m_skill2;

    public AthleteInstance AthleteInstance
    {
        get { return m_athlete; }
        set
        {
            m_athlete = value;
            if (!IgnoreAthleteChange)
            {
                Populate();
            }
        }
    }

    private void Start()
    {
        // Each text component is optional here; a missing one simply gets no listener.
        if (LeftSkill.Name != null)
        {
            LeftSkill.Name.OnLocalise.AddListener(OnLeftSkillNameLocalised);
        }
        if (LeftSkill.Description != null)
        {
            LeftSkill.Description.OnLocalise.AddListener(OnLeftSkillDescLocalised);
        }
        if (RightSkill.Name != null)
        {
            RightSkill.Name.OnLocalise.AddListener(OnRightSkillNameLocalised);
        }
        if (RightSkill.Description != null)
        {
            RightSkill.Description.OnLocalise.AddListener(OnRightSkillDescLocalised);
        }
    }

    public void Populate(bool previousEvo = false)
    {
        if (AthleteInstance != null)
        {
            // previousEvo shows the skills one evo level down, e.g. EvoLevel 3 populates evo 2.
            int evo = previousEvo ? AthleteInstance.EvoLevel - 1 : AthleteInstance.EvoLevel;
            SkillDatabase skillDatabase = AppManager.DatabaseManager.SkillDatabase;
            AthleteDefinition def = AthleteInstance.Definition;

            // A non-negative id at max evo means the slot gains a skill at some evo level; this
            // decides between showing the locked placeholder and hiding the slot entirely.
            bool canUnlockSkill1 = def.GetSkillForMaxEvo(0) >= 0;
            bool canUnlockSkill2 = def.GetSkillForMaxEvo(1) >= 0;

            // A negative id means the slot has no skill yet at this evo level.
            int id1 = def.Skill1AtEvo(evo);
            int id2 = def.Skill2AtEvo(evo);

            // Reset first so a skill from a previously shown athlete cannot linger and be picked
            // up by the localise handlers.
            m_skill1 = null;
            m_skill2 = null;

            if (id1 >= 0)
            {
                m_skill1 = skillDatabase[id1];
            }
            if (id2 >= 0)
            {
                m_skill2 = skillDatabase[id2];
            }

            if (m_skill1 != null)
            {
                bool isPassive = m_skill1.IsPassive;

                LeftSkill.Name.SetKey(m_skill1.NameStringKey);
                LeftSkill.Description.SetKey(m_skill1.DescriptionStringKey);

                // Three slot states: a skill exists, so the default content shows; no skill yet
                // but one unlocks later, so the locked content shows; or the slot never gets a
                // skill, so both are hidden.
                LeftSkill.DefaultParent.Show();
                LeftSkill.LockedParent.Hide();

                // Exactly one frame shows, chosen by whether the skill is passive.
                LeftSkill.ActiveFrame.SetVisible(!isPassive);
                LeftSkill.PassiveFrame.SetVisible(isPassive);


                // Calling the handlers directly applies the level and power formatting now rather
                // than waiting for the next OnLocalise event.
                OnLeftSkillNameLocalised();
                OnLeftSkillDescLocalised();
            }
            else if (canUnlockSkill1)
            {
                LeftSkill.DefaultParent.Hide();
                LeftSkill.LockedParent.Show();
            }
            else
            {
                LeftSkill.DefaultParent.Hide();
                LeftSkill.LockedParent.Hide();
            }

            // Extra nodes follow the same rule as the slot: visible if it has or can gain a skill.
            // The loop re-checks the array for null, so a null array skips it.
            bool left = m_skill1 != null || canUnlockSkill1;
            for (int i = 0; LeftSkill.OtherSkillNodes != null && i < LeftSkill.OtherSkillNodes.Length; i++)
            {
                LeftSkill.OtherSkillNodes[i].SetVisible(left);
            }


            if (m_skill2 != null)
            {
                bool isPassive = m_skill2.IsPassive;

                RightSkill.Name.SetKey(m_skill2.NameStringKey);
                RightSkill.Description.SetKey(m_skill2.DescriptionStringKey);

                RightSkill.DefaultParent.Show();
                RightSkill.LockedParent.Hide();

                RightSkill.ActiveFrame.SetVisible(!isPassive);
                RightSkill.PassiveFrame.SetVisible(isPassive);


                OnRightSkillNameLocalised();
                OnRightSkillDescLocalised();
            }
            else if (canUnlockSkill2)
            {
                RightSkill.DefaultParent.Hide();
                RightSkill.LockedParent.Show();
            }
            else
            {
                RightSkill.DefaultParent.Hide();
                RightSkill.LockedParent.Hide();
            }

            // The variable named left is reused here for the right slot.
            left = m_skill2 != null || canUnlockSkill2;
            for (int i = 0; RightSkill.OtherSkillNodes != null && i < RightSkill.OtherSkillNodes.Length; i++)
            {
                RightSkill.OtherSkillNodes[i].SetVisible(left);
            }
        }
        else
        {
            // With no athlete, only the four parent objects are hidden; frames and other skill
            // nodes keep their last state.
            ClearSkills();
        }
    }

    private void ClearSkills()
    {
        LeftSkill.DefaultParent.Hide();
        LeftSkill.LockedParent.Hide();
        RightSkill.DefaultParent.Hide();
        RightSkill.LockedParent.Hide();
    }

    #region Skill Name & Desc Handling

    private void OnLeftSkillNameLocalised()
    {
        if (m_skill1 == null || LeftSkill.Name == null)
        {
            return;
        }

        // The key is built from the skill level, e.g. Level 2 gives "Skill_Level_2". Its
        // translation is appended after the name inside a colour tag picked by the passive flag.
        string level = AppManager.DatabaseManager.LanguageDatabase.Translate("Skill_Level_" + m_skill1.Level);
        string colour = (m_skill1.IsPassive) ? "06547DFF" : "7D3E06FF";
        LeftSkill.Name.OverrideText = string.Format("{0} <color=#{1}>{2}</color>", LeftSkill.Name.LocalisedText, colour, level);
    }

    private void OnLeftSkillDescLocalised()
    {
        if (m_skill1 == null || LeftSkill.Description == null)
        {
            return;
        }
        string power = AppManager.DatabaseManager.LanguageDatabase.Translate("Skill_Power_" + m_skill1.Level);

        // The localised description acts as the format string: {0} receives the translated power
        // text, {1} EffectAmount and {2} DurationLength. string.Format throws if that text has
        // braces it cannot parse.
        LeftSkill.Description.OverrideText = string.Format(LeftSkill.Description.LocalisedText, power, m_skill1.EffectAmount, m_skill1.DurationLength);
    }

    /// <summary>
    /// Mirrors the left-slot handlers, using m_skill2 and the right-slot texts.
    /// </summary>
    private void OnRightSkillNameLocalised()
    {
        if (m_skill2 == null || RightSkill.Name == null)
        {
            return;
        }
        string level = AppManager.DatabaseManager.LanguageDatabase.Translate("Skill_Level_" + m_skill2.Level);
        string colour = (m_skill2.IsPassive) ? "06547DFF" : "7D3E06FF";
        RightSkill.Name.OverrideText = string.Format("{0} <color=#{1}>{2}</color>", RightSkill.Name.LocalisedText, colour, level);
    }

    private void OnRightSkillDescLocalised()
    {
        if (m_skill2 == null || RightSkill.Description == null)
        {
            return;
        }

        string power = AppManager.DatabaseManager.LanguageDatabase.Translate("Skill_Power_" + m_skill2.Level);

        RightSkill.Description.OverrideText = string.Format(RightSkill.Description.LocalisedText, power, m_skill2.EffectAmount, m_skill2.DurationLength);
    }

    #endregion

    /// <summary>
    /// Per-slot scene references set in the inspector; Serializable lets Unity edit the struct as a
    /// field.
    /// </summary>
    [Serializable]
    public struct SkillConfig
    {
        public GameObject LockedParent;
        public GameObject DefaultParent;
        public GameObject PassiveFrame;
        public GameObject ActiveFrame;
        public LocaliseText Name;
        public LocaliseText Description;
        public GameObject[] OtherSkillNodes;
    }
}
