using UnityEngine;
using UnityEngine.UI;

public class UiLegendPopupManager : MonoBehaviour
{
    public AthleteUICardParent TeamCardParent;

    public UiAthleteSelectionManager AthleteSelectionManager;

    // The stars on the screen
    public Image[] Stars;
    public Color NormalStarOutline;
    public Color NewStarOutline;
    public Text PrestigePointsText;

    // The athlete we're looking at
    private UiAthleteCardPopulator m_selectedCard;

    public void LaunchPopup(UiAthleteCardPopulator selectedCard)
    {
        m_selectedCard = selectedCard;

        // Display the information
        gameObject.SetActive(true);
        
        TeamCardParent.SetAthletesVisible(false);

        Refresh();
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
        TeamCardParent.SetAthletesVisible(true);

        AthleteSelectionManager.Refresh();
    }

    public void Refresh()
    {
        if(m_selectedCard == null || m_selectedCard.AthleteInstance == null || Stars == null)
        {
            return;
        }

        // Add the prestige count to the screen
        PrestigePointsText.text = string.Format("+{0:N0} Prestige Points", 1000);

        // Determine the stars to show
        for (int i = 0; i < Stars.Length; ++i)
        {
            if (m_selectedCard.AthleteInstance.EvoLevel > i)
            {
                Stars[i].color = Color.white;
            }else
            {
                Stars[i].color = Color.black;
            }

            // Check if it's the star we're about to gain, if so fade in an outline as appropriate
            Outline ring = Stars[i].gameObject.GetComponentInChildren<Outline>();
            if (ring)
            {
                if(i == m_selectedCard.AthleteInstance.EvoLevel)
                {
                    ring.effectColor = NewStarOutline;
                }else
                {
                    ring.effectColor = NormalStarOutline;
                }
            }
        }
    }
}
