/*
 * Shows only the badge for the player's current multiplayer division and points the name text at
 * that division's localisation key.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiNewDivisionPopupManager : MonoBehaviour 
{
    public GameObject[] DivisionImages;
    public LocaliseText DivisionName;

	// Use this for initialization
	private void Start () 
    {
        int division = AppManager.MultiplayerManager.CurrentDivision;

        for (int i = 0; i < DivisionImages.Length; ++i )
        {
            // Divisions count from 1, so division 3 leaves only element 2 visible and hides every
            // other badge.
            DivisionImages[i].SetVisible( i + 1 == division );
        }

        DivisionName.SetKey("Tournament_Division_" + division );
    }
	
}
