using System.ComponentModel;
using UnityEngine;

namespace CF.UserData
{
    public class AIControlValues
    {
        /// <summary>
        /// Policy that can override autoPlay to disable if a turnover takes place
        /// </summary>
        [SerializeField]
        private bool m_disableAutoplayOnTurnover;
        public bool DisableAutoplayOnTurnover { get { return m_disableAutoplayOnTurnover; } set { m_disableAutoplayOnTurnover = value; } }

        /// <summary>
        /// Policy that can override autoPlay to disable if a Skill becomes available to use
        /// </summary>
        [SerializeField]
        private bool m_disableAutoplayOnSkillAvailable;
        public bool DisableAutoplayOnSkillAvailable { get { return m_disableAutoplayOnSkillAvailable; } set { m_disableAutoplayOnSkillAvailable = value; } }

        /// <summary>
        /// Policy that can override autoPlay to disable if a  4th down play is about to take place
        /// </summary>
        [SerializeField]
        private bool m_disableAutoplayOn4thDown;
        public bool DisableAutoplayOn4thDown { get { return m_disableAutoplayOn4thDown; } set { m_disableAutoplayOn4thDown = value; } }

        /// <summary>
        /// Policy that can override autoPlay to disable auto play on scoring plays
        /// </summary>
        [SerializeField]
        private bool m_disableAutoplayOnTouchdown;
        public bool DisableAutoplayOnTouchdown { get { return m_disableAutoplayOnTouchdown; } set { m_disableAutoplayOnTouchdown = value; } }

        /// <summary>
        /// Policy that can override autoPlay to disable auto play on new quarter
        /// </summary>
        [SerializeField]
        private bool m_disableAutoplayOnNewQuarter;
        public bool DisableAutoplayOnNewQuarter { get { return m_disableAutoplayOnNewQuarter; } set { m_disableAutoplayOnNewQuarter = value; } }

        /// <summary>
        /// Preference control for field vs risky 4th down play (0 =prefer riskier 4th down play, 1 = prefer field goal)
        /// </summary>
        [SerializeField]
        private float m_fieldGoalPreference = 0.5f;
        public float FieldGoalPreference { get { return m_fieldGoalPreference; } set { m_fieldGoalPreference = value; } }

        /// <summary>
        /// Preference control for riskier PAT play (0 =prefer riskier PAT play, 1 = prefer easier PAT kick)
        /// </summary>
        [SerializeField]
        private float m_patPreference = 0.5f;
        public float PATPreference { get { return m_patPreference; } set { m_patPreference = value; } }

        /// <summary>
        /// Preference control for defensive riskiness (0 = risky, 1 = safe). This will be biased e.g.: high for prevent defense
        /// </summary>
        [SerializeField]
        private float m_defenseRiskiness = 0.5f;
        public float DefenseRiskiness { get { return m_defenseRiskiness; } set { m_defenseRiskiness = value; } }

        /// <summary>
        /// Preference for running plays even if not a high DPA play,  0 = prefer passing more, 1= favor run play call
        /// </summary>
        [SerializeField]
        private float m_favorPlay = 0.5f;
        public float FavorPlay { get { return m_favorPlay; } set { m_favorPlay = value; } }

        /// <summary>
        /// Preference for calling conservative plays that avoid turnovers. 0 = prefer risk takeing play calls, 1 = prefer avoiding turnovers
        /// </summary>
        [SerializeField]
        private float m_avoidTurnover = 0.5f;
        public float AvoidTurnover { get { return m_avoidTurnover; } set { m_avoidTurnover = value; } }

        /// <summary>
        /// Control for allowing auto playing of use skill (allow / disallow)
        /// </summary>
        [SerializeField]
        private bool m_autoUseSkills = true;
        public bool AutoUseSkills { get { return m_autoUseSkills; } set { m_autoUseSkills = value; } }

        public float GetFloat(AIControlFloat control)
        {
            switch (control)
            {
                case AIControlFloat.FieldGoalPreference: return FieldGoalPreference;
                case AIControlFloat.PATPreference: return PATPreference;
                case AIControlFloat.DefenseRiskiness: return DefenseRiskiness;
                case AIControlFloat.FavorPlay: return FavorPlay;
                case AIControlFloat.AvoidTurnover: return AvoidTurnover;
                default:
                    throw new InvalidEnumArgumentException(control + " is not a valid AIControlFloat enum value.");
            }
        }

        public bool GetBool(AIControlBool control)
        {
            switch (control)
            {
                case AIControlBool.AutoUseSkills: return AutoUseSkills;
                case AIControlBool.DisableAutoplayOnTurnover: return DisableAutoplayOnTurnover;
                case AIControlBool.DisableAutoplayOnSkillAvailable: return DisableAutoplayOnSkillAvailable;
                case AIControlBool.DisableAutoplayOn4thDown: return DisableAutoplayOn4thDown;
                case AIControlBool.DisableAutoplayOnTouchdown: return DisableAutoplayOnTouchdown;
                case AIControlBool.DisableAutoplayOnNewQuarter:

                    return DisableAutoplayOnNewQuarter;

                default:
                    throw new InvalidEnumArgumentException(control + " is not a valid AIControlBool enum value.");
            }
        }
    }
}
