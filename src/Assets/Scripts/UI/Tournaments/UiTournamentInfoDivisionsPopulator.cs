/*
 * Fills the division info panel. It shows the marker for the user's current division and paints
 * the team helmet in that slot. It labels each division with its prestige range from the user's
 * cost row. OnEnable calls it every time the panel is enabled, but the Populated flag makes later
 * calls return early until something sets it false again.
 */
using UnityEngine;
using MelriLor;
using MelriLor.UI;

public class UiTournamentInfoDivisionsPopulator : MonoBehaviour
{
	public GameObject[] UserIdentifiers;
	public UiTeamHelmetPopulator[] Helmets;
	public SmartText[] DivisionPrestigeLevels;
	
	[System.NonSerialized]
	public bool Populated;
	
	void OnEnable()
	{
		Populate();	
	}
	
	public void Populate()
	{
		if (Populated)
			return;
		
		// CurrentDivision is treated as 1-based. Any result outside 0 to 3 falls back to index 3,
		// for example 0 gives -1 and then 3.
		int division = AppManager.MultiplayerManager.CurrentDivision - 1;
		if (division > 3 || division < 0)
			division = 3;
		
		for (int i = 0; UserIdentifiers != null && i < UserIdentifiers.Length; ++i)
		{
			UIExtensions.SetVisible(UserIdentifiers[i], i == division);
		}
		
		// Only the upper bound needs checking here, because division is already at least 0.
		if (division < Helmets.Length)
		{
			Helmets[division].Populate(AppManager.User.TeamDesign, AppManager.User.TeamColor, AppManager.User.TeamLogo, false);
		}
		
		CostRowDefinition costRowDefinition = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser();
		bool reachable = false;
		// Walks from the last division down, so the highest labelled division gets "min+" and each
		// lower one gets "min-max".
		for (int i = DivisionPrestigeLevels.Length - 1; i >= 0 ; --i)
		{
			int minPrestige = 1;
			int maxPrestige = 3;
			
			// Bracket i is division i's top prestige, and the division starts one above the
			// previous bracket. For example, brackets {5,10} give 1-5 and 6-10. Without a bracket
			// the range stays 1-3.
			if (i < costRowDefinition.DivisionBrackets.Length)
			{
				if (i > 0)
					minPrestige = costRowDefinition.DivisionBrackets[i-1] + 1;
				maxPrestige = costRowDefinition.DivisionBrackets[i];
			}
			
			// Coming Soon labels leave reachable false, so with brackets {5,10,100} the labels
			// read Coming Soon, then 6+, then 1-5 in the translated form.
			if (maxPrestige >= 100)
			{
				UIExtensions.SetText(DivisionPrestigeLevels[i], AppManager.DatabaseManager.LanguageDatabase.Translate("Store_ComingSoon"));
			}
			else
			{
				string minPrestigeStr = AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("Tournament_Info_Prestige", minPrestige);
				
				if (!reachable)
				{
					minPrestigeStr += "+";
				}
				else
				{
					// Only the minimum passes through translation, and the maximum is appended as
					// a bare number.
					minPrestigeStr = string.Format("{0}-{1}", minPrestigeStr, maxPrestige);
				}
				
				UIExtensions.SetText(DivisionPrestigeLevels[i], minPrestigeStr);
				reachable = true;
			}
		}
		
		Populated = true;
	}
}
