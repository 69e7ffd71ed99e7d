/*
 * Shows either the translated qualified label or the translated number of trophies still needed
 * for a bowl match.
 */
using MelriLor.UI;
using UnityEngine;

public class UiCampaignBowlMatchNormalPopulator : MonoBehaviour {

	public SmartText TrophiesRequiredText;
	public void Populate(int nToGo, bool qualified) {
		if (qualified) {
			TrophiesRequiredText.SetText(AppManager.DatabaseManager.LanguageDatabase.Translate("Campaign_Qualified"));
		} else {
			// Negative counts are shown as 0.
			TrophiesRequiredText.SetText(AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("Campaign_ToGo", Mathf.Max(0, nToGo)));
		}
	}
}
