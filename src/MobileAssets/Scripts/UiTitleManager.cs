/*
 * Runs the title screen. It plays an intro stab and then a menu track, poses new AthleteInstance
 * objects built from the team's QB and RB, and keeps the tap-to-continue and restore-profile
 * labels translated. The restore button shows only for an anonymous Facebook user. While enabled,
 * it runs the cloud conflict check and listens for Facebook restores. The continue action updates
 * new-user flow state and may redirect the continue button's target scene before pressing it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

using FullSerializer;
using Facebook.Unity;
using CF.Online;

using MelriLor.IO;

public class UiTitleManager : MonoBehaviour
{
    public GameObject            RestoreProfileButton;
    public CloudConflictChecker  CloudConflictChecker;

    public UiAthleteTeamPosePopulator AthleteA;
    public UiAthleteTeamPosePopulator AthleteB;
    public UiChangeSceneButton  ContinueButton;

    public LocaliseText         TapToContinueText;
    public LocaliseText         RestoreProfileText;

	void Start () 
    {
        AppManager.AudioManager.PlayMusic( "RS_Main-Menu_Stab_Intro", false );
        // The delay is the length of the clip now on MusicSource minus 0.4 seconds. With a 5.0
        // second intro, the menu track starts at 4.6 seconds.
        StartCoroutine( PlayStandardAmbientAfterDelay( AppManager.AudioManager.MusicSource.clip.length - 0.4f ) );

        if( AthleteA != null )
        {
            AthleteInstance athlete = AppManager.User.Team.GetAthlete( AthletePosition.QB );
            // A new instance built from the same definition and appearance, so the pose populator
            // never holds the team's own object.
            AthleteInstance athleteCopy = new AthleteInstance();
            athleteCopy.Initialise( athlete.Definition, athlete.Appearance );
            AthleteA.AthleteInstance = athleteCopy;
        }

        if( AthleteB != null )
        {
            AthleteInstance athlete = AppManager.User.Team.GetAthlete( AthletePosition.RB );
            AthleteInstance athleteCopy = new AthleteInstance();
            athleteCopy.Initialise( athlete.Definition, athlete.Appearance );
            AthleteB.AthleteInstance = athleteCopy;
        }

        if( TapToContinueText != null )
        {
            TapToContinueText.OnLocalise.AddListener( OnTapToContinueLocalised );
            // Called once now so the label is set before any localise event fires.
            OnTapToContinueLocalised();
        }

        if( RestoreProfileButton != null )
        {
            RestoreProfileText.OnLocalise.AddListener( OnRestoreProfileLocalised );
            OnRestoreProfileLocalised();
        }
        RefreshRestoreButton();
	}

    /// <summary>
    /// Repopulates both poses and rechecks the restore button when the scene is back in focus.
    /// </summary>
    public void OnSceneRegainedFocus()
    {
        if( AthleteA != null )
        {
            AthleteA.Populate();
        }
        if( AthleteB != null )
        {
            AthleteB.Populate();
        }
        RefreshRestoreButton();
    }
    
    private void RefreshRestoreButton()
    {
        RestoreProfileButton.SetActive( AppManager.FacebookManager.UserIsAnonymous() );
    }

    IEnumerator PlayStandardAmbientAfterDelay( float delay )
    {
        yield return new WaitForSeconds( delay );

        AppManager.AudioManager.PlayMusic( "Menu_piano_bass_horns", false );
    }

    void OnEnable()
    {
        // The check and the restore callback are paired with OnDisable, so each enable adds
        // exactly one subscription.
        CloudConflictChecker.StartCloudConflictCheck();
        
        AppManager.FacebookManager.RestoreCallback += this.RefreshRestoreButton;
    }

    void OnDisable()
    {
        CloudConflictChecker.StopCloudConflictCheck();
        
        AppManager.FacebookManager.RestoreCallback -= this.RefreshRestoreButton;
    }

    public void RestoreProfilePressed()
    {
        // Does nothing until the Facebook manager is initialised.
        if ( AppManager.FacebookManager.IsInitialised() ) 
        {
             AppManager.FacebookManager.LogInForRestoreProfile();
        }
    }
	
    public void ContinueButtonPressed()
    {
        // Step 0 logs the title tap in the new-user funnel.
        if( AppManager.User.NufStep == 0 )
        {
            AppManager.TrackingManager.LogNufFunnelEvent( NufFunnelStep.TapTitleScreen );
        }

        // Past PressAacPlayAgain with ProgressMatchLevelToComplete below 1, the step jumps to
        // UnlockRemainderOfTheGame and an AdvanceNufRequest is started without waiting. The scene
        // checks below then see the new step.
        if( AppManager.User.NufStep > (int)NufStep.PressAacPlayAgain && AppManager.CampaignModeManager.ProgressMatchLevelToComplete < 1 )
        {
            AppManager.User.NufStep = (int)NufStep.UnlockRemainderOfTheGame;
            AdvanceNufRequest request = new AdvanceNufRequest();
            StartCoroutine( request.Run( true ) );
        }

        // this stuff is necessary until we complete the intro sequence
        if( AppManager.User.NufStep == (int)NufStep.PressLastChance || AppManager.User.NufStep == (int)NufStep.PressAacMatchLevel2 || AppManager.User.NufStep == (int)NufStep.PressCongratulationsModeOpen )
        {
            ContinueButton.TargetScene = "PlayHub";            
        }
        else if( AppManager.User.NufStep == (int)NufStep.PressAacMatchLevel3 || AppManager.User.NufStep == (int)NufStep.PressCongratulationsTeamOpen )
        {
            ContinueButton.TargetScene = "ManageScreen";
        }
        else if( AppManager.User.NufStep == (int)NufStep.PressCongratulationsEditPlayers )
        {
            ContinueButton.TargetScene = "AthleteSelection"; 
        }
        else if( AppManager.User.NufStep == (int)NufStep.PressCongratulationsPlayers )
        {
           ContinueButton.TargetScene = "RecruitScreen";
        }
        
        // Steps not matched above keep the button's existing TargetScene.
        ContinueButton.ButtonPressed();
    }

    /// <summary>
    /// Ignores the localised text and always shows the Recruit_TapToContinue translation through
    /// OverrideText.
    /// </summary>
    public void OnTapToContinueLocalised()
    {
        if( TapToContinueText == null )
        {
            return;
        }

        TapToContinueText.OverrideText = AppManager.DatabaseManager.LanguageDatabase.Translate( "Recruit_TapToContinue" );
    }

    public void OnRestoreProfileLocalised()
    {
        if( RestoreProfileText == null )
        {
            return;
        }

        RestoreProfileText.OverrideText = AppManager.DatabaseManager.LanguageDatabase.Translate( "Misc_RestoreProfile" );
    }
}
