/*
 * Shows a cloud overlay on seasons beyond the one in progress and hides it on seasons already
 * reached, making its canvas draw above others with sorting order 1.
 */
using UnityEngine;

public class UiCampaignCloudPopulator : MonoBehaviour
{
    public Canvas cloudsCanvas;

    private void OnEnable()
    {
        // Sorting is set only when not already overridden, so an override set elsewhere keeps its
        // order.
        if (!cloudsCanvas.overrideSorting)
        {
            cloudsCanvas.overrideSorting = true;
            cloudsCanvas.sortingOrder = 1;
        }
    }

    public void Populate(int season)
    {
        if (season <= AppManager.CampaignModeManager.ProgressMatchSeasonToComplete)
        {
            gameObject.SetActive(false);
            return;
        }

        if (season == AppManager.CampaignModeManager.ProgressMatchSeasonToComplete + 1)
        {
            gameObject.SetActive(true);
            RectTransform clouds = GetComponent<RectTransform>();
            clouds.anchoredPosition = new Vector2(0, 960f);
        }
        else
        {
            gameObject.SetActive(true);
            RectTransform clouds = GetComponent<RectTransform>();
            clouds.anchoredPosition = new Vector2(0, 960f);
        }
    }
}
