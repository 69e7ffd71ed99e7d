/*
 * Shows a popup with the two athletes from the latest recruitment, hiding each card whose entry
 * has no athlete. The first child of this object is the popup canvas; it starts hidden and is
 * toggled by LaunchPopup and ClosePopup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecruitmentResultPopupManager : MonoBehaviour
{
    private GameObject m_canvas;

    public UiAthleteCardPopulator AttackerCard;
    public UiAthleteCardPopulator DefenderCard;

    void Start()
    {
        m_canvas = gameObject.transform.GetChild(0).gameObject;
        m_canvas.SetActive(false);
    }

    public void ClosePopup()
    {
        m_canvas.SetActive(false);
    }

    public void LaunchPopup()
    {
        List<AthleteRecruitData> draftedAthletes = AppManager.RecruitmentManager.DraftedAthletes;

        // Entry 0 is the defender and entry 1 the attacker, so the list must hold at least two
        // entries.
        AthleteInstance defender = draftedAthletes[0].Athlete;
        AthleteInstance attacker = draftedAthletes[1].Athlete;

        if (defender != null)
        {
            DefenderCard.AthleteInstance = defender;
            DefenderCard.Show();
        }
        else
        {
            DefenderCard.Hide();
        }

        if (attacker != null)
        {
            AttackerCard.AthleteInstance = attacker;
            AttackerCard.Show();
        }
        else
        {
            AttackerCard.Hide();
        }

        m_canvas.SetActive(true);
    }
}
