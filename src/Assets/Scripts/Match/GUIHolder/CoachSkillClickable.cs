/*
 * Presents one coach skill as a clickable menu entry that switches between a main skill and an
 * optional defensive alternative. Initialise wraps both skills in MatchAthleteSkill objects and
 * registers them with MatchSkillManager. SetOffense then picks which one is shown and live, and
 * SkillClicked activates that one, notifies the selection manager and closes the coach menu.
 * Initialise must run before SetOffense, and a skill must be selected before SkillClicked, because
 * the current skill starts out null.
 */
using UnityEngine;
using MelriLor.Core;

public class CoachSkillClickable : MonoBehaviour {
    public LocaliseText NameField;
    public LocaliseText DescriptionField;

    private MatchAthleteSkill m_mySkill;
    private MatchAthleteSkill m_alternativeDefenseSkill;
    private MatchAthleteSkill m_currentlyApplicableSkill;
    
    /// <summary>
    /// On defence with no alternative, the main skill stays in use.
    /// </summary>
    public void SetOffense(bool isOffense) {
        if (isOffense || m_alternativeDefenseSkill == null)
            SetToSkill(m_mySkill);
        else
            SetToSkill(m_alternativeDefenseSkill);
    }

    public void SkillClicked() {
        Log.Debug("SkillClicked");
        m_currentlyApplicableSkill.ActivateUserSkill();
        MatchFlowManager.Instance.SelectionManager.UserSkillActivated();
        CoachMenu.Instance.CloseMenu();
    }

    /// <summary>
    /// Both wrappers get a null first argument and are added to the skill manager, so
    /// PostPlayUpdate can advance their durations whichever one is displayed.
    /// </summary>
    public void Initialise(AthleteSkill mainSkill, AthleteSkill altDefenseSkill) {
        m_mySkill = new MatchAthleteSkill(null, mainSkill);
        MatchSkillManager.Instance.AddSkill(m_mySkill);
        if (altDefenseSkill != null) {
            m_alternativeDefenseSkill = new MatchAthleteSkill(null, altDefenseSkill);
            MatchSkillManager.Instance.AddSkill(m_alternativeDefenseSkill);
            Log.Debug("CoachSkillClickable Initialise " + mainSkill.Name + "\n    + alt skill: " + altDefenseSkill.Name);
        } else {
            Log.Debug("CoachSkillClickable Initialise " + mainSkill.Name + "\n    (no alt skill)");
        }
    }

    public void SetToSkill(MatchAthleteSkill theSkill) {
        // A null skill hides the whole entry instead of clearing its text, and a non-null one
        // reactivates it.
        if (theSkill == null) {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        if (m_currentlyApplicableSkill == theSkill)
            // isn't changing, so don't refresh anything
            return;
        m_currentlyApplicableSkill = theSkill;
        NameField.Key = theSkill.MyAthleteSkill.NameStringKey;
        DescriptionField.Key = theSkill.MyAthleteSkill.DescriptionStringKey;
    }

    public void PostPlayUpdate() {
        m_mySkill.NotifySkillDurationIncrement(AthleteSkillDuration.Plays);
        if (m_alternativeDefenseSkill != null) {
            m_alternativeDefenseSkill.NotifySkillDurationIncrement(AthleteSkillDuration.Plays);
        }
    }
}
