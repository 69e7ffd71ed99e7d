/*
 * One swatch in the alliance icon chooser. It is populated either as a flag colour or as an icon
 * texture. When pressed, it reports its index to the manager as a colour or icon choice and marks
 * itself selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceIconSelectionPopulator : MonoBehaviour
{
    public Image FlagImage;
    public RawImage IconImage;
    public GameObject SelectedHighlight;

    private bool m_selected;
    private int m_index;
    private bool m_isColor;

    private UiAllianceChooseIconManager m_manager;

    /// <summary>
    /// The setter also shows or hides the highlight, so the flag and visuals stay in step.
    /// </summary>
    public bool Selected
    {
        get
        {
            return m_selected;
        }
        set
        {
            m_selected = value;
            SelectedHighlight.SetVisible(m_selected);
        }
    }

    public void PopulateColor(int index, AllianceColorMap colorMap, UiAllianceChooseIconManager manager)
    {
        m_index = index;
        m_manager = manager;

        m_isColor = true;

        FlagImage.SetColor(colorMap.GetFlagColor(index));
    }

    public void PopulateIcon(int index, AllianceColorMap colorMap, UiAllianceChooseIconManager manager)
    {
        m_index = index;
        m_manager = manager;

        m_isColor = false;
        
        // IconImage is optional; without it, only the index and manager are stored.
        if(IconImage != null)
            IconImage.texture = colorMap.GetIconTexture(index);
    }

    public void OnSelected()
    {
        // A swatch that was never populated ignores presses.
        if (m_manager == null)
            return;

        // The last Populate call decides which manager callback receives the index.
        if (m_isColor)
        {
            m_manager.OnColorSelected(m_index);
            Selected = true;
        }
        else
        {
            m_manager.OnIconSelected(m_index);
            Selected = true;
        }
    }
}
