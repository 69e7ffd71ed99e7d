using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An athlete card of the team screens: name, position, number, level, rarity, stars, the athlete's picture,
/// the play style stats, the level up button and the new / legend / dream flags, all filled from the
/// athlete instance set on it.
/// </summary>
public class UiAthleteCardPopulator : MonoBehaviour
{
    public Text FirstNameText;
    public Text LastNameText;
    public Text PositionText;
    public Text NumberText;
    public Text LevelText;
    public Text DupesText;
    public GameObject[] RarityBackgrounds;
    public GameObject NewFlag;
    public GameObject LegendFlag;
    public Image DreamProgressFill;

    public UiAthleteStarPopulator Stars;
    public UiAthleteCardImage CardImage;
    public UiAthleteStatPopulator StatPopulator;
    public UiLevelUpButtonPopulator LevelUpButtonPopulator;
    public Animation LevelUpAnimation;

    private AthleteInstance m_athlete;

    public AthleteInstance AthleteInstance
    {
        get { return m_athlete; }
        set
        {
            m_athlete = value;
            Populate(false);
        }
    }

    /// <summary>
    /// Fills the card. The picture is rendered again when the athlete changes, or when asked to (after a
    /// training, which can change the athlete's look).
    /// </summary>
    public void Populate(bool refreshImage)
    {
        if (m_athlete == null)
        {
            Clear();
            return;
        }

        AthleteDefinition definition = m_athlete.Definition;

        SetText(FirstNameText, definition.Name.FirstNameAndSuffix.ToUpper());
        SetText(LastNameText, definition.Name.LastName.ToUpper());
        SetText(PositionText, CFUtilities.GetPositionStringShort(definition.Position, true, true));
        SetText(NumberText, definition.Number.ToString());
        SetText(LevelText, m_athlete.Level.ToString());
        SetText(DupesText, m_athlete.NumDupes > 0 ? "+" + m_athlete.NumDupes : string.Empty);

        int rarity = (int)definition.Rarity;
        if (RarityBackgrounds != null)
        {
            for (int i = 0; i < RarityBackgrounds.Length; i++)
            {
                if (RarityBackgrounds[i] != null)
                {
                    RarityBackgrounds[i].SetVisible(i == rarity);
                }
            }
        }

        if (NewFlag != null)
        {
            NewFlag.SetVisible(!m_athlete.SeenOnAthleteSelection);
        }
        if (LegendFlag != null)
        {
            LegendFlag.SetVisible(m_athlete.IsLegend);
        }
        if (DreamProgressFill != null)
        {
            DreamProgressFill.fillAmount = Mathf.Clamp01(m_athlete.DreamProgressProportion);
        }

        if (Stars != null)
        {
            Stars.IgnoreAthleteChange = true;
            Stars.AthleteInstance = m_athlete;
            Stars.Populate();
        }
        if (CardImage != null && (refreshImage || CardImage.AthleteInstance != m_athlete))
        {
            CardImage.SetAthlete(m_athlete);
        }
        if (StatPopulator != null)
        {
            StatPopulator.Populate(m_athlete);
        }
        if (LevelUpButtonPopulator != null)
        {
            LevelUpButtonPopulator.Populate(m_athlete);
        }
    }

    /// <summary>The card's details button: shows the full athlete popup of this card's athlete.</summary>
    public void OnShowDetailPressed()
    {
        if (m_athlete == null)
        {
            return;
        }
        AppManager.AppState.SelectedAthlete = m_athlete;
        AppManager.TransitionManager.ShowPopup("FullAthletePopup");
    }

    private void Clear()
    {
        SetText(FirstNameText, string.Empty);
        SetText(LastNameText, string.Empty);
        SetText(PositionText, string.Empty);
        SetText(NumberText, string.Empty);
        SetText(LevelText, string.Empty);
        SetText(DupesText, string.Empty);
        if (CardImage != null)
        {
            CardImage.SetAthlete(null);
        }
        if (StatPopulator != null)
        {
            StatPopulator.Populate(null);
        }
        if (LevelUpButtonPopulator != null)
        {
            LevelUpButtonPopulator.Populate(null);
        }
    }

    private static void SetText(Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }
}
