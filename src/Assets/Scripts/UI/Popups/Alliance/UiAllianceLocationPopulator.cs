/*
 * One region button in the alliance location picker. Populate stores the manager and region, gives
 * both labels the region's name key and starts unselected. A press reports this button to the
 * manager, and ToggleSelected swaps between the selected and button visuals.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceLocationPopulator : MonoBehaviour
{
    public GameObject SelectedNode;
    public GameObject ButtonNode;
    public LocaliseText SelectedRegionName;
    public LocaliseText ButtonRegionName;

    private RegionName m_region;
    private UiAllianceLocationManager m_manager;

    public RegionName Region
    {
        get
        {
            return m_region;
        }
    }

    public void Populate(UiAllianceLocationManager manager, RegionName region)
    {
        m_manager = manager;
        m_region = region;

        SelectedRegionName.SetKey(m_region.Name);
        ButtonRegionName.SetKey(m_region.Name);

        // Every newly populated button starts in the unselected state.
        ToggleSelected(false);
    }

    public void ToggleSelected(bool selected)
    {
        // Exactly one of the two nodes is visible at a time.
        SelectedNode.SetVisible(selected);
        ButtonNode.SetVisible(!selected);
    }

    public void OnButtonPressed()
    {
        // An unpopulated button ignores presses.
        if(m_manager == null)
            return;

        m_manager.RegionSelected(this);
    }
}
