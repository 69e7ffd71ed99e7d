/*
 * Drives the team management screen, which shows one of three views at a time: offensive athlete
 * cards, defensive athlete cards or the playbook's play cards. Start gathers the card and pose
 * populators from the card parents and reads the user's team. It then restores the last tab from
 * AppManager.AppState.ManageHubTab and refreshes the notification badges. Each toggle method
 * writes its tab back into AppState, so the same tab can be restored when the screen is entered
 * again. Before a popup opens or the scene changes, the selected athlete, equipped play and
 * selected play are written to AppState. Swipes, card taps and the Android back button all lead to
 * other scenes or popups from here.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

using CF;
using CF.UI;

using AppAPITypes;

using AppUtils.Bundles;

public class UiTeamManagement : MonoBehaviour, IAndroidBackButtonListener
	{
		#region Exposed Variables

		/// <summary>
		/// The tab's Selected flag is set only by TogglePlaybookUI and ToggleAthleteUI.
		/// </summary>
		public UITab OffenseTab;
		public UITab DefenseTab;
		public UITab PlaybookTab;
		
		/// <summary>
		/// RefreshNotifications puts every element of an array into the same state: new, alert or
		/// hidden.
		/// </summary>
		public UINotify[] OffenseNotifications;
		public UINotify[] DefenseNotifications;
		public UINotify[] PlaybookNotifications;

		/// <summary>
		/// ToggleAthleteUI maps element i to AthletePosition i on offense and to i+5 on defense, so
		/// the array order has to follow the enum order.
		/// </summary>
		public UiTeamAthletePositionPopulator[] AthletePositionPopulators;

		/// <summary>
		/// Start gathers both the card and the pose populators from this object's children.
		/// </summary>
		public GameObject AthleteCardsParent;

		public Text PlayBookText;
		public GameObject PlayBookCardsParent;
		
		public Text AthleteRibbonText;
		public Text PlaybookRibbonText;

		#endregion
		
		#region Private Variables

		/// <summary>
		/// Read once in Start; the offense and defense toggles take their Attackers and Defenders
		/// arrays from it.
		/// </summary>
		private AthleteTeam m_team;

		/// <summary>
		/// Kept in reverse child order, so athletes[0] goes to the last card populator found under
		/// AthleteCardsParent.
		/// </summary>
		private List<UiAthleteCardPopulator> m_athleteCardPopulators;
		private List<UiAthleteTeamPosePopulator> m_athletePosePopulators;

		private PlayBook m_playBook;
		/// <summary>
		/// Filled from PlayBookCardsParent in Start; card i shows play i of the user's playbook.
		/// </summary>
		private List<UiPlayCard> m_playBookCardPopulators;
		
		#endregion
	
		#region Unity Methods

		void Awake()
		{
			AppManager.Instance.Show();
		}

		// Use this for initialization
		void Start()
		{
			AppManager.AudioManager.PlayMusic("UI_office_ambiance_loop");

			// This has to be set before the tab switch below, because every athlete toggle reads
			// m_team.
			m_team = AppManager.User.Team;

			// Init all the Decks
			AppManager.User.InitDeckArrays();

			// Init athlete cards
			if (AthleteCardsParent != null)
			{
				m_athleteCardPopulators = new List<UiAthleteCardPopulator>();
				m_athletePosePopulators = new List<UiAthleteTeamPosePopulator>();

				AthleteCardsParent.GetComponentsInChildren<UiAthleteCardPopulator>(m_athleteCardPopulators);
				AthleteCardsParent.GetComponentsInChildren<UiAthleteTeamPosePopulator>(m_athletePosePopulators);

				// Reversing changes which card shows which athlete: with five cards, athletes[0]
				// lands on the fifth card found.
				m_athleteCardPopulators.Reverse();
			}

			if (PlayBookCardsParent != null)
			{
				m_playBookCardPopulators = new List<UiPlayCard>();
				PlayBookCardsParent.GetComponentsInChildren<UiPlayCard>(m_playBookCardPopulators);
			}

			// Select the correct tab and populate data based on last active tab.
			switch (AppManager.AppState.ManageHubTab)
			{
				case (AppState.ManageHubTabs.Attackers):
					ToggleOffensiveAthletes();
					break;

				case (AppState.ManageHubTabs.Defenders):
					ToggleDefensiveAthletes();
					break;

				case (AppState.ManageHubTabs.Playbook):
					TogglePlaybook();
					break;

				// This branch runs when no tab was stored. An equipped play opens the playbook.
				// Otherwise a selected athlete opens the side of its position, and with neither
				// the offense tab opens.
				default:
				{
					// There's probably a better way to handle this, to avoid having to determine what field
					// the selected athlete is.
					if (AppManager.AppState.EquippedPlay != null)
					{
						TogglePlaybook();
					}
					else if (AppManager.AppState.SelectedAthlete != null)
					{
						if (AppManager.AppState.SelectedAthlete.Position.IsDefensivePosition())
						{
							ToggleDefensiveAthletes();
						}
						else
						{
							ToggleOffensiveAthletes();
						}
					}
					else
					{
						ToggleOffensiveAthletes();
					}

					break;
				}
			}

			// Handle the prestige up popup
			CheckAndShowPrestigePopup();

			// Called after the tab is chosen, so every badge matches the collections as they are
			// on entry.
			RefreshNotifications();

			// A funnel event is logged only at these two step values; any other step logs nothing.
			if (AppManager.User.NufStep == 6)
            {
                AppManager.TrackingManager.LogNufFunnelEvent(NufFunnelStep.ManageScreenForLevelUp);
            }
            else if (AppManager.User.NufStep == 9)
            {
                AppManager.TrackingManager.LogNufFunnelEvent(NufFunnelStep.ManageScreenForLegend);
            }

            AppManager.HUD.TopFramePopulator.Refresh();

            // The event is static, so the handler is removed again in OnDestroy or on the first
            // swipe handled.
            SwipeDetector.OnSwipeDetected += OnSwipeDetected;
		}

		void OnDestroy()
		{
			SwipeDetector.OnSwipeDetected -= OnSwipeDetected;
		}

		/// <summary>
		/// A left swipe leads to RecruitScreen and a right swipe to PlayHub; any other direction is
		/// ignored.
		/// </summary>
		void OnSwipeDetected(SwipeDetector.SwipeDirection swipe)
		{
			if (swipe == SwipeDetector.SwipeDirection.Left)
			{
				// Turn off to prevent double swiping from happening
				SwipeDetector.OnSwipeDetected -= OnSwipeDetected;

				// Adds a UiChangeSceneButton at runtime so the swipe uses the same scene change as
				// a button press.
				var changeScene = gameObject.AddComponent<UiChangeSceneButton>();
				changeScene.TargetScene = "RecruitScreen";
				changeScene.ButtonPressed();
			}
			else if (swipe == SwipeDetector.SwipeDirection.Right)
			{
				SwipeDetector.OnSwipeDetected -= OnSwipeDetected;

				var changeScene = gameObject.AddComponent<UiChangeSceneButton>();
				changeScene.TargetScene = "PlayHub";
				changeScene.ButtonPressed();
			}
		}

		/// <summary>
		/// Runs only after a level-up. The flag is cleared first, so a later regain of focus does
		/// not repopulate again. Then every athlete card, the top frame and the prestige check are
		/// refreshed.
		/// </summary>
		void OnSceneRegainedFocus()
		{
            CF.Online.AthleteTrainingService AthleteTraining = AppManager.OnlineServiceManager.GetCFService<CF.Online.AthleteTrainingService>();
			if (!AthleteTraining.HasNewLevelUp) return;

			AthleteTraining.HasNewLevelUp = false;

			// Refreshes the athlete cards after a level up
			for (int i = 0; i < m_athleteCardPopulators.Count; ++i)
			{
				m_athleteCardPopulators[i].Populate(false);
			}

			AppManager.HUD.TopFramePopulator.Refresh();
			CheckAndShowPrestigePopup();
		}
		
		#endregion

		#region Public Methods
		
		/// <summary>
		/// Hides the playbook, selects the offense tab and maps the position populators to offense.
		/// It fills the cards, stores the tab for Start and updates the deck buttons and the
		/// ribbon.
		/// </summary>
		public void ToggleOffensiveAthletes()
		{
			TogglePlaybookUI(false);
			ToggleAthleteUI(true, true);


			// Offensive cards
			PopulateAthleteCards(m_team.Attackers);
			AppManager.AppState.ManageHubTab = AppState.ManageHubTabs.Attackers;

			DeckButtonsManager.UpdateVisibleButtons();
			PopulateAthleteRibbon(true);
		}

		public void ToggleDefensiveAthletes()
		{
			TogglePlaybookUI(false);
			ToggleAthleteUI(true, false);

			
			// Defensive Cards
			PopulateAthleteCards(m_team.Defenders);
			AppManager.AppState.ManageHubTab = AppState.ManageHubTabs.Defenders;
			DeckButtonsManager.UpdateVisibleButtons();
			PopulateAthleteRibbon(false);
		}
		
		/// <summary>
		/// ToggleAthleteUI(false) deselects both athlete tabs and hides the athlete cards. Because
		/// offense defaults to false, it also maps the populators to the defensive positions.
		/// </summary>
		public void TogglePlaybook()
		{
			ToggleAthleteUI(false);
			TogglePlaybookUI(true);
			
			
			// Populate the cards and we're set!
			PopulatePlayCards();
			AppManager.AppState.ManageHubTab = AppState.ManageHubTabs.Playbook;
			DeckButtonsManager.UpdateVisibleButtons();
			PopulateDeckRibbon();
		}
		
		/// <summary>
		/// Public method that exposes a UI for selecting a different athlete for a position of your team.
		/// </summary>
		/// <param name="positionPopulator">The object that has the UiTeamAthletePositionPopulator.</param>
		public void LaunchAthleteSelectionPopup(UiTeamAthletePositionPopulator positionPopulator)
		{
			// Clearing EquippedPlay means that, if Start ever takes its default branch, the
			// selected athlete decides the tab rather than the playbook.
			AppManager.AppState.EquippedPlay = null;
			AppManager.AppState.SelectedAthlete = AppManager.User.Team.GetAthlete(positionPopulator.AthletePosition);

			StartCoroutine(NotifyAndLoadScene("AthleteSelection"));
		}

		/// <summary>
		/// For each athlete side, "new" wins over "alert", and the badges hide only when neither
		/// holds. For example, with no athlete counted for QB through C but a WR that can legend,
		/// the offense badges show an alert. The playbook has no alert state.
		/// </summary>
		public void RefreshNotifications()
		{
			AthleteCollection athletes = AppManager.User.AthleteCollection;
			PlayCollection plays = AppManager.User.PlayCollection;

			bool hasNewOffense = false;
			bool hasNewDefense = false;
			bool hasNewPlaybook = false;
			
			bool hasAlertOffense = false;
			bool hasAlertDefense = false;

			// One true result among the five offensive positions is enough; the |= keeps any
			// earlier true.
			hasNewOffense |= athletes.CountAthletesOfPosition(AthletePosition.QB, fitnessFilter: true) > 0;
			hasNewOffense |= athletes.CountAthletesOfPosition(AthletePosition.RB, fitnessFilter: true) > 0;
			hasNewOffense |= athletes.CountAthletesOfPosition(AthletePosition.WR, fitnessFilter: true) > 0;
			hasNewOffense |= athletes.CountAthletesOfPosition(AthletePosition.TE, fitnessFilter: true) > 0;
			hasNewOffense |= athletes.CountAthletesOfPosition(AthletePosition.C, fitnessFilter: true) > 0;

			hasAlertOffense |= athletes.CountAthletesOfPositionThatCanLegend(AthletePosition.QB) > 0;
			hasAlertOffense |= athletes.CountAthletesOfPositionThatCanLegend(AthletePosition.RB) > 0;
			hasAlertOffense |= athletes.CountAthletesOfPositionThatCanLegend(AthletePosition.WR) > 0;
			hasAlertOffense |= athletes.CountAthletesOfPositionThatCanLegend(AthletePosition.TE) > 0;
			hasAlertOffense |= athletes.CountAthletesOfPositionThatCanLegend(AthletePosition.C) > 0;

			hasNewDefense |= athletes.CountAthletesOfPosition(AthletePosition.CB, fitnessFilter: true) > 0;
			hasNewDefense |= athletes.CountAthletesOfPosition(AthletePosition.OLB, fitnessFilter: true) > 0;
			hasNewDefense |= athletes.CountAthletesOfPosition(AthletePosition.MLB, fitnessFilter: true) > 0;
			hasNewDefense |= athletes.CountAthletesOfPosition(AthletePosition.S, fitnessFilter: true) > 0;
			hasNewDefense |= athletes.CountAthletesOfPosition(AthletePosition.DT, fitnessFilter: true) > 0;

			hasAlertDefense |= athletes.CountAthletesOfPositionThatCanLegend(AthletePosition.CB) > 0;
			hasAlertDefense |= athletes.CountAthletesOfPositionThatCanLegend(AthletePosition.OLB) > 0;
			hasAlertDefense |= athletes.CountAthletesOfPositionThatCanLegend(AthletePosition.MLB) > 0;
			hasAlertDefense |= athletes.CountAthletesOfPositionThatCanLegend(AthletePosition.S) > 0;
			hasAlertDefense |= athletes.CountAthletesOfPositionThatCanLegend(AthletePosition.DT) > 0;

			// The playbook badge depends only on PlayCollection.NewCount.
			hasNewPlaybook |= plays.NewCount > 0;

			// Set All Notifications
			if (hasNewOffense)
			{
				for (int i = 0; i < OffenseNotifications.Length; ++i) OffenseNotifications[i].ShowNew();
			} 
			else if (hasAlertOffense)
			{
				for (int i = 0; i < OffenseNotifications.Length; ++i) OffenseNotifications[i].ShowAlert();
			}
			else
			{
				for (int i = 0; i < OffenseNotifications.Length; ++i) OffenseNotifications[i].Hide();
			}

			if (hasNewDefense)
			{
				for (int i = 0; i < DefenseNotifications.Length; ++i) DefenseNotifications[i].ShowNew();
			} 
			else if (hasAlertDefense)
			{
				for (int i = 0; i < DefenseNotifications.Length; ++i) DefenseNotifications[i].ShowAlert();
			}
			else
			{
				for (int i = 0; i < DefenseNotifications.Length; ++i) DefenseNotifications[i].Hide();
			}

			if (hasNewPlaybook)
			{
				for (int i = 0; i < PlaybookNotifications.Length; ++i) PlaybookNotifications[i].ShowNew();
			} 
			else
			{
				for (int i = 0; i < PlaybookNotifications.Length; ++i) PlaybookNotifications[i].Hide();
			}
		}
		
		/// <summary>
		/// Public method that shows the full play popup for the given play card.
		/// </summary>
		/// <param name="playCard">The play card whose play is shown.</param>
		public void LaunchPlaySelectionPopup(UiPlayCard playCard)
		{
			// Clearing SelectedAthlete leaves the popup with only the chosen play in AppState.
			AppManager.AppState.SelectedAthlete = null;
			AppManager.AppState.SelectedPlay = playCard.Play;
			
			AppManager.TransitionManager.ShowPopup("FullPlayPopup");
		}
		
		public void EditPlayBook()
		{
			StartCoroutine(NotifyAndLoadScene("PlaySelection"));
		}
		
		private IEnumerator NotifyAndLoadScene(string scene)
		{
			// Waits for the AppState notification coroutine to finish before the screen change
			// starts.
			yield return StartCoroutine(AppManager.AppState.NotifySceneChangePending(scene));
			AppManager.TransitionManager.ChangeToScreen(scene, false, false);
		}

		/// <summary>
		/// Launch a full athlete details popup.
		/// </summary>
		/// <param name="cardPopulator">The card of the athlete to show.</param>
		public void LaunchAthleteDetailsPopup(UiAthleteCardPopulator cardPopulator)
		{
			// Clearing EquippedPlay matches LaunchAthleteSelectionPopup, so only the athlete is
			// selected in AppState.
			AppManager.AppState.EquippedPlay = null;
			AppManager.AppState.SelectedAthlete = cardPopulator.AthleteInstance;
			AppManager.TransitionManager.ShowPopup("FullAthletePopup");
		}
		
		#endregion
		
		#region Helpers

		private void TogglePlaybookUI(bool enabled)
		{
			PlaybookTab.Selected = enabled;
			PlayBookCardsParent.SetActive(enabled);
		}
		
		/// <summary>
		/// Both branches give the same tab values and differ only in the position mapping. With
		/// five populators, offense gets positions 0 to 4 and defense gets 5 to 9. Passing false
		/// deselects both tabs.
		/// </summary>
		private void ToggleAthleteUI(bool enabled, bool offense = false)
		{
			if (offense)
			{
				DefenseTab.Selected = enabled && !offense;
				OffenseTab.Selected = enabled && offense;

				for (int i = 0; i < AthletePositionPopulators.Length; ++i)
				{
					AthletePositionPopulators[i].AthletePosition = (AthletePosition)i;
				}
			}
			else
			{
				OffenseTab.Selected = enabled && offense;
				DefenseTab.Selected = enabled && !offense;

				for (int i = 0; i < AthletePositionPopulators.Length; ++i)
				{
					AthletePositionPopulators[i].AthletePosition = (AthletePosition)(i+5);
				}
			}

			AthleteCardsParent.SetActive(enabled);
		}
		
		/// <summary>
		/// After a StarUp or legend sequence, loads the prestige increased scene if there is a prestige reward.
		/// </summary>
		private void CheckAndShowPrestigePopup()
		{
				// Acts only when the previous screen was StarUp or LegendSequencePopup and at
				// least one prestige reward is nonzero.
				string PrevScene = AppManager.TransitionManager.PreviousScreen;
				if (PrevScene == "StarUp" || PrevScene == "LegendSequencePopup")
				{
					CF.Online.AthleteTrainingService TrainingCFService = AppManager.OnlineServiceManager.GetCFService<CF.Online.AthleteTrainingService>();
					if (TrainingCFService.PrestigeLevelUpPCReward != 0 || TrainingCFService.PrestigeLevelUpSCReward != 0)
					{
						StartCoroutine(NotifyAndLoadScene("PrestigeIncreased"));
					}
				}
		}
		
		/// <summary>
		/// Updates all the UIAthleteCard prefabs with the athlete instance passed in as an array.
		/// Any unused entries in the array will have their respective UiAthleteCard prefabs hidden.
		/// </summary>
		/// <param name="athletes">The athletes to show.</param>
		public void PopulateAthleteCards(AthleteInstance[] athletes)
		{
			// A null populator is skipped. A card past the end of the array, or with a null entry,
			// is hidden: with five cards and three athletes, cards 3 and 4 are hidden.
			for (int i = 0; i < m_athleteCardPopulators.Count; ++i)
			{
				var cardPopulator = m_athleteCardPopulators[i];
				if (cardPopulator != null)
				{
					AthleteInstance athlete = null;

					if (i < athletes.Length)
					{
						athlete = athletes[i];
					}

					if (athlete != null)
					{
						cardPopulator.Show();
						cardPopulator.AthleteInstance = athlete;
					}
					else
					{
						cardPopulator.Hide();
					}
				}
			}

			// Every pose is cleared at once here; PopulateTeamPose then fills them back in one by
			// one.
			for (int i = 0; i < m_athletePosePopulators.Count; i++)
			{
				var posePopulator = m_athletePosePopulators[i];
				if (posePopulator != null)
				{
					posePopulator.AthleteInstance = null;
				}
			}

			StartCoroutine(PopulateTeamPose(athletes));
		}

		private IEnumerator PopulateTeamPose(AthleteInstance[] athletes)
		{
			for (int i = 0; i < m_athletePosePopulators.Count; i++)
			{
				// Yields before each assignment, so the poses are set over successive frames
				// rather than all in one frame.
				yield return new WaitForSeconds(0f);

				var posePopulator = m_athletePosePopulators[i];
				if (posePopulator != null)
				{
					AthleteInstance athlete = null;
					if (i < athletes.Length)
					{
						athlete = athletes[i];
					}

					posePopulator.AthleteInstance = athlete;
				}
			}
		}

		public void PopulatePlayCards()
        {
            PlayBook playBook = AppManager.User.PlayBook;
			// With no playbook, neither the count text nor any play card is updated.
			if (playBook == null) { return; }

			// The count shown comes from the whole PlayCollection, not from the plays in the
			// playbook.
			int numPracticed = AppManager.User.PlayCollection.Count;

            UIExtensions.SetText(PlayBookText, AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("Manage_Playbook_NumPlays", numPracticed).ToUpper());
			
			for (int i = 0; i < m_playBookCardPopulators.Count; ++i)
			{
				var cardPopulator = m_playBookCardPopulators[i];
				if (cardPopulator != null)
				{
					PlayInstance play = null;

					// Play cards past GetNumPlays, and cards whose play is null, are hidden.
					if (i < playBook.GetNumPlays())
					{
						play = playBook.GetPlay(i);
					}

					if (play != null)
					{
						cardPopulator.Play = play;
						cardPopulator.Show();
					}
					else
					{
						cardPopulator.Hide();
					}
				}
			}
		}
		
		public void PopulateAthleteRibbon(bool isOffense)
		{
			int selectedDeckIndex = AppManager.User.GetCurrentDeckIndex(isOffense ? CFUser.DeckTypes.Offense : CFUser.DeckTypes.Defense);

			// The deck index becomes a letter: index 0 gives 'A' and index 2 gives 'C'.
			string deckLetter = ((char)('A' + selectedDeckIndex)).ToString();
			string deckType   = AppManager.DatabaseManager.LanguageDatabase.Translate(isOffense ? "Manage_Team_Offence" : "Manage_Team_Defense");

			// The result is the translated deck type in upper case, a space and the letter, for
			// example the offense text followed by " B".
			AthleteRibbonText.text = deckType.ToUpper() + " " + deckLetter;
		}

		public void PopulateDeckRibbon()
		{
			int selectedDeckIndex = AppManager.User.GetCurrentDeckIndex(CFUser.DeckTypes.Playbook);

			string deckLetter = ((char)('A' + selectedDeckIndex)).ToString();
			string deckType   = AppManager.DatabaseManager.LanguageDatabase.Translate("Manage_Playbook");

			PlaybookRibbonText.text = deckType.ToUpper() + " " + deckLetter;
		}

		#endregion
		
		#region IAndroidBackButton

		/// <summary>
		/// From the defense or playbook tab, back returns to the offense tab; only from the offense
		/// tab does it leave for Campus.
		/// </summary>
		public void OnBackButtonPressed()
		{
			if (AppManager.AppState.ManageHubTab != AppState.ManageHubTabs.Attackers) {
				ToggleOffensiveAthletes();
			} else {
				// Go to campus
				StartCoroutine(UiAndroidBackButtonManager.BackToScene("Campus"));
			}
		}

		#endregion
	}
