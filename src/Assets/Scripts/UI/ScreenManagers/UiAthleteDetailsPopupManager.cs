/*
 * Fills the athlete details popup from the selected athlete each time it is enabled, falling back
 * to the user's quarterback, and shows the athlete's dream quote and progress. Level-up controls
 * are hidden outside the athlete selection and manage screens. When the popup sits above another
 * alliance member's profile, an owner flag replaces the dream and duplicates sections. The
 * level-up button either adds a level directly in debug mode or sends a training request, then
 * refreshes the card and moves on to the legend, star-up or level-up presentation the result calls
 * for.
 */
using CF;
using CF.Online;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiAthleteDetailsPopupManager : MonoBehaviour
{
    public UiAthleteCardPopulator CardPopulator;
    public UiAthleteBioPopulator BioPopulator;
    public LocaliseText Position;
    public LocaliseText[] DreamFlavor;
    public Text[] DreamCondition;

    private bool m_isAllianceMembers = false;

    public GameObject DreamNode;
    public GameObject DuplicatesNode;
    public GameObject UsedByFlag;
    public Text OwnersName;

    private void OnEnable()
    {
        Populate();
    }

    private void Populate()
    {
        AthleteInstance athlete = AppManager.AppState.SelectedAthlete;
        // With nothing selected, the user's QB is shown. The card is marked as an opponent
        // whenever the selected athlete is not the user's.
        if ( athlete == null )
            athlete = AppManager.User.Team.GetAthlete( AthletePosition.QB );

        CardPopulator.CardImage.IsOpponent = !AppManager.AppState.SelectedAthleteIsUsers;
        CardPopulator.AthleteInstance = athlete;
        BioPopulator.AthleteInstance = athlete;

        Position.SetKey( CFUtilities.GetPositionStringLong( athlete.Position, false, false, false ) );

        AthleteDream dream = athlete.GetDream();

        // dream section 
        for ( int i = 0; i < DreamFlavor.Length; i++ )
        {
            DreamFlavor[i].SetKey( dream.QuoteStringKey );
        }

        string unitString = AppManager.DatabaseManager.LanguageDatabase.Translate(dream.UnitsStringKey);

        // dream progress section
        string conditionString = string.Format( "{0}/{1} {2}", (int)athlete.DreamProgressActual, dream.EventAmount, unitString.ToUpper() );
        for ( int i = 0; i < DreamCondition.Length; i++ )
        {
            DreamCondition[i].SetText( conditionString );
        }

        string screenName = AppManager.TransitionManager.CurrentScreenName;
        // hide all level up stuff when training is not possiable
        if ( screenName != "AthleteSelection" && screenName != "ManageScreen" )
        {
            CardPopulator.LevelUpButtonPopulator.ActiveButton.Button.Hide();
            CardPopulator.LevelUpButtonPopulator.LockedButton.Button.Hide();
        }

        // Reset on every populate, since this runs on each enable. It is set only when the
        // alliance profile popup is in the stack and the selected member is not the user.
        m_isAllianceMembers = false;
        if ( AppManager.TransitionManager.PopupStackContains( "AlliancePlayerProfilePopup" ) &&
             AppManager.AllianceManager.SelectedMember.ID != AppManager.User.ID )
        {
            m_isAllianceMembers          = true;
            OwnersName.text = AppManager.AllianceManager.SelectedMember.Name;
        }

        DreamNode.SetVisible( !m_isAllianceMembers );
        DuplicatesNode.SetVisible( !m_isAllianceMembers );
        UsedByFlag.SetVisible( m_isAllianceMembers );
    }

    public void LevelUpButtonClicked()
    {
        if ( AppManager.Instance.DebugMode )
        {
            CardPopulator.AthleteInstance.DebugAddLevel();
            CardPopulator.Populate( true );

            CardPopulator.LevelUpAnimation.Play();
        }
        else
        {
            StartCoroutine( LaunchAthleteTrainingFlow() );
        }
    }

    private IEnumerator LaunchAthleteTrainingFlow()
    {
        // Waits for the auto-retrying training request first, so the card refresh and the level
        // checks below read the post-training state.
        AutoRetryRequestHandler requestHandler = new AutoRetryRequestHandler( new AthleteTrainingRequest() );
        yield return requestHandler.Run( CardPopulator.AthleteInstance.Definition.Id );

        AppManager.SFXPool.PlaySound( SFXAudioKey.UI_Athlete_Level_Up, false, 0.7f );

        // now update card
        CardPopulator.Populate( true );

        // refresh notifications
        AppManager.HUD.NavigationTabs.RefreshNotifications();

        AthleteTrainingService athleteTraining = AppManager.OnlineServiceManager.GetCFService<AthleteTrainingService>();
        // Only one presentation is chosen, in priority order: becoming a legend, then a higher
        // evolution level, then a plain level-up, which plays the card animation and refreshes the
        // top frame. A result with no increase shows nothing extra.
        if ( athleteTraining != null )
        {
            if ( athleteTraining.NewIsLegend && !athleteTraining.OldIsLegend )
            {
                AppManager.TransitionManager.ChangeToScreen( "LegendSequencePopup" );
            }
            else if ( athleteTraining.NewEvoLevel > athleteTraining.OldEvoLevel )
            {
                AppManager.TransitionManager.ChangeToScreen( "StarUp" );
            }
            else if ( athleteTraining.NewLevel > athleteTraining.OldLevel )
            {
                CardPopulator.LevelUpAnimation.Play();
                AppManager.HUD.TopFramePopulator.Refresh();
            }
        }

        // Team and plays ratings are recomputed after every training request, whether or not the
        // training service was found.
        AppManager.User.UpdateTeamAndPlaysRating();
    }
}
