/*
 * Builds the region picker. It makes one populator per AllianceRegions entry, reusing those
 * already under Content and instantiating PrefabTemplate for the rest, and it highlights the
 * manager's SelectedRegion. RegionSelected clears the old highlight, stores the new region in the
 * manager and highlights it.
 */
using UnityEngine;
using System.Collections.Generic;
using CF.Online;

public class UiAllianceLocationManager : MonoBehaviour
{
    public GameObject Content;
    public GameObject PrefabTemplate;

    private List<UiAllianceLocationPopulator> m_populators;

    void Start()
    {
        // The capacity is only a size hint; the next call loads the populators that already exist
        // under Content.
        m_populators = new List<UiAllianceLocationPopulator>(AllianceManager.AllianceRegions.Count);
        Content.GetComponentsInChildren<UiAllianceLocationPopulator>(m_populators);

        Populate();
    }

    void Populate()
    {
        for (int i = 0; i < AllianceManager.AllianceRegions.Count; i++)
        {
            UiAllianceLocationPopulator populator = null;
            // Existing populators are used in child order. If there are more populators than
            // regions, the extra ones are left untouched.
            if (i < m_populators.Count)
            {
                populator = m_populators[i];
            }
            else
            {
                GameObject prefab = GameObject.Instantiate(PrefabTemplate) as GameObject;
                prefab.transform.SetParent(Content.transform, false);
                // The true argument lets the lookup find the populator even on an inactive child
                // of the new instance.
                populator = prefab.GetComponentInChildren<UiAllianceLocationPopulator>(/*includeInactive*/true);
                m_populators.Add(populator);
            }

            populator.Populate(this, AllianceManager.AllianceRegions[i]);

            if(AllianceManager.AllianceRegions[i] == AppManager.AllianceManager.SelectedRegion)
            {
                populator.ToggleSelected(true);
            }
        }
    }

    public void RegionSelected(UiAllianceLocationPopulator newRegion)
    {
        //deselect the previously selected region
        if(AppManager.AllianceManager.SelectedRegion !=null)
        {
            // Every populator whose Region matches the old selection is turned off before the new
            // one is turned on.
            for(int i=0; i<m_populators.Count; i++)
            {
                if(m_populators[i].Region == AppManager.AllianceManager.SelectedRegion)
                {
                    m_populators[i].ToggleSelected(false);
                }
            }
        }
            
        AppManager.AllianceManager.SelectedRegion = newRegion.Region;
        newRegion.ToggleSelected(true);
    }
}
