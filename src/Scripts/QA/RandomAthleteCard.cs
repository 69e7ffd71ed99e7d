using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A QA card showing one athlete of the athlete database: name, position, rarity and the four
/// stats. It shows a random athlete unless it is given one by its database index.
/// </summary>
public class RandomAthleteCard : MonoBehaviour
{
    public Text NameText;
    public Text PositionText;
    public Text RarityText;
    public Text StatsText;

    private bool m_populated;

    public AthleteDefinition Athlete { get; private set; }

    private void Start()
    {
        if (!m_populated)
        {
            AthleteDatabase athletes = AppManager.DatabaseManager.AthleteDatabase;
            if (athletes != null && athletes.Count > 0)
            {
                PopulateIndex(Random.Range(0, athletes.Count));
            }
        }
    }

    /// <summary>Shows the athlete at this index of the athlete database.</summary>
    public void PopulateIndex(int index)
    {
        m_populated = true;
        Athlete = AppManager.DatabaseManager.AthleteDatabase.GetDefinitionByIndex(index);
        if (Athlete == null)
        {
            gameObject.SetActive(false);
            return;
        }

        SetText(NameText, Athlete.FullName);
        SetText(PositionText, CFUtilities.GetPositionStringShort(Athlete.Position));
        SetText(RarityText, Athlete.Rarity.ToString());
        SetText(StatsText, string.Format("IR {0}  OR {1}  SP {2}  LP {3}", Athlete.InsideRun, Athlete.OutsideRun, Athlete.ShortPass, Athlete.LongPass));
    }

    private static void SetText(Text text, string value)
    {
        if (text != null)
        {
            text.text = value;
        }
    }
}
