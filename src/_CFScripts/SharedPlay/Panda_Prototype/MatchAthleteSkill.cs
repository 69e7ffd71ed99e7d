/*
 * Shows one skill slot on an athlete card. For each status given by MatchAthleteCard it turns on
 * the one matching image, keeps the "SkillReady" animation running while the skill is charged, and
 * sets the fill while it charges.
 */
using PandaPrototype;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MatchAthleteCardSkill : MonoBehaviour
{
    public Image ActiveFilling;
    public Image ActiveFillChild;
    public Image ActiveReady;
    public Image ActiveReadyGlow;
    public Image ActiveActive;
    public Image PassiveEmpty;
    public Image PassiveActive;

    MatchAthleteCard.SkillIndicatorStatus m_currentStatus;

    /// <summary>
    /// Images and animation change only when the status changes. NotAvailable hides the whole slot,
    /// and leaving NotAvailable shows it again first.
    /// </summary>
    public void SetIndicatorStatus(float fillProportion, MatchAthleteCard.SkillIndicatorStatus indicatorStatus)
    {
        if (m_currentStatus != indicatorStatus)
        {
            if (m_currentStatus == MatchAthleteCard.SkillIndicatorStatus.NotAvailable)
            {
                gameObject.SetActive(true);
            }

            if (indicatorStatus == MatchAthleteCard.SkillIndicatorStatus.NotAvailable)
            {
                gameObject.SetActive(false);
            }
            else
            {
                ActiveFilling.gameObject.SetActive(indicatorStatus == MatchAthleteCard.SkillIndicatorStatus.ActiveSkill_Charging);
                ActiveReady.gameObject.SetActive(indicatorStatus == MatchAthleteCard.SkillIndicatorStatus.ActiveSkill_Charged);
                ActiveReadyGlow.gameObject.SetActive(indicatorStatus == MatchAthleteCard.SkillIndicatorStatus.ActiveSkill_Charged);
                ActiveActive.gameObject.SetActive(indicatorStatus == MatchAthleteCard.SkillIndicatorStatus.ActiveSkill_Active);
                PassiveEmpty.gameObject.SetActive(indicatorStatus == MatchAthleteCard.SkillIndicatorStatus.PassiveSkill_Inactive);
                PassiveActive.gameObject.SetActive(indicatorStatus == MatchAthleteCard.SkillIndicatorStatus.PassiveSkill_Active);

                if (indicatorStatus == MatchAthleteCard.SkillIndicatorStatus.ActiveSkill_Charged)
                {
                    CodeAnimationStandardCurves.ClassicAnimation(gameObject, "AthleteCard_SkillReady", false);
                }
                else
                {
                    CodeAnimationStandardCurves.StopClassicAnimation(gameObject);
                }
            }

            m_currentStatus = indicatorStatus;
        }

        // The fill updates on every call, even when the status is unchanged, so 0.4 then 0.6 both
        // show.
        if (indicatorStatus == MatchAthleteCard.SkillIndicatorStatus.ActiveSkill_Charging)
        {
            ActiveFillChild.fillAmount = fillProportion;
        }
    }

    /// <summary>
    /// A slot re-enabled while still Charged restarts the ready animation, because
    /// SetIndicatorStatus does not replay it for an unchanged status.
    /// </summary>
    void OnEnable()
    {
        if (m_currentStatus == MatchAthleteCard.SkillIndicatorStatus.ActiveSkill_Charged)
        {
            CodeAnimationStandardCurves.ClassicAnimation(gameObject, "AthleteCard_SkillReady", false);
        }
    }
}
