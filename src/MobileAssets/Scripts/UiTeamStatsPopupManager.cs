/*
 * Runs a team stats popup with offense, defense and team tabs plus a tutorial panel. Start hooks
 * the tutorial's localise event and calls Populate, which refreshes the user's ratings and fills
 * the play rows, one row per attacker and defender, and the global rating. The four public colors
 * are passed to the play rows, read by UiTeamStatsPopupColorsInjector and substituted into the
 * tutorial text. Tab handlers clear every tab through DisableAll before enabling one, and at most
 * one offensive athlete row is selected at a time.
 */
using UnityEngine;

using MelriLor.UI;

public class UiTeamStatsPopupManager : MonoBehaviour, IAndroidBackButtonListener
{
    /// <summary>
    /// F1 keeps one decimal, so a rating of 7.46 shows as 7.5 after the ratings image tag.
    /// </summary>
    public const string GlobalRatingTextFormat = "<img=ratings/> {0:F1}";

    public Color IRColor;
    public Color ORColor;
    public Color SPColor;
    public Color LPColor;

    public UITab OffenseTab;
    public UITab DefenseTab;
    public UITab TeamTab;

    public GameObject Offense;
    public GameObject Defense;
    public GameObject Team;
    public GameObject Tutorial;
    public LocaliseText tutorialText;

    public UiPlayOffenseStatsPopulator[] playOffensePopulators;
    public UiPlayOffenseStatsPopulator[] playDefensePopulators;
    public UiPlayStatsPopulator[] playsPopulators;
    public UiStatsTeamPlayerPopulator[] attackersAvgRatings;
    public UiStatsTeamPlayerPopulator[] defendersAvgRatings;

    public SmartText GlobalTeamRating;

    private UiPlayOffenseStatsPopulator m_currentSelectedAthletePopulator;
    [Range(0.1f, 2.0f)]
    public float barAnimationTimeInSeconds = 1.0f;
	
	void Start () 
	{
        if( tutorialText != null )
        {
            tutorialText.OnLocalise.AddListener( OnTutorialTextLocalised );
        }

        Populate();
	}

    public void OnHelpButtonPressed()
    {
        Tutorial.SetActive( true );
    }

    public void CloseTutorial()
    {
        Tutorial.SetActive( false );
    }
	
    public void OnOffenseTabPressed()
    {
        // Pressing the tab that is already open does nothing.
        if( Offense.activeInHierarchy )
        {
            return;
        }

        DisableAll();
        OffenseTab.Selected = true;
        Offense.SetActive( true );
    }

    public void OnDefenseTabPressed()
    {
        if( Defense.activeInHierarchy )
        {
            return;
        }

        DisableAll();
        // Leaving the offense tab deselects the chosen athlete, so no row is selected when offense
        // is opened again.
        if( m_currentSelectedAthletePopulator != null )
        {
            m_currentSelectedAthletePopulator.OnDeselected(false);
            m_currentSelectedAthletePopulator = null;
        }
        DefenseTab.Selected = true;
        Defense.SetActive( true );
    }

    public void OnTeamTabPressed()
    {
        if( Team.activeInHierarchy )
        {
            return;
        }

        DisableAll();
        if( m_currentSelectedAthletePopulator != null )
        {
            m_currentSelectedAthletePopulator.OnDeselected(false);
            m_currentSelectedAthletePopulator = null;
        }
        TeamTab.Selected = true;
        Team.SetActive( true );
    }

    public void OnClosePressed()
    {
        GetComponent<UiBackAfterAnimation>().OnBackButtonPressed();        
    }

    /// <summary>
    /// Back closes the tutorial first. From any tab other than offense it returns to offense, and
    /// it only closes the popup from the offense tab.
    /// </summary>
    public void OnBackButtonPressed()
    {
        if( Tutorial.activeInHierarchy )
        {
            CloseTutorial();
        }
        else if( !Offense.activeInHierarchy )
        {
            OnOffenseTabPressed();
        }
        else
        {
            OnClosePressed();
        }
    }

    /// <summary>
    /// Tapping the selected row again deselects it. Tapping another row deselects the old one
    /// before selecting the new one; rows are compared by instance ID.
    /// </summary>
    public void OnOffensiveAthleteSelected( UiPlayOffenseStatsPopulator populator )
    {
        // did you press on the same gut?
        if( m_currentSelectedAthletePopulator != null && m_currentSelectedAthletePopulator.GetInstanceID() == populator.GetInstanceID() )
        {
            m_currentSelectedAthletePopulator.OnDeselected(true);
            m_currentSelectedAthletePopulator = null;
        }
        else
        {
            if( m_currentSelectedAthletePopulator != null )
            {
                m_currentSelectedAthletePopulator.OnDeselected(true);
            }

            m_currentSelectedAthletePopulator = populator;
            m_currentSelectedAthletePopulator.OnSelected();
        };
    }

    private void DisableAll()
    {
        OffenseTab.Selected = false;
        DefenseTab.Selected = false;
        TeamTab.Selected = false;

        Offense.SetActive( false );
        Defense.SetActive( false );
        Team.SetActive( false );
    }

    private void Populate()
    {
        // Ratings are recomputed first so every Get call below reads current values.
        AppManager.User.UpdateTeamAndPlaysRating();
        AthleteTeam    team    = AppManager.User.Team;
        TeamAndPlaysRatingManager teamAndPlays = AppManager.User.TeamRatingManager;
       
        for( int i = 0; i < playsPopulators.Length; ++i )
        {
            playsPopulators[i].Populate( IRColor, ORColor, SPColor, LPColor, teamAndPlays.GetPlayStats( i ), teamAndPlays.MaxPlayTotalContributionStat );
            // should only fill the glow around the players which have contributes to those stats
            playsPopulators[i].HookAttackersToContributorsGlow( teamAndPlays.GetPlayStats(i), playOffensePopulators );
        }

        AthleteInstance[] attackers = team.Attackers;
        // The loop stops at the smaller of the attacker count and the populator count.
        // attackersAvgRatings is indexed with the same i, so it needs at least that many entries.
        // Every row receives the same team-wide maximum stat.
        for( int i = 0; i < attackers.Length; i++ )   
        {
            if( i >= playOffensePopulators.Length ) 
            {
                break;
            }

            playOffensePopulators[i].PopulateOffensivePlayer( teamAndPlays.GetAttackerStats(i), teamAndPlays.MaxAnyStyleStatAmongTeamAthletes );
            attackersAvgRatings[i].Populate( teamAndPlays.GetAttackerStats(i) );
        }

        AthleteInstance[] defenders = team.Defenders;
        // Same bounds apply for defenders, with defendersAvgRatings sharing the index.
        for( int i = 0; i < defenders.Length; i++ )   
        {
            if( i >= playDefensePopulators.Length ) 
            {
                break;
            }
           
            playDefensePopulators[i].PopulateDefensivePlayer( teamAndPlays.GetDefenderStats(i), teamAndPlays.MaxAnyStyleStatAmongTeamAthletes );
            defendersAvgRatings[i].Populate( teamAndPlays.GetDefenderStats(i) );
        }

        GlobalTeamRating.text = string.Format( GlobalRatingTextFormat, teamAndPlays.TeamAndPlaysGlobalRating );

        // Runs the color substitution once after populating, in addition to the runs triggered by
        // OnLocalise.
        OnTutorialTextLocalised();
    }

    /// <summary>
    /// Replaces the #IR, #OR, #SP and #LP placeholders in the localised text with '#' plus the hex
    /// of the matching color. The result goes to OverrideText, leaving LocalisedText as the source
    /// for the next language change.
    /// </summary>
    private void OnTutorialTextLocalised() 
    {
        if( tutorialText == null )
        {
            return;
        }

        string text = tutorialText.LocalisedText;

        text = text.Replace( "#IR", "#" + CFUtilities.ColorToHex(IRColor) );
        text = text.Replace( "#OR", "#" + CFUtilities.ColorToHex(ORColor) );
        text = text.Replace( "#SP", "#" + CFUtilities.ColorToHex(SPColor) );
        text = text.Replace( "#LP", "#" + CFUtilities.ColorToHex(LPColor) );

        tutorialText.OverrideText = text;
    }
}
