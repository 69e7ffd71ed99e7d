/*
 * Sets up the bowl match marker according to how its season compares with the season in progress.
 * A later season hides the widget, and a prestige shortfall locks it. For the current season the
 * widget shows qualified or not qualified, and the marker adds either an animated bowl marker with
 * input enabled or a trophy-count view. A finished season shows all-completed or finished, plus a
 * victory trophy placed under the match number text. RecyclePooledObjects returns all three pooled
 * views before calling the base.
 */
using MelriLor.Core;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

public class UiCampaignBowlMatchPopulator : UiCampaignBaseMatchPopulator {

	public UiCampaignBowlWidgetPopulator bowlWidget;

	UiCampaignBowlMatchNormalPopulator m_normalPopulator;
	UiCampaignBowlMatchVictoryPopulator m_victoryPopulator;
	UiCampaignAnimatedMatchPopulator m_bowlMatchAnimated;

	protected override void DerivedMatchPopulation(CampaignPoolProvider pools) {
		var season = Season;

		if (season > AppManager.CampaignModeManager.ProgressMatchSeasonToComplete) {
			bowlWidget.SetToHidden();
			return;
		}
		
		CampaignSeasonDefinition definition = AppManager.DatabaseManager.CampaignSeasonDatabase[season];
		if (definition == null) {
			Log.Error("Missing Season Definition for season {0}", season);
			return;
		}

		if (definition.PrestigeRequirement > AppManager.User.PrestigeLevel) {
			// Locked
			bowlWidget.SetToLocked(definition, season);
			return;
		}

		// Unlocked
		bowlWidget.SetToUnlocked(definition, season);

		var trophies = AppManager.CampaignModeManager.GetNumberOfTrophiesEarnedForSeason(season);
		// For example, a requirement of 20 with 14 trophies leaves 6; the count goes negative once
		// exceeded, and the view clamps it to 0.
		var toGo = definition.CupRequirement - trophies;
		
		if (season == AppManager.CampaignModeManager.ProgressMatchSeasonToComplete) {
			var qualifedButNoPlayedTheMatch = false;
			if (trophies >= definition.CupRequirement) {
				bowlWidget.SetToQualifiedButHaventFinishTheMatch(definition, trophies);
				qualifedButNoPlayedTheMatch = true;
			}
			else {
				bowlWidget.SetToNotQualified(definition, trophies);
				qualifedButNoPlayedTheMatch = false;
			}

			// Qualified with ProgressNormalizedMatchToComplete equal to 12 shows the animated
			// marker; qualified with any other value falls through to the normal view with the
			// qualified text.
			if (qualifedButNoPlayedTheMatch && 
				AppManager.CampaignModeManager.ProgressNormalizedMatchToComplete == 12) {
				if (m_bowlMatchAnimated == null) {
					// Pooled views are cached across Populate calls and fetched only once.
					m_bowlMatchAnimated = (pools.GetPool(CampaignPoolProvider.PoolType.BowlMatchAnimated) as MatchAnimatedPool).GetUIPrefabInstance(transform);
				}

				PopulateHelmetInstance(
					m_bowlMatchAnimated.Populate(
						UiCampaignAnimatedMatchPopulator.MatchAnimatorType.BowlMatch,
						UiCampaignAnimatedMatchPopulator.MatchAnimatorTriggerType.Complete
					)
				);
				
				m_bowlMatchAnimated.gameObject.SetActive(true);

				// This is the only path in this class that re-enables the button the base
				// disabled.
				Button.EnableInput();
			}
			else {
				if (m_normalPopulator == null) {
					m_normalPopulator = (pools.GetPool(CampaignPoolProvider.PoolType.BowlMatchNormal) as BowlMatchNormalPool).GetUIPrefabInstance(transform);
				}

				m_normalPopulator.Populate(toGo, qualifedButNoPlayedTheMatch);
				m_normalPopulator.gameObject.SetActive(true);
			}
		}
		else {
			if (trophies >= 36) {
				bowlWidget.SetToAllCompleted();
			} else {
				bowlWidget.SetToFinishedButNotCompleted(definition, trophies);
			}

			// Clears the match number the base set for past seasons.
			matchNumberText.SetText(string.Empty);

			if (m_victoryPopulator == null) {
				m_victoryPopulator = (pools.GetPool(CampaignPoolProvider.PoolType.BowlMatchVictory) as BowlMatchVictoryPool).GetUIPrefabInstance(transform);
			}

			m_victoryPopulator.Populate(season);
			// Reparenting under the number text draws it in front; recycling without
			// moveToPoolHierarchy leaves it there, hidden.
			m_victoryPopulator.transform.SetParent(matchNumberText.transform); // In front of Season number
			m_victoryPopulator.gameObject.SetActive(true);
		}
	}

	public override void RecyclePooledObjects(CampaignPoolProvider pools) {
		if (m_normalPopulator != null) {
			(pools.GetPool(CampaignPoolProvider.PoolType.BowlMatchNormal) as BowlMatchNormalPool).RecyclePrefabInstance(m_normalPopulator);
			m_normalPopulator = null;
		}
		if (m_victoryPopulator != null) {
			(pools.GetPool(CampaignPoolProvider.PoolType.BowlMatchVictory) as BowlMatchVictoryPool).RecyclePrefabInstance(m_victoryPopulator);
			m_victoryPopulator = null;
		}
		if (m_bowlMatchAnimated != null) {
			(pools.GetPool(CampaignPoolProvider.PoolType.BowlMatchAnimated) as MatchAnimatedPool).RecyclePrefabInstance(m_bowlMatchAnimated);
			m_bowlMatchAnimated = null;
		}

		base.RecyclePooledObjects(pools);
	}
}
