/*
 * Base for a match marker on the campaign map. Populate redoes the shared text and lock state,
 * then the subclass view, only when the season or match changes. RecyclePooledObjects returns the
 * pooled helmet and resets both to -1, so the next Populate always rebuilds. A click passes
 * through the scene-focus and tutorial-step gates, then BeginMatch starts the match and changes to
 * the Prematch screen.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using MelriLor.Core;
using MelriLor.UI;

public abstract class UiCampaignBaseMatchPopulator : MonoBehaviour {
	public Text matchNumberText;
	public Button Button;

	/// <summary>
	/// -1 marks the marker as unpopulated.
	/// </summary>
	private int m_season = -1;
	public int Season { get { return m_season; }}
	private int m_match = -1;
	public int Match { get { return m_match; }}
	bool m_locked;
	public bool Locked { get { return m_locked; }}

	UiTeamHelmetPopulator m_cachedTeamHelmet;

	public void Populate(int season, int match, CampaignPoolProvider pools) {
		if (season != Season || match != Match) {
			BasePopulation(season, match);
			DerivedMatchPopulation(pools);
		}
	}

	/// <summary>
	/// Subclasses return their own pooled objects and then call this base version last, which
	/// returns the helmet and resets the season and match.
	/// </summary>
	public virtual void RecyclePooledObjects(CampaignPoolProvider pools) {
		// Recycle Team Helmet
		if (m_cachedTeamHelmet != null) {
			(pools.GetPool(CampaignPoolProvider.PoolType.MatchHelmet) as TeamHelmetObjectPool).RecyclePrefabInstance(m_cachedTeamHelmet);
			m_cachedTeamHelmet = null;
		}
		m_season = -1;
		m_match = -1;
	}

	protected abstract void DerivedMatchPopulation (CampaignPoolProvider pools);

	/// <summary>
	/// A negative NufStep lets any match through. Step 2 allows only match 0 and step 8 allows only
	/// match 1, each logging its funnel event. Any other non-negative step blocks every click.
	/// </summary>
	public void OnMatchClicked() {
		if (!UiCampaignPopulator.IsSceneFocused) {
			return;
		}

        var nufStep = AppManager.User.NufStep;
        if (nufStep >= 0)
        {
            if (nufStep == 2)
            {
                if (Match == 0)
                {
                    AppManager.TrackingManager.LogNufFunnelEvent(NufFunnelStep.CampaignFirstMatchPlayPressed);
                }
                else
                {
                    return;
                }
            }
            else if (nufStep == 8)
            {
                if (Match == 1)
                {
                    AppManager.TrackingManager.LogNufFunnelEvent(NufFunnelStep.CampaignSecondMatchPlayPressed);
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }

		StartCoroutine(BeginMatch());
	}

	protected IEnumerator BeginMatch() {
		// Waits one frame, then drops the click if the map is being scrolled.
		yield return 0;

		var scroll = FindObjectOfType<MapScrollControl>();
		if (scroll != null && scroll.IsBeingScrolled) {
			yield break;
		}

		// The match is started before the scene-change notice is awaited and the screen is
		// switched.
		AppManager.CampaignModeManager.StartMatch(Match);

		yield return StartCoroutine(AppManager.AppState.NotifySceneChangePending("Prematch"));
		AppManager.TransitionManager.ChangeToScreen("Prematch", false, false);
	}

	void BasePopulation(int season, int match) {
		m_match = match;
		m_season = season;

		// hide match number text when is on not started seasons

		if (m_season <= AppManager.CampaignModeManager.ProgressMatchSeasonToComplete) {
			matchNumberText.SetText((match + 1).ToString("N0"));
		}
		else {
			matchNumberText.SetText(string.Empty);
		}

		// Input starts disabled; only a subclass re-enables it.
		Button.DisableInput();
		UpdateLockedState();
	}

	protected void UpdateLockedState() {
		var progressLevel = AppManager.CampaignModeManager.ProgressMatchLevelToComplete;

		// Locked when the match is past the progress level, or otherwise when the season's
		// prestige requirement exceeds the user's level.
		m_locked = Match > progressLevel;

		if (!m_locked) {
			var seasonDefinition = AppManager.DatabaseManager.CampaignSeasonDatabase.GetDefinition(Season);
			if (seasonDefinition.PrestigeRequirement > AppManager.User.PrestigeLevel) {
				m_locked = true;
			}
		}
	}

	protected void PopulateOpponentTeamHelmet(TeamHelmetObjectPool MatchHelmetPool) {
		if (m_cachedTeamHelmet == null) {
			// Created once and cached, parented as the first child of this marker.
			m_cachedTeamHelmet = MatchHelmetPool.GetUIPrefabInstance(transform);
		}

		m_cachedTeamHelmet.gameObject.SetActive(true);

		PopulateHelmetInstance(m_cachedTeamHelmet);
	}

	protected void PopulateHelmetInstance(UiTeamHelmetPopulator helmetPopulator) {
		if (helmetPopulator != null) {
			var seasonDefinition = AppManager.DatabaseManager.CampaignSeasonDatabase[m_season];
			if (seasonDefinition == null) {
				Log.Error("Missing Season Definition for season {0}", m_season);
				return;
			}
			var normalizedMatch = CampaignModeManager.GetMatchNumberForLevel(m_match);

			// Valid indices run from 0 to Matches.Count inclusive; index Count selects the playoff
			// match, so with 12 matches index 12 gives PlayoffMatch.
			if (normalizedMatch < 0 || normalizedMatch > seasonDefinition.Matches.Count) {
				Log.Error("Missing Match Definition for season {0} with index {1}", m_season, normalizedMatch);
				return;
			}

			CampaignSeasonMatch matchData;
			if (normalizedMatch == seasonDefinition.Matches.Count) {
				matchData = seasonDefinition.PlayoffMatch;
			} else {
				matchData = seasonDefinition.Matches[normalizedMatch];
			}

			helmetPopulator.Populate(matchData.OpponentTeamDesign, matchData.OpponentTeamColor, matchData.OpponentTeamLogo, true);
			helmetPopulator.Show();
		}
	}
}
