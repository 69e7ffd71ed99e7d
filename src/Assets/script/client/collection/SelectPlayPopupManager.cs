/*
 * Lets the user swap a play in the playbook for one from the collection. LaunchPopup lists the
 * current play first, then every collected play not already in the playbook, and shows one card
 * holder per entry. SetNewCard replaces the stored play in the playbook and on the clicked slot,
 * then closes. The popup canvas is the first child and starts hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectPlayPopupManager : MonoBehaviour
{
    public List<MatchPlayCard> PlayCardHolders;

    List<PlayInstance> m_playInstances;

    GameObject m_canvas;

    PlayInstance m_currentPlay;

    MatchPlayCard m_playCardSlot;

    void Start()
    {
        m_playInstances = new List<PlayInstance>();
        m_canvas = gameObject.transform.GetChild(0).gameObject;
        m_canvas.SetActive(false);
    }

    public void ClosePopup()
    {
        m_canvas.SetActive(false);
    }

    public void SetNewCard(MatchPlayCard clickedCard)
    {
        AppManager.User.PlayBook.ReplacePlay(m_currentPlay, clickedCard.GetPlayInstance());
        m_playCardSlot.SetPlayInstance(clickedCard.GetPlayInstance());
        ClosePopup();
    }

    public void LaunchPopup(MatchPlayCard clickedCard)
    {
        m_playCardSlot = clickedCard;
        m_currentPlay = m_playCardSlot.GetPlayInstance();

        PlayCollection collection = AppManager.User.PlayCollection;
        PlayBook playbook = AppManager.User.PlayBook;

        m_playInstances.Clear();
        // The current play always comes first, ahead of the collection plays added below.
        m_playInstances.Add(m_currentPlay);

        for (int i = 0; i < collection.Count; i++)
        {
            PlayInstance pi = collection.GetPlay(i);

            bool inPlaybook = false;
            for (int j = 0; j < playbook.GetNumPlays(); j++)
            {
                // Casting to object compares references, so only the same instance counts as being
                // in the playbook, even if an overloaded == exists.
                if ((object)pi == (object)playbook.GetPlay(j))
                {
                    inPlaybook = true;
                    break;
                }
            }
            if (!inPlaybook)
            {
                m_playInstances.Add(pi);
            }
        }

        for (int i = 0; i < PlayCardHolders.Count; i++)
        {
            if (i < m_playInstances.Count)
            {
                PlayCardHolders[i].SetPlayInstance(m_playInstances[i]);
                // Extra holders are deactivated so plays from a previous launch do not stay
                // visible.
                PlayCardHolders[i].gameObject.SetActive(true);
            }
            else
            {
                PlayCardHolders[i].gameObject.SetActive(false);
            }
        }

        m_canvas.SetActive(true);
    }
}
