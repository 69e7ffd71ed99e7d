/*
 * Holds scene references for the athlete row that UiMissedGachaEntryPopulator fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiMissedAthleteEntry : MonoBehaviour 
{
	public UiAthleteStarPopulator StarPopulator;
	public Text PositionText;
	public Text NameText;
	public UINotify Notification;
}
