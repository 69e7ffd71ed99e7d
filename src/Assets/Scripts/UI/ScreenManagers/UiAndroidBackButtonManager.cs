/*
 * Turns each Escape press into a back action chosen from the transition manager's current popup
 * and screen. Presses are ignored while a request is in progress, when no popup name is set, or
 * during the new user flow anywhere except Title. An open popup is handed to its scene's back
 * listener or back-after-animation component, and the generic error popup is mapped to one of its
 * buttons. With no popup open, Title and Campus ask to quit, the alliance and recruit screens go
 * to Campus, Match toggles the pause menu, and any other screen uses its listener or the
 * transition manager's back step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

using CF;

public class UiAndroidBackButtonManager : MonoBehaviour
{
	private UiTransitionManager m_transitionManager;

	#region MonoBehaviour Methods
	void Start()
	{
		m_transitionManager = AppManager.TransitionManager;
	}

	void Update()
	{
		// @note : KeyCode.Escape is the Android Back Button Click Action
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			OnBackButtonPressed();
		}
	}
	#endregion

	/// <summary>
	/// Waits one frame, then waits for the app state's scene-change notification before changing
	/// screen. Being a coroutine, it must be run with StartCoroutine.
	/// </summary>
	public static IEnumerator BackToScene( string scene )
	{
		yield return null;
		yield return AppManager.AppState.NotifySceneChangePending( scene );
		AppManager.TransitionManager.ChangeToScreen( scene );
	}

	#region Back Button Bridging Methods
	public void OnBackButtonPressed()
	{
        // A null popup name skips the press entirely, whereas an empty one means no popup is open.
        if ( m_transitionManager.CurrentPopUpName == null || AppManager.AppState.RequestInProgress )
        {
            return;
        }

        if (IsOnNUF() && m_transitionManager.CurrentScreenName != "Title" )
        {
            // Ignore BackButton press when on NUF
            return;
        }

        if (m_transitionManager.CurrentPopUpName != string.Empty)
		{
            if (m_transitionManager.CurrentPopUpName == "GenericErrorPopup")
            {
                OnBackPressedDuringErrorPopup();
            }
            else
            {
                AdvanceOrCloseCurrentPopup(m_transitionManager.CurrentPopUpName);
            }
        }
		else
		{
			// Prevent special screens from transitioning backwards
			if (m_transitionManager.CurrentScreenName == "Title" ||
				m_transitionManager.CurrentScreenName == "Campus")
			{
				PromptToExitTheGame();
            }
            else if (m_transitionManager.CurrentScreenName == "AllianceJoin" ||
                     m_transitionManager.CurrentScreenName == "AllianceOverview" ||
                m_transitionManager.CurrentScreenName == "RecruitScreen")
            {
                StartCoroutine(BackToScene("Campus"));
            }
			else if (m_transitionManager.CurrentScreenName == "Match")
			{
				HandleBackButtonDuringMatch();
			}
			else
			{
                // A back listener anywhere under the screen scene's root objects takes over. Only
                // when none is found does the transition manager step back, and only if a back
                // step is available.
                if (HandleBackButtonWithInterface(m_transitionManager.CurrentScreenName))
                {
                    return;
                }

                // Transition using button if backtracking is available
                if (m_transitionManager.IsBackAvailable())
				{
					m_transitionManager.BackPressed();
				}
			}
		}
	}
    #endregion

    #region Back Button Helper Methods
    /// <summary>
    /// Any NufStep other than -1 counts as being in the new user flow.
    /// </summary>
    private bool IsOnNUF()
    {
        return AppManager.User.NufStep != -1;
    }

    private void HandleBackButtonDuringMatch()
    {
        // The pause menu is searched including inactive children. Each press closes the forfeit
        // confirmation first, then the settings, and otherwise opens the settings.
        MatchUiElements matchUiElements = Object.FindObjectOfType<MatchUiElements>();
        MatchPauseMenu matchPauseMenu = matchUiElements.GetComponentInChildren<MatchPauseMenu>(true);

        if ( matchPauseMenu != null )
        {
            if (matchPauseMenu.ForfeitConfirm.ForfeitConfirmDeployed)
			{
                matchPauseMenu.ForfeitConfirm.HideForfeitConfirm();
            }
            else if (matchPauseMenu.SettingsDeployed)
			{
                matchPauseMenu.HideSettings();
            }
			else
			{
                matchPauseMenu.ShowSettings();
            }
        }
    }

    private bool HandleBackButtonWithInterface(string targetSceneName)
    {
        // Looks up the scene by the screen or popup name, so those names must match loaded scene
        // names. The first root object whose hierarchy holds a listener gets the press, and only
        // that one listener is called.
        Scene targetScene = SceneManager.GetSceneByName(targetSceneName);
        GameObject[] rootGameObjects = targetScene.GetRootGameObjects();

        for (int i = 0; i < rootGameObjects.Length; ++i)
        {
            IAndroidBackButtonListener listener = rootGameObjects[i].GetComponentInChildren<IAndroidBackButtonListener>();
            if (listener != null)
            {
                listener.OnBackButtonPressed();
                return true;
            }
        }

        return false;
    }

    private void AdvanceOrCloseCurrentPopup(string popupScene)
    {
        if (HandleBackButtonWithInterface(popupScene))
        {
            return;
        }

        // Fallback when no listener exists: the first UiBackAfterAnimation found in the popup's
        // scene receives the press, and any others in that scene are left alone.
        UiBackAfterAnimation[] sendBackButtonList = GameObject.FindObjectsOfType<UiBackAfterAnimation>();

        for (int i = 0; i < sendBackButtonList.Length; ++i)
        {
            if (sendBackButtonList[i].gameObject.scene.name == popupScene)
            {
                sendBackButtonList[i].OnBackButtonPressed();
                break;
            }
        }
    }

    private void PromptToExitTheGame()
    {
        // Prepare error Context to display specific information to the player
        AppManager.AppState.CurrentErrorContext = ErrorContext.CreateCustomError(
            "ErrorPopup_AndroidQuit",
            "ErrorPopup_ExitGame",
            "ErrorPopup_Quit",
            OnGameQuit,
            "ErrorPopup_Cancel",
            delegate ()
            {
            }); // empty delegate, or null if panel only has option 02
        m_transitionManager.ShowPopup("GenericErrorPopup") ;
    }

    private void OnGameQuit()
    {
        AppManager.PlatformServices.QuitGame();
    }

    private void OnBackPressedDuringErrorPopup()
    {
        ErrorPopupManager errorManager = Object.FindObjectOfType<ErrorPopupManager>();
        if (errorManager == null)
        {
            Debug.LogWarning("OnBackPressedDuringErrorPopup : NO Error Manager Found!");
            return;
        }

        // Maps Back onto a button. OK and retry-without-cancel press button 01, and
        // retry-with-cancel presses button 02. Any other type presses button 02 when it has an
        // action, and button 01 otherwise.
        ErrorContext errorContext = AppManager.AppState.CurrentErrorContext;
        if(errorContext.ContextType == ErrorContext.ErrorContextType.OkButton ||
            errorContext.ContextType == ErrorContext.ErrorContextType.RetryNoCancelButton)
        {
            errorManager.OnButton01Pressed();
        }
        else if (errorContext.ContextType == ErrorContext.ErrorContextType.RetryCancelButtons)
        {
            errorManager.OnButton02Pressed();
        }
        else if (errorContext.ActionOnButton02 != null)
        {
            // Press Button 02 for all other error contexts, except when it isn't applicable
            errorManager.OnButton02Pressed();
        }
        else
        {
            errorManager.OnButton01Pressed();
        }
    }
    #endregion
}
