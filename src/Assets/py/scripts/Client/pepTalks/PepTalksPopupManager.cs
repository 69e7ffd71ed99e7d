/*
 * Drives an in-match pep talk panel that slides on and off screen, lists the coach skills from the
 * database and lets the user spend up to three of them until Reset clears the used list. Using a
 * skill starts a server request. Only when that request succeeds is the skill activated in the
 * match, added to the used list and its icon placed in the next used slot. A darkening overlay
 * with a spinner covers the panel during the request, and a failed request swaps the spinner for
 * an error object that stays until DismissServerErrorMessage runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PepTalksPopupManager : MonoBehaviour
{
	public Text PremiumCurrency;
	public Text UsedText;
	public Image[] UsedIcons;
	public UiPepTalkPopulator[] PepTalkPopulators;
	public bool PlayerHasPossesion;
	public Sprite EmptySkillIcon;

	public DarkinatorInstance ServerCommsDarkinator;
	public GameObject ServerCommsSpinner;
	public GameObject ServerErrorObject;

	/// <summary>
	/// Skills used so far, in the order they were used; its count enforces the limit of three and
	/// picks which used-slot icon is filled next.
	/// </summary>
	private List<CoachSkill> m_usedSkills;

	private bool m_pepTalksDeployed;

	/// <summary>
	/// Holds the populator whose skill request is in flight, so the coroutine can reach it after
	/// the request returns.
	/// </summary>
	UiPepTalkPopulator m_pendingSkill;

	public int NumUsedSkills
	{
		get { return m_usedSkills.Count; }
	}

	public GameObject CodeMoveableObject;

	private void Awake()
	{
		m_usedSkills = new List<CoachSkill>();
		// Collects the populators from the children, including inactive ones, replacing any array
		// set in the inspector.
		PepTalkPopulators = GetComponentsInChildren<UiPepTalkPopulator>(true);
	}

	private void Start()
	{
		ServerCommsSpinner.SetActive(false);
		ServerErrorObject.SetActive(false);

		CodeMoveableObject.SetActive(false);
	}

	private void OnEnable()
	{
	}

	public void ShowPepTalks()
	{
		// The flag keeps repeated calls from replaying the sound and slide animation while the
		// panel is already on screen.
		if (m_pepTalksDeployed)
		{
			return;
		}
		m_pepTalksDeployed = true;
		Populate();

		MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.PlaybookSwipeOn, false, 0.6f, 1.0f, false);
		// Slides the panel from the "PbOffscreen" marker to "*" with a duration argument of 0.5;
		// HidePepTalks runs the same move in reverse.
		CodeAnimationStandardCurves.AnimateMoveableBasic(CodeMoveableObject, "PbOffscreen", "*", 0.50f);
	}

	public void HidePepTalks()
	{
		if (!m_pepTalksDeployed)
		{
			return;
		}
		m_pepTalksDeployed = false;

		MatchSoundManager.PlaySound(MatchSoundManager.MatchSound.PlaybookSwipeOn, false, 0.6f, 1.0f, false);
		CodeAnimationStandardCurves.AnimateMoveableBasic(CodeMoveableObject, "*", "PbOffscreen", 0.50f);
	}

	/// <summary>
	/// Exposed in the Unity editor's context menu; clears the used list and redraws so every skill
	/// is available again.
	/// </summary>
	[ContextMenu("Reset Used")]
	public void Reset()
	{
		m_usedSkills.Clear();
		Populate();
	}

	public void PostPlayUpdate()
	{
		for (int i = 0; i < PepTalkPopulators.Length; i++)
		{
			UiPepTalkPopulator pepTalkPopulator = PepTalkPopulators[i];
			if (pepTalkPopulator != null && pepTalkPopulator.MyMatchSkill != null)
			{
				pepTalkPopulator.PostPlayUpdate();
			}
		}
	}

	public void Populate()
	{
		PremiumCurrency.SetText(AppManager.User.Wallet.PremiumCurrency.ToString("N0"));

		CoachSkillDatabase coachSkillDatabase = AppManager.DatabaseManager.CoachSkillDatabase;

		// Pairs populators and database entries by index and stops at the shorter of the two, so
		// extra populators are left untouched.
		for (int i = 0; i < PepTalkPopulators.Length && i < coachSkillDatabase.Count; i++)
		{
			UiPepTalkPopulator populator = PepTalkPopulators[i];
			CoachSkill coachSkill = coachSkillDatabase.GetDefinitionByIndex(i);
			populator.Populate(this, coachSkill, MatchFlowManager.Instance.UserInPossession, m_usedSkills.Contains(coachSkill));
		}

		// The second parameter is the fixed cap of 3 that UsePepTalk also enforces.
		UsedText.SetText(AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("PepTalks_NumUsed", m_usedSkills.Count, 3));
		for (int i = 0; i < UsedIcons.Length; i++)
		{
			int id = -1;
			if (i < m_usedSkills.Count)
			{
				id = m_usedSkills[i].Id;
			}

			// Slots past the used count get the empty icon; slots holding a used skill keep their
			// current sprite, which UsePepTalk sets on a successful use.
			if (id < 0 || id > PepTalkPopulators[0].SkillIcons.Length)
			{
				UsedIcons[i].sprite = EmptySkillIcon;
			}
		}
	}

	public void GreyOutPreviouslyUsedSmallIcons()
	{
		for (int i = 0; i < UsedIcons.Length; i++)
		{
			if (i < m_usedSkills.Count)
			{
				UsedIcons[i].color = new Color(0.7f, 0.7f, 0.7f);
			}
		}
	}

	public void UsePepTalk(UiPepTalkPopulator populator)
	{
		// A request starts only while fewer than three skills are used and the populator has a
		// skill.
		if (m_usedSkills.Count < 3 && populator.CoachSkill != null)
		{
			m_pendingSkill = populator;
			StartCoroutine(UsePepTalk(populator.CoachSkill));
			SetServerRequestDarkinatorActive(true, true);
		}
	}

	private void SetServerRequestDarkinatorActive(bool isActive, bool spinnerActive)
	{
		ServerCommsDarkinator.SetShouldBeActive(isActive);
		ServerCommsSpinner.SetActive(spinnerActive);
	}

	private void ShowServerErrorMessage()
	{
		SetServerRequestDarkinatorActive(true, false);
		ServerErrorObject.SetActive(true);
	}

	public void DismissServerErrorMessage()
	{
		SetServerRequestDarkinatorActive(false, false);
		ServerErrorObject.SetActive(false);
	}

	IEnumerator UsePepTalk(CoachSkill skill)
	{
		CF.Online.ActivatePepTalkRequest request = new CF.Online.ActivatePepTalkRequest();
		yield return request.Run(skill.Id);

		if (request.IsSuccessful)
		{
			m_pendingSkill.MyMatchSkill.ActivateUserSkill();
			MatchFlowManager.Instance.SelectionManager.UserSkillActivated();
			m_usedSkills.Add(m_pendingSkill.CoachSkill);

			Populate();

			// Example: after the second successful use the count is 2, so slot 1 gets the icon at
			// the skill's Id in the first populator's icon array. This runs after Populate because
			// Populate does not set icons for used slots.
			int skillUseIndex = m_usedSkills.Count - 1;
			UsedIcons[skillUseIndex].sprite = PepTalkPopulators[0].SkillIcons[m_pendingSkill.CoachSkill.Id];

			SetServerRequestDarkinatorActive(false, false);
		}
		else
		{
			ShowServerErrorMessage();
		}
	}
}
