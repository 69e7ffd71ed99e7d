/*
 * Level-up popup that compares an athlete's short pass, long pass, inside run and outside run
 * stats at the current level with those at an earlier level. LaunchPopup stores the card and the
 * old level, activates the popup, hides the team cards and calls Refresh. ClosePopup reverses that
 * visibility and refreshes the athlete selection. Refresh reads the stored card, so it needs
 * LaunchPopup to have run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiLevelUpPopupManager : MonoBehaviour
{
    public AthleteUICardParent  TeamCardParent;
    public MelriLor.UI.SmartText     LevelText;
    public UiAthleteSelectionManager AthleteSelectionManager;

    /// <summary>
    /// Set only by LaunchPopup; Refresh reads these two fields to know which athlete to show and
    /// which level to compare against.
    /// </summary>
    private UiAthleteCardPopulator m_selectedCard;
    private int                    m_oldLevel;

    public Text SPCurrentText;
    public Text SPOldText;
    public Text SPDifferenceText;

    public Text LPCurrentText;
    public Text LPOldText;
    public Text LPDifferenceText;

    public Text IRCurrentText;
    public Text IROldText;
    public Text IRDifferenceText;

    public Text ORCurrentText;
    public Text OROldText;
    public Text ORDifferenceText;

    /// <summary>
    /// Launches the popup for the given card
    /// </summary>
    public void LaunchPopup(  UiAthleteCardPopulator selectedCard, int oldLevel)
    {
        m_selectedCard = selectedCard;
        m_oldLevel = oldLevel;

        gameObject.SetActive(true);
        TeamCardParent.SetAthletesVisible(false);

        Refresh();
    }

    /// <summary>
    /// Closes the popup.
    /// </summary>
    public void ClosePopup()
	{
        gameObject.SetActive(false);
        TeamCardParent.SetAthletesVisible(true);
        AthleteSelectionManager.Refresh();
    }

    /// <summary>
    /// Refreshes the UI to match the state of the currently 'selected' card.
    /// </summary>
    public void Refresh()
    {
        AthleteInstance athleteInstance = m_selectedCard.AthleteInstance;
        // A card without an athlete leaves the level text and every stat text as they were.
        if ( athleteInstance == null )
        {
            return;
        }

        // The img tag is markup that SmartText renders, so it must stay inside the format string.
        LevelText.text = string.Format("<img=LevelUpBlue/>LEVEL {0}", athleteInstance.Level);

        PopulateStat(athleteInstance, SPCurrentText, SPOldText, SPDifferenceText, AthleteStyle.ShortPass, m_oldLevel);
        PopulateStat(athleteInstance, LPCurrentText, LPOldText, LPDifferenceText, AthleteStyle.LongPass, m_oldLevel);
        PopulateStat(athleteInstance, IRCurrentText, IROldText, IRDifferenceText, AthleteStyle.InsideRun, m_oldLevel);
        PopulateStat(athleteInstance, ORCurrentText, OROldText, ORDifferenceText, AthleteStyle.OutsideRun, m_oldLevel);
    }

    /// <summary>
    /// Writes the current value, the value at oldLevel and their difference into the three texts.
    /// </summary>
    public void PopulateStat(AthleteInstance athlete, Text newText, Text oldText, Text differenceText, AthleteStyle stat, int oldLevel)
    {
        int currentValue = athlete.GetStat(stat);
        int prevLevelValue = athlete.GetStatForLevel(stat, oldLevel);
        // For example, a current value of 52 and an old-level value of 47 give a difference of 5,
        // which is shown as "+5".
        int difference = currentValue - prevLevelValue;

        newText.text = currentValue.ToString();
        oldText.text = prevLevelValue.ToString();
        differenceText.text = string.Format("+{0}", difference.ToString());
    }
}
