/*
 * Switches from the hall of legends to a list of the user's legend athletes for a single position,
 * then switches back. Start caches the card populators under the list root. When a position card
 * is pressed, a heading is built from that card's text, the user's athletes at that position are
 * sorted by rarity, and the cards are filled in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiLegendListManager : MonoBehaviour
{
    public GameObject HallOfLegendsRoot;
    public GameObject LegendListRoot;

    public Text PositionHeadingText;

    protected List<UiAthleteCardPopulator> m_athletePopulators;

    void Start()
    {
        m_athletePopulators = new List<UiAthleteCardPopulator>(10);
        LegendListRoot.GetComponentsInChildren(m_athletePopulators);
    }

    public void BackButtonPressed()
    {
        LegendListRoot.SetActive(false);
        HallOfLegendsRoot.SetActive(true);
    }

    public void AthletePositionPressed(UiLegendLongCardPopulator populator)
    {
        LegendListRoot.SetActive(true);
        HallOfLegendsRoot.SetActive(false);

        // Hyphens are removed and line breaks become spaces, so card text "A-\nB" becomes the
        // heading "A B", followed by the card's number text.
        string fullPosition = populator.PositionText.text;
        fullPosition = fullPosition.Replace("-", string.Empty);
        fullPosition = fullPosition.Replace('\n',' ');

        PositionHeadingText.text = string.Format("{0} {1}", fullPosition, populator.NumText.text);

        Populate( populator.Position);
    }

    private void Populate(AthletePosition position)
    {
        List<AthleteInstance> athletes = new List<AthleteInstance>();
        AppManager.User.AthleteCollection.GetAthletesByPosition(ref athletes, position);

        // Sort by rarity
        athletes.Sort((AthleteInstance athlete1, AthleteInstance athlete2) =>
        {
            // Athletes are sorted in ascending order of rarity.
            return athlete1.Definition.Rarity.CompareTo(athlete2.Definition.Rarity);
        });

        for (int i = 0; i < athletes.Count; ++i)
        {
            // Athletes beyond the number of cached cards are not shown. Cards follow the sorted
            // list's indices, so a non-legend's card is hidden rather than given to the next
            // legend.
            if (i < m_athletePopulators.Count)
            {
                UiAthleteCardPopulator athleteCard = m_athletePopulators[i];
                AthleteInstance athleteInstance = athletes[i];

                // If the athlete is a legend
                if (athleteInstance.IsLegend)
                {
                    // Enable card, add the data
                    athleteCard.gameObject.SetActive(true);

                    // Add the athlete
                    athleteCard.AthleteInstance = athleteInstance;
                }else
                {
                    // Disable card - athlete isn't legendary    
                    athleteCard.gameObject.SetActive(false);
                }
            }
        }

        // Disable no longer used cards
        for (int i = athletes.Count; i < m_athletePopulators.Count; ++i)
        {
            m_athletePopulators[i].gameObject.SetActive(false);
        }
    }
}
