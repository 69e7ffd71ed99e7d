/*
 * Shows the first nTrophies trophy objects and hides the rest.
 */
using UnityEngine;

public class UiCampaignTrophiesPopulator : MonoBehaviour {

  public GameObject[] trophies;

  public void Populate(int nTrophies) {

    for (int i = 0; i < trophies.Length; ++i) {
      trophies[i].SetActive(i < nTrophies);
    }

  }


}
