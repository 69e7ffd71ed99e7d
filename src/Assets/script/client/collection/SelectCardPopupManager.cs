/*
 * Lets the user swap an athlete in the team for another owned athlete of the same position.
 * LaunchPopup remembers the clicked team card and its athlete, collects the matching athletes from
 * the collection and fills the card holders. SetNewCard then replaces the athlete in the team,
 * updates the remembered card and closes. LaunchPopup must run before SetNewCard, since SetNewCard
 * uses the card and athlete it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class SelectCardPopupManager : MonoBehaviour 
{

    public List<UiAthleteCardPopulator> CardHolders;

    List<AthleteInstance> m_athleteInstances;

    GameObject          m_canvas;

    AthletePosition     m_currentPosition;

    AthleteInstance     m_currentTeamAthlete;

    UiAthleteCardPopulator m_teamCardSlot;
    // Called on unity startup.
    void Start () 
    {
        m_athleteInstances = new List<AthleteInstance>();
        m_canvas = gameObject.transform.GetChild(0).gameObject;
        m_canvas.SetActive(false);
    }

    public void ClosePopup()
    {
        m_canvas.SetActive(false);
    }

    public void SetNewCard(UiAthleteCardPopulator clickedCard)
    {
        AppManager.User.Team.ReplaceAthlete(m_currentTeamAthlete,clickedCard.AthleteInstance);
        m_teamCardSlot.AthleteInstance = clickedCard.AthleteInstance;
        ClosePopup();
    }

    public void LaunchPopup(UiAthleteCardPopulator clickedCard)
    {
        m_teamCardSlot              = clickedCard;
        m_currentTeamAthlete        = m_teamCardSlot.AthleteInstance;
        // Only the position is used as a filter, so the current athlete also matches and appears
        // in the list.
        m_currentPosition           = m_currentTeamAthlete.Definition.Position;

        FindAthletesOfPosition(m_currentPosition);

        // Holders past the number of matches are hidden; matches past the number of holders are
        // not shown.
        for (int i = 0; i < CardHolders.Count; i++)
        {
            if (i < m_athleteInstances.Count)
            {
                CardHolders[i].AthleteInstance = m_athleteInstances[i];
                CardHolders[i].Show();
            }
            else
            {
                CardHolders[i].Hide();
            }
        }

        m_canvas.SetActive(true);
    }

    void FindAthletesOfPosition(AthletePosition position)
    {
        // Cleared first so results from an earlier launch do not remain.
        m_athleteInstances.Clear();

        AthleteCollection collection = AppManager.User.AthleteCollection;

        for (int i = 0; i < collection.Count; i++)
        {
            AthleteInstance ai = collection.GetAthlete(i);

            if (ai.Definition.Position == position)
            {
                m_athleteInstances.Add(ai);
            }
        }
    }


}
