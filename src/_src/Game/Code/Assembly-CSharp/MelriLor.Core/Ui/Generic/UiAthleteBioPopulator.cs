using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bio of an athlete on the athlete details popup: full name, number, position, height, level and
/// legend status, filled from the athlete instance set on it.
/// </summary>
public class UiAthleteBioPopulator : MonoBehaviour
{
    public Text FullNameText;
    public Text NumberText;
    public Text PositionText;
    public Text HeightText;
    public Text LevelText;
    public GameObject LegendFlag;

    private AthleteInstance m_athlete;

    public AthleteInstance AthleteInstance
    {
        get { return m_athlete; }
        set
        {
            m_athlete = value;
            Populate();
        }
    }

    public void Populate()
    {
        if (m_athlete == null)
        {
            SetText(FullNameText, string.Empty);
            SetText(NumberText, string.Empty);
            SetText(PositionText, string.Empty);
            SetText(HeightText, string.Empty);
            SetText(LevelText, string.Empty);
            if (LegendFlag != null)
            {
                LegendFlag.SetVisible(false);
            }
            return;
        }

        AthleteDefinition definition = m_athlete.Definition;
        SetText(FullNameText, definition.FullName.ToUpper());
        SetText(NumberText, "#" + definition.Number);
        SetText(PositionText, CFUtilities.GetPositionStringLong(definition.Position, true, false, true));
        SetText(HeightText, string.Format("{0}'{1}\"", definition.Height / 12, definition.Height % 12));
        SetText(LevelText, m_athlete.Level.ToString());
        if (LegendFlag != null)
        {
            LegendFlag.SetVisible(m_athlete.IsLegend);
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
