/*
 * Fills the attached Image from a campaign map asset by sprite name, keeping any sprite already
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapImageComponent : MonoBehaviour
{
    public string SpriteSheetName;
    public string SpriteName;
    public Image ImageComponent;

    public void Populate(CampaignSeasonMapAsset mapAsset)
    {
        if (ImageComponent.sprite == null)
        {
            ImageComponent.sprite = mapAsset.GetSprite(SpriteName);
        }
    }
}
