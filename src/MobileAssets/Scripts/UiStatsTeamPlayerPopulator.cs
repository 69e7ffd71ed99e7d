using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One athlete of the team tab of the team stats popup: name, position, stars and the athlete's average
/// rating (for an attacker, weighted by how much the playbook uses the athlete).
/// </summary>
public class UiStatsTeamPlayerPopulator : MonoBehaviour
{
    public Text NameText;
    public Text PositionText;
    public Text RatingText;
    public UiAthleteStarPopulator Stars;

    private AthleteStats m_stats;

    public AthleteStats Stats { get { return m_stats; } }

    public void Populate(AthleteStats stats)
    {
        m_stats = stats;
        AthleteInstance athlete = stats != null ? stats.Athlete : null;

        if (NameText != null)
        {
            NameText.text = athlete != null ? athlete.Definition.Name.LastName.ToUpper() : string.Empty;
        }
        if (PositionText != null)
        {
            PositionText.text = athlete != null ? CFUtilities.GetPositionStringShort(athlete.Position, true, true) : string.Empty;
        }
        if (RatingText != null)
        {
            RatingText.text = stats != null ? stats.GetAveragedStatValue().ToString("F1") : string.Empty;
        }
        if (Stars != null)
        {
            Stars.AthleteInstance = athlete;
        }
    }
}
