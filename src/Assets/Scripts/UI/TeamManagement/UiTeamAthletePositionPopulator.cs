/*
 * Shows, for one athlete position, how many athletes the user owns, which badge to display, and
 * the localisation key for the position button. Assigning AthletePosition stores the value and
 * refreshes straight away, reading counts from the user's athlete collection each time.
 */
using UnityEngine;
using MelriLor.UI;
using MelriLor;
using UnityEngine.UI;

public class UiTeamAthletePositionPopulator : MonoBehaviour
{
	public UINotify NewFlag;
	public Text TotalOwnedCount;
	public LocaliseText SelectPositionButton;
	
	private AthletePosition m_position;
	public AthletePosition AthletePosition
	{
		get 
		{
			return m_position;
		}
		set 
		{
			m_position = value;
			// Because the setter refreshes, assigning a position is enough to update the counts,
			// badge and button key.
			Refresh();
		}
	}
	
	public void Refresh()
	{
		AthleteCollection collection = AppManager.User.AthleteCollection;
		int unseen = collection.CountAthletesOfPosition(m_position, true);
		int count = collection.CountAthletesOfPosition(m_position, false);
		int legends = collection.CountAthletesOfPositionThatCanLegend(m_position);
		
		// The badge checks in priority order, so with 1 unseen and 2 legends it shows new rather
		// than the alert.
		if (unseen > 0)
		{	
			NewFlag.ShowNew();
		}
		else if (legends > 0)
		{
			NewFlag.ShowAlert();
		}
		else
		{
			NewFlag.Hide();
		}
		
		TotalOwnedCount.text = count.ToString();
		SelectPositionButton.Key = CFUtilities.GetPositionStringLong(m_position, false, true, true);
	}
}
