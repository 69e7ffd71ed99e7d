using System.Collections.Generic;
using UnityEngine;

public class MatchSkillManager {
    // Retain a list of all skills currently in play
    // This is ordered into teams (within the team, a player can't have the same skill twice)
    // Plus it is ordered by priority

    private List<MatchAthleteSkill> m_athleteSkills;
    private int m_highestPrioritySkill;
    private int m_pointsScoredThatCouldAffectCurrentCheck;

    private static MatchSkillManager ms_instance = null;
    public static MatchSkillManager Instance {
        get {
            if(ms_instance == null) {
                ms_instance = new MatchSkillManager();
            }
            return ms_instance;
        }
    }

    public static void Cleanup() {
        if(ms_instance != null) {
            ms_instance = null;
        }
    }

    public int PointsScoredThatCouldAffectCurrentCheck {get{return m_pointsScoredThatCouldAffectCurrentCheck;}}

    public MatchSkillManager() {
        m_athleteSkills = new List<MatchAthleteSkill>();
    }

    public void AddSkill(MatchAthleteSkill theSkill) {
        m_athleteSkills.Add(theSkill);
        m_highestPrioritySkill = Mathf.Max(theSkill.PriorityValue, m_highestPrioritySkill);
    }

    public void SortSkills() {
        m_athleteSkills.Sort();
    }

    public void ResetAllSkillActivations() {
        for(int i= 0; i < m_athleteSkills.Count; i++) {
            m_athleteSkills[i].ShouldBeActive = false;
            m_athleteSkills[i].IsCurrentlyActive = false;
        }
        MatchUiElements.Instance.CheckAllianceBoostIcons();
    }

    public void ActivateAnyAiUserSkills(int forTeam) {
        bool AnyUsed = false;
        for(int i=0; i < m_athleteSkills.Count; i++) {
            if(m_athleteSkills[i].TeamIndex() == forTeam && m_athleteSkills[i].MyMatchAthlete != null
                && m_athleteSkills[i].UserActivatedSkill && !m_athleteSkills[i].ShouldBeActive
                && m_athleteSkills[i].AreAllConditionsMet()) {
                m_athleteSkills[i].ActivateUserSkill();
                AnyUsed = true;
            }
        }

        // may as well check again
        if(AnyUsed) {
            ActivateAnyAiUserSkills(forTeam);
        }
    }

    public void FullyChargeSkillsForTeam(int forTeam) {
        for(int i=0; i < m_athleteSkills.Count; i++) {
            if(m_athleteSkills[i].TeamIndex() == forTeam) {
                m_athleteSkills[i].FullyChargeSkill();
            }
        }
    }

    public void CheckAndActivatePostPlaySkills(AthleteSkillConditionCheck forThisCondition, int pointsScoredThatCouldAffectThisCheck) {
        if(PlaySelectionSubManager.Instance.CurrentMatchPlayInstance != null
                && !PlaySelectionSubManager.Instance.CurrentMatchPlayInstance.IsRegularPlay()) {
            return;
        }
        // loop through each priority level, check within that level if the conditions are met,
        // if so, enable it, don't keep checking the rest of that level's skills, just move along to the next lot
        for(int priorityLoop = m_highestPrioritySkill; priorityLoop >= 0; priorityLoop--) {
            for(int i=0; i < m_athleteSkills.Count; i++) {
                if(m_athleteSkills[i].PriorityValue == priorityLoop
                    && m_athleteSkills[i].ConditionCheckAdjusted == forThisCondition && !m_athleteSkills[i].ShouldBeActive
                    && m_athleteSkills[i].CheckShouldBeActive()) {
                    MatchDebugMenu.PushDebug(" ACTIVATING: " + priorityLoop + " " + m_athleteSkills[i].MyAthleteSkill.Name + " " + m_athleteSkills[i].PriorityValue + " " + forThisCondition);
                    m_athleteSkills[i].ActivateOneOffPassiveSkill();
                }
            }
        }
    }

    public void CheckAndActivateSkills(AthleteSkillConditionCheck forThisCondition, int pointsScoredThatCouldAffectThisCheck, bool silent) {
        m_pointsScoredThatCouldAffectCurrentCheck = pointsScoredThatCouldAffectThisCheck;
        for(int i=0; i < m_athleteSkills.Count; i++) {
            if(m_athleteSkills[i].ConditionCheckAdjusted == forThisCondition) {
                m_athleteSkills[i].ShouldBeActive = false;
            }
            m_athleteSkills[i].IsCurrentlyActive = false;
            m_athleteSkills[i].IsSuppressed = false;
        }
        if(PlaySelectionSubManager.Instance.CurrentMatchPlayInstance != null
                && !PlaySelectionSubManager.Instance.CurrentMatchPlayInstance.IsRegularPlay()) {
            return;
        }
        // loop through each priority level, check within that level if the conditions are met,
        // if so, enable it, don't keep checking the rest of that level's skills, just move along to the next lot
        for(int priorityLoop = m_highestPrioritySkill; priorityLoop >= 0; priorityLoop--) {
            bool anythingSet = false;
            for(int i=0; i < m_athleteSkills.Count; i++) {
                if(m_athleteSkills[i].PriorityValue == priorityLoop
                    && m_athleteSkills[i].ConditionCheckAdjusted == forThisCondition) {
                    if(m_athleteSkills[i].CheckShouldBeActive()) {
                        m_athleteSkills[i].ShouldBeActive = true;
                        anythingSet = true;
                    }
                } else {
                    if(m_athleteSkills[i].ShouldBeActive) {
                        anythingSet = true;
                    }
                }
            }
            if(anythingSet) {
                for(int i=0; i < m_athleteSkills.Count; i++) {
                    if(m_athleteSkills[i].PriorityValue == priorityLoop) {
                        m_athleteSkills[i].CheckActivate();
                    }
                }
            }
        }
        if(!silent) {
            MatchUiElements.Instance.CheckAllianceBoostIcons();
        }
    }
}
