/*
 * Passes one season's map asset to each image component in the list, in order; an empty list does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class UiCampaignMapDetailsPopulator : MonoBehaviour
{
    public List<MapImageComponent> ImageComponents = new List<MapImageComponent>();

    public void Populate(CampaignSeasonMapAsset mapAsset)
    {
        for (int i = 0; i < ImageComponents.Count; i++)
        {
            ImageComponents[i].Populate(mapAsset);
        }
    }
}
