/*
 * Sets up one season's map page from its definition: the map asset goes to the bezier path when
 * repopulatePathMesh is set, to the optional detail images and to the background, then the solid
 * path's fill is set from campaign progress. A missing definition or map asset logs a warning and
 * leaves the page untouched.
 */
using UnityEngine;

#pragma warning disable 618

public class UiCampaignSeasonMapPopulator : MonoBehaviour
{
    public MapImageComponent mapBackground;
    public UiCampaignMapDetailsPopulator detailsPopulator;

    public UIBezierPathImage mapPathDashed;
    public UIBezierPathImage mapPath;

    public UIBezierPath bezierPath;

    public bool repopulatePathMesh = false;

    public void Populate(int season)
    {
        CampaignSeasonDefinition seasonDef = AppManager.DatabaseManager.CampaignSeasonDatabase[season];
        if (seasonDef == null)
        {
            MelriLor.Core.Log.Warning("Missing Season Definition for season {0}", season);
            return;
        }
        CampaignSeasonMapAsset mapAsset = seasonDef.MapAsset;
        if (mapAsset == null)
        {
            MelriLor.Core.Log.Warning("Missing Season Map Asset for season {0}", season);
            return;
        }

        if(repopulatePathMesh)
        {
            bezierPath.SetTargetMap(mapAsset);
        }

        if (detailsPopulator != null)
        {
            detailsPopulator.Populate(mapAsset);
        }

        mapBackground.Populate(mapAsset);

        // Earlier seasons get fill 14, the current season its normalised match progress plus 1,
        // later seasons 1; e.g. progress at match 4 gives 5.
        if(season < AppManager.CampaignModeManager.ProgressMatchSeasonToComplete)
        {
            mapPath.SetPathFillValue(14f);
        }
        else if(season == AppManager.CampaignModeManager.ProgressMatchSeasonToComplete)
        {
            mapPath.SetPathFillValue(AppManager.CampaignModeManager.ProgressNormalizedMatchToComplete + 1);
        }
        else
        {
            mapPath.SetPathFillValue(1f);
        }
    }
}
