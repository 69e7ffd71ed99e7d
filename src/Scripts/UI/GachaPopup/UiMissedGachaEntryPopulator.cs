/*
 * Shows one missed gacha result as either an athlete row or a play row. The generic Populate casts
 * its content to MissedGachaEntry, and a null or non-matching value deactivates the whole object.
 * Otherwise IsAthlete decides which one of the two child rows is visible. That row is filled from
 * the talent, with a new badge when the athlete's NumDupes is 1 or the play's Knowledge is 0, and
 * the badge is hidden in every other case.
 */
using UnityEngine;

public class UiMissedGachaEntryPopulator : UiPopulator 
{
	public UiMissedAthleteEntry AthleteEntry;
	public UiMissedPlayEntry PlayEntry;

    public override void Populate<T>(T content) 
    {
        // The as cast yields null for any other content type, which takes the hide path.
        Populate(content as MissedGachaEntry);
    }

	protected void Populate(MissedGachaEntry entry) 
	{
        if (entry == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            // Only one row is visible at a time, because the flags are exact opposites.
            AthleteEntry.SetVisible(entry.IsAthlete);
            PlayEntry.SetVisible(!entry.IsAthlete);

            if (entry.IsAthlete)
            {
                // If Talent is not the expected type, the row is still made visible but keeps
                // whatever text it had before.
                var athlete = entry.Talent as AthleteInstance;
                if (athlete != null)
                {
                    AthleteEntry.PositionText.SetText(athlete.Position.ToString());
                    AthleteEntry.NameText.SetText(athlete.Definition.FullName);
                    AthleteEntry.StarPopulator.PopulateRarity((int)athlete.Definition.Rarity, true, true);

                    if (athlete.NumDupes == 1)
                    {
                        AthleteEntry.Notification.ShowNew();
                    }
                    else
                    {
                        AthleteEntry.Notification.Hide();
                    }
                }
            }
            else
            {
                var play = entry.Talent as PlayInstance;
                if (play != null)
                {
                    PlayEntry.PlayNameText.SetText(play.Definition.Name);
                    PlayEntry.CategoryText.SetText(CovertToShort(play.Definition.Category));
                    // AverageYards is shown as its plain ToString value, with no formatting.
                    PlayEntry.YardsText.SetText(play.AverageYards.ToString());

                    if (play.Knowledge == 0)
                    {
                        PlayEntry.Notification.ShowNew();
                    }
                    else
                    {
                        PlayEntry.Notification.Hide();
                    }
                }
            }
        }
	}

    /// <summary>
    /// Maps the four run and pass styles to two-letter labels, so OutsideRun gives "OR"; any other
    /// style gives an empty string.
    /// </summary>
    private string CovertToShort(AthleteStyle style)
    {
        string category = string.Empty;
        switch (style)
        {
            case AthleteStyle.InsideRun:
                category = "IR";
                break;
            case AthleteStyle.OutsideRun:
                category = "OR";
                break;
            case AthleteStyle.ShortPass:
                category = "SP";
                break;
            case AthleteStyle.LongPass:
                category = "LP";
                break;
        }
        return category;
    }
}
