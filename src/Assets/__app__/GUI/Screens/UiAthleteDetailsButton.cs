/*
 * Opens the full athlete popup for a card: the card's athlete becomes the selected athlete before
 * the popup is shown, and the card is notified afterwards.
 */
using MelriLor.Core;
using UnityEngine;

public class UiAthleteDetailsButton : MonoBehaviour
{
	// Public Methods

	public void OnButtonPressed(UiAthleteCardPopulator athleteCard)
	{
        AppManager.AppState.SelectedAthlete = athleteCard.AthleteInstance;
        AppManager.TransitionManager.ShowPopup("FullAthletePopup");
        athleteCard.OnShowDetailPressed();
	}
}
