/*
 * Shows a match result: trophy children for gold, silver and bronze, top-player or podium
 * indicators by position, and localized position text. OnEnable reapplies the last stored score
 * and position unless this is a bowl trophy, and the bowl variant always ends with empty text.
 */
using MelriLor.Core;
using MelriLor.UI;
using System.Collections.Generic;
using UnityEngine;

public class UiCampaignTrophiesPopulator : MonoBehaviour {

	private static LanguageDatabase LanguageDatabase { get { return AppManager.DatabaseManager.LanguageDatabase; } }

	public GameObject topPlayersIndicator;
	public GameObject podiumPlayersIndicator;
	public SmartText playerPositionRaking;

	[HideInInspector]
	public int playerScore;
	[HideInInspector]
	public int playerPosition;

	public bool isBowlTrophy;

	void OnEnable() {
		if (isBowlTrophy) {
			return;
		}
		Populate(playerScore, playerPosition);
	}

	private List<CampaignSeasonDefinition.TrophyType> m_trophies = new List<CampaignSeasonDefinition.TrophyType>();
	/// <summary>
	/// Keeps the caller's list reference instead of copying it, then applies it at once.
	/// </summary>
	public void PopulateTrophies(List<CampaignSeasonDefinition.TrophyType> trophies) {
		m_trophies = trophies;
		PopulateTrophies();
	}

	public void PopulateTrophies() {
		// Expects at least three children, ordered gold, silver, bronze.
		if (transform.childCount < 1) {
			Log.Error("{0} UiCampaignTrophiesPopulator, no child found which means no trophies to populate", gameObject);
			return;
		}

		var firstChild = transform.GetChild(0);
		if (m_trophies == null || m_trophies.Count == 0) {
			Log.Error("empty trophies");
			return;
		}

		var trophy = firstChild;
		trophy.gameObject.SetActive(m_trophies.Contains(CampaignSeasonDefinition.TrophyType.Gold));

		trophy = transform.GetChild(1);
		trophy.gameObject.SetActive(m_trophies.Contains(CampaignSeasonDefinition.TrophyType.Silver));

		trophy = transform.GetChild(2);
		trophy.gameObject.SetActive(m_trophies.Contains(CampaignSeasonDefinition.TrophyType.Bronze));
	}

	public void Populate (int score, int position) {
		playerScore = score;
		playerPosition = position;

		// Positions 1 to 3 show the podium indicator and positions above 3 the top indicator; 0 or
		// below shows neither.
		topPlayersIndicator.SetActive(position > 3);

		if (podiumPlayersIndicator != null) {
			podiumPlayersIndicator.SetActive(position <= 3 && position > 0);
		}

		if (playerPositionRaking != null) {
			// If user is not on the podium, update the position text
			string positionTextPopulation = string.Empty;

			// Position 0 or below gives empty text, 1 to 3 use the key "Campaign_Match_Position_"
			// plus the number, and higher positions use the ordinal translation, or just the
			// formatted number when no ordinal exists.
			if (position <= 0) {
				positionTextPopulation = string.Empty; // User didn't play the match, thats why there is no population
			} else if (position < 4) {
				positionTextPopulation = LanguageDatabase.Translate("Campaign_Match_Position_" + position);
			} else {
				var ordinal = LanguageDatabase.GetOrdinalTranslation(position);
				if (string.IsNullOrEmpty(ordinal)) {
					positionTextPopulation = position.ToString("N0");
				} else {
					positionTextPopulation = LanguageDatabase.TranslateWithParameters("Campaign_Match_Position", position.ToString("N0"), ordinal);
				}
			}

			playerPositionRaking.SetText(positionTextPopulation);

			// Bowl trophies overwrite the text they just computed with empty text.
			if (isBowlTrophy) {
				playerPositionRaking.SetText(string.Empty);
			}
		}
	}
}
