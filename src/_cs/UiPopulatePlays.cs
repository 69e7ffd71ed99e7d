/*
 * Fills the play cards from AppManager.User's playbook on the first frame a user exists, then
 * stops updating them.
 */
using UnityEngine;
using System.Collections.Generic;

public class UiPopulatePlays : MonoBehaviour
{
    public List<MatchPlayCard> PlayCards;

    PlayBook m_playBook;

    bool m_initialised = false;

    // Update is called once per frame
    void Update()
    {
        // This retries every frame until a user is available, and after one successful pass it
        // never runs again.
        if (!m_initialised) {
            PopulatePlayCards();
        }
    }

    private void PopulatePlayCards()
    {
        if (AppManager.User != null)
        {
            m_playBook = AppManager.User.PlayBook;

            var numPlays = m_playBook.GetNumPlays();

            for (int i = 0; i < PlayCards.Count; i++)
            {
                MatchPlayCard card = PlayCards[i];
                // Cards past the playbook's count are hidden, so with 3 plays and 5 cards, cards 3
                // and 4 are hidden.
                if (i >= numPlays)
                {
                    card.Hide();
                }
                else
                {
                    PlayInstance playInstance = m_playBook.GetPlay(i);
                    if (playInstance != null)
                    {
                        card.Show();
                        card.SetPlayInstance(playInstance);
                    }
                }
            }
            m_initialised = true;
        }
    }
}
