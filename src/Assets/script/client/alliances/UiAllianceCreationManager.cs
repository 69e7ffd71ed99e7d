/*
 * Edits the pending options of a new alliance held by the alliance manager and sends the creation
 * request. Start resets those options, and Refresh writes them into the name field, type label,
 * required prestige, region, logo and cost text. Each control changes one pending option and
 * redraws only its own text. The create button shows only when the trimmed name is not empty, with
 * a disabled button shown otherwise. Creating shows a server-request overlay, runs the request
 * and, on success, clears the quick-join flag and presses the scene-change button for the created
 * popup.
 */
using System.Collections;
using CF.Online;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceCreationManager : MonoBehaviour
{
	public InputField AllianceNameInputField;
	public InputField AllianceDescInputField;
	public LocaliseText AllianceTypeText;
	public SmartText RequiredPrestigeText;
	public LocaliseText SelectedRegionText;
	public SmartText CostText;
	public SmartText DisabledCostText;
	public GameObject CreateButton;
	public GameObject DisabledButton;
	public UiAllianceLogoPopulator AllianceLogo;
	public UiChangeSceneButton ChangeSceneAllianceCreatedPopup;

	private AllianceManager m_allianceManager;

	/// <summary>
	/// Set while a validator writes back into an input field, so a nested change callback returns
	/// at once instead of validating again.
	/// </summary>
	private bool m_tempChangeValue = false;

	private void Start()
	{
		m_allianceManager = AppManager.AllianceManager;
		m_allianceManager.ResetPendingOptions();

		Refresh();
	}

	private void Refresh()
	{
		if (AllianceNameInputField != null)
		{
			AllianceNameInputField.text = m_allianceManager.PendingAllianceName;
			// Both buttons are toggled as a pair so one of them shows.
			bool empty = string.IsNullOrEmpty(AllianceNameInputField.text.Trim());
			CreateButton.SetVisible(!empty);
			DisabledButton.SetVisible(empty);
		}

		// The enum value of the pending type is used as an index into the name lookup table.
		AllianceTypeText.SetKey(AllianceManager.AllianceTypeNamesLUT[(int)m_allianceManager.PendingAllianceType]);
		RequiredPrestigeText.SetText(string.Format("<img=prestige/> {0:N0}", m_allianceManager.PendingAllianceRequiredPrestige));

		SelectedRegionText.SetKey(m_allianceManager.SelectedRegion.Name);
		AllianceLogo.Populate(m_allianceManager.PendingAllianceColor, m_allianceManager.PendingAllianceIcon);

		// After a quick-join attempt, the button shows only the translated label with no gold
		// price.
		if (AppManager.AllianceManager.QuickJoinAttempted)
		{
			string text = AppManager.DatabaseManager.LanguageDatabase.Translate("Alliances_CreateAlliance");
			CostText.SetText(text);
			DisabledCostText.SetText(text);
		}
		else
		{
			CostDatabase costDatabase = AppManager.DatabaseManager.CostDatabase;
			// If no cost row exists for the user, the cost text keeps whatever it showed before.
			CostRowDefinition costRow = costDatabase.GetDefinitionForUser();
			if (costRow != null)
			{
				int createAllianceCost = costRow.CreateAllianceCost;
				string text = AppManager.DatabaseManager.LanguageDatabase.Translate("Alliances_CreateAlliance");
				text = string.Format("{0} <img=gold1/> {1}", text, createAllianceCost);
				CostText.SetText(text);
				DisabledCostText.SetText(text);
			}
		}
	}

	/// <summary>
	/// Only region and logo are refreshed here.
	/// </summary>
	private void OnSceneRegainedFocus()
	{
		SelectedRegionText.SetKey(m_allianceManager.SelectedRegion.Name);
		AllianceLogo.Populate(m_allianceManager.PendingAllianceColor, m_allianceManager.PendingAllianceIcon);
	}

	public void TypeNextOnClick()
	{
		AllianceManager.TypeNextOnClick(ref m_allianceManager.PendingAllianceType, false);
		AllianceTypeText.SetKey(AllianceManager.AllianceTypeNamesLUT[(int)m_allianceManager.PendingAllianceType]);
	}

	public void TypePreviousOnClick()
	{
		AllianceManager.TypePreviousOnClick(ref m_allianceManager.PendingAllianceType, false);
		AllianceTypeText.SetKey(AllianceManager.AllianceTypeNamesLUT[(int)m_allianceManager.PendingAllianceType]);
	}

	public void IncrementRequiredPrestige()
	{
		// The value is kept between 0 and the user's prestige level: at level 5 an increment from
		// 5 stays 5, and a decrement from 0 stays 0.
		m_allianceManager.PendingAllianceRequiredPrestige = Mathf.Clamp(m_allianceManager.PendingAllianceRequiredPrestige + 1, 0, AppManager.User.PrestigeLevel);
		RequiredPrestigeText.SetText(string.Format("<img=prestige/> {0:N0}", m_allianceManager.PendingAllianceRequiredPrestige));
	}

	public void DecrementRequiredPrestige()
	{
		m_allianceManager.PendingAllianceRequiredPrestige = Mathf.Clamp(m_allianceManager.PendingAllianceRequiredPrestige - 1, 0, AppManager.User.PrestigeLevel);
		RequiredPrestigeText.SetText(string.Format("<img=prestige/> {0:N0}", m_allianceManager.PendingAllianceRequiredPrestige));
	}

	public void ValidateNameChange(string name)
	{
		if (m_tempChangeValue)
		{
			return;
		}

		m_tempChangeValue = true;
		// The validated name is upper-cased before it is stored.
		AllianceNameInputField.text = CFUtilities.ValidateInput(name, false).ToUpper();
		m_tempChangeValue = false;
		OnNameChanged();
	}

	public void OnNameChanged()
	{
		// The stored name is trimmed, so a name of only spaces counts as empty.
		m_allianceManager.PendingAllianceName = AllianceNameInputField.text.Trim();
		bool empty = string.IsNullOrEmpty(m_allianceManager.PendingAllianceName);
		CreateButton.SetVisible(!empty);
		DisabledButton.SetVisible(empty);
	}

	public void ValidateDescriptionChange(string desc)
	{
		if (m_tempChangeValue)
		{
			return;
		}

		m_tempChangeValue = true;
		AllianceDescInputField.text = CFUtilities.ValidateInput(desc, true);
		m_tempChangeValue = false;
		OnDescriptionChanged();
	}

	public void OnDescriptionChanged()
	{
		m_allianceManager.PendingAllianceDescription = AllianceDescInputField.text;
	}

	public void CreateAllianceOnClick()
	{
		StartCoroutine(CreateAllianceFlow());
	}

	private IEnumerator CreateAllianceFlow()
	{
		UiServerRequestDarkenator darkenator = CFUtilities.GetServerRequestDarkenator();
		if (darkenator)
		{
			darkenator.Initialise(true, true, true);
			darkenator.Show();
		}

		CreateAllianceRequest request = new CreateAllianceRequest();
		yield return StartCoroutine(request.Run());

		if (request.IsSuccessful)
		{
			AppManager.AllianceManager.QuickJoinAttempted = false;
			ChangeSceneAllianceCreatedPopup.ButtonPressed();
		}

		// The overlay is hidden whether the request succeeded or not.
		if (darkenator)
		{
			darkenator.Hide();
		}
	}
}
