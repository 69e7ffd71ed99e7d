using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The four play style stats of an athlete on a card (short pass, long pass, inside run, outside run). When
/// the card is compared with another athlete (the one in the team, on the athlete selection screen), each
/// stat also shows its difference from that athlete's: green above, red below, nothing when equal.
/// </summary>
public class UiAthleteStatPopulator : MonoBehaviour
{
    private const int ShortPass = 0;
    private const int LongPass = 1;
    private const int InsideRun = 2;
    private const int OutsideRun = 3;
    private const int NumStats = 4;

    public Text ShortPassText;
    public Text LongPassText;
    public Text InsideRunText;
    public Text OutsideRunText;

    public Text ShortPassDeltaText;
    public Text LongPassDeltaText;
    public Text InsideRunDeltaText;
    public Text OutsideRunDeltaText;

    public Color IncreaseColor = new Color(0f, 0.8f, 0.15f);
    public Color DecreaseColor = new Color(0.8f, 0f, 0.15f);

    private AthleteInstance m_athlete;
    private readonly int[] m_comparedStats = new int[NumStats];
    private bool m_hasComparison;

    public void Populate(AthleteInstance athlete)
    {
        m_athlete = athlete;
        Refresh();
    }

    /// <summary>
    /// Compares the stats with another athlete's (short pass, long pass, inside run, outside run); all zero
    /// means no comparison.
    /// </summary>
    public void PopulateStatDeltas(int shortPass, int longPass, int insideRun, int outsideRun)
    {
        m_comparedStats[ShortPass] = shortPass;
        m_comparedStats[LongPass] = longPass;
        m_comparedStats[InsideRun] = insideRun;
        m_comparedStats[OutsideRun] = outsideRun;
        m_hasComparison = shortPass != 0 || longPass != 0 || insideRun != 0 || outsideRun != 0;
        Refresh();
    }

    private void Refresh()
    {
        int[] stats = new int[NumStats];
        if (m_athlete != null)
        {
            stats[ShortPass] = m_athlete.ShortPass;
            stats[LongPass] = m_athlete.LongPass;
            stats[InsideRun] = m_athlete.InsideRun;
            stats[OutsideRun] = m_athlete.OutsideRun;
        }

        SetStat(ShortPassText, ShortPassDeltaText, stats[ShortPass], m_comparedStats[ShortPass]);
        SetStat(LongPassText, LongPassDeltaText, stats[LongPass], m_comparedStats[LongPass]);
        SetStat(InsideRunText, InsideRunDeltaText, stats[InsideRun], m_comparedStats[InsideRun]);
        SetStat(OutsideRunText, OutsideRunDeltaText, stats[OutsideRun], m_comparedStats[OutsideRun]);
    }

    private void SetStat(Text valueText, Text deltaText, int value, int comparedValue)
    {
        if (valueText != null)
        {
            valueText.text = m_athlete != null ? value.ToString() : string.Empty;
        }

        if (deltaText == null)
        {
            return;
        }

        int delta = value - comparedValue;
        bool showDelta = m_athlete != null && m_hasComparison && delta != 0;
        deltaText.SetVisible(showDelta);
        if (showDelta)
        {
            deltaText.text = (delta > 0 ? "+" : string.Empty) + delta.ToString();
            deltaText.color = delta > 0 ? IncreaseColor : DecreaseColor;
        }
    }
}
