/*
 * Lets the user pick a flag color and an icon for an alliance being created. Populate clones the
 * first column under each list parent until there are enough columns, fills every selection
 * populator with its index, and marks the pending color and icon as selected. Selecting an entry
 * updates the highlight and the preview. The choices are written back to the alliance manager only
 * when Choose is pressed, which then leaves the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceChooseIconManager : MonoBehaviour
{
	public Image CurrentFlag;
	public RawImage CurrentIcon;
	public Text AllianceName;
	public Transform ColorListParent;
	public Transform IconListParent;

	private int m_selectedColor;
	private int m_selectedIcon;

	private List<UiAllianceIconSelectionPopulator> m_colorPopulators;
	private List<UiAllianceIconSelectionPopulator> m_iconPopulators;

	private void Start()
	{
		m_colorPopulators = new List<UiAllianceIconSelectionPopulator>();
		m_iconPopulators = new List<UiAllianceIconSelectionPopulator>();

		Populate();
	}

	private void Populate()
	{
		AllianceColorMap colorMap = AppManager.AllianceManager.ColorMap;

		GameObject colorColumn = ColorListParent.GetChild(0).gameObject;

		// Adds copies of the first column until the child count reaches half the number of flag
		// colors, so 12 colors give 6 columns; columns are never removed if there are already
		// more.
		while (ColorListParent.childCount < colorMap.FlagColors.Length/2)
		{
			GameObject obj = Instantiate(colorColumn);
			obj.transform.SetParent(ColorListParent, false);
		}

		// Populators are numbered in hierarchy order, and that order is the color index passed to
		// PopulateColor.
		ColorListParent.GetComponentsInChildren<UiAllianceIconSelectionPopulator>(m_colorPopulators);
		m_selectedColor = AppManager.AllianceManager.PendingAllianceColor;
		for (int i=0; i<m_colorPopulators.Count; ++i)
		{
			m_colorPopulators[i].PopulateColor(i, colorMap, this);
			m_colorPopulators[i].Selected = m_selectedColor == i;
		}

		GameObject iconColumn = IconListParent.GetChild(0).gameObject;

		while (IconListParent.childCount < colorMap.IconTextures.Length/2)
		{
			GameObject obj = Instantiate(iconColumn);
			obj.transform.SetParent(IconListParent, false);
		}

		IconListParent.GetComponentsInChildren<UiAllianceIconSelectionPopulator>(m_iconPopulators);
		m_selectedIcon = AppManager.AllianceManager.PendingAllianceIcon;
		for (int i=0; i<m_iconPopulators.Count; ++i)
		{
			m_iconPopulators[i].PopulateIcon(i, colorMap, this);
			m_iconPopulators[i].Selected = m_selectedIcon == i;
		}

		CurrentFlag.SetColor(colorMap.GetFlagColor(m_selectedColor));

		// The icon preview is optional; with none assigned, only the flag color is shown.
		if (CurrentIcon != null)
		{
			CurrentIcon.texture = colorMap.GetIconTexture(m_selectedIcon);
		}

		AllianceName.SetText(AppManager.AllianceManager.PendingAllianceName);
	}

	public void OnColorSelected(int color)
	{
		m_selectedColor = color;
		// Re-marks every entry so only the one at the chosen index stays selected.
		for (int i=0; i<m_colorPopulators.Count; ++i)
		{
			m_colorPopulators[i].Selected = m_selectedColor == i;
		}

		CurrentFlag.SetColor(AppManager.AllianceManager.ColorMap.GetFlagColor(m_selectedColor));
	}

	public void OnIconSelected(int icon)
	{
		m_selectedIcon = icon;
		for (int i=0; i<m_iconPopulators.Count; ++i)
		{
			m_iconPopulators[i].Selected = m_selectedIcon == i;
		}
	
		if (CurrentIcon != null)
		{
			CurrentIcon.texture = AppManager.AllianceManager.ColorMap.GetIconTexture(m_selectedIcon);
		}
	}



	public void OnChoosePressed()
	{
		AppManager.AllianceManager.PendingAllianceColor = m_selectedColor;
		AppManager.AllianceManager.PendingAllianceIcon = m_selectedIcon;

		// Choose leaves through the same back handling as a normal exit from the screen.
		GetComponent<UiBackAfterAnimation>().OnBackButtonPressed();
	}
}
