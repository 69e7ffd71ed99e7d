/*
 * Activates only the trophy at index season mod count; with 3 trophies, season 4 shows index 1.
 */
using UnityEngine;

public class UiCampaignBowlMatchVictoryPopulator : MonoBehaviour {
	public GameObject[] VictoryThrophies;

	public void Populate(int season) {
		for (int i = 0; i < VictoryThrophies.Length; i++) {
			VictoryThrophies[i].SetActive(season % VictoryThrophies.Length == i);
		}
	}
}
