/*
 * Initialises the Facebook SDK on Start and links a Facebook login to the game's FenbeLio user
 * account. Both public login entry points show a darkening, input-blocking overlay, request the
 * same read permissions, and send the result to an auth callback that hides the overlay. An
 * authenticated anonymous user is then upgraded or restored on the server in a coroutine, while
 * any other logged-in user only has the stored token refreshed. A failed upgrade falls back to the
 * restore login, and a failed restore offers an upgrade from its error popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using CF.Online;

public class FacebookManager : MonoBehaviour
{
	/// <summary>
	/// Shared by both login flows: it is set when a login starts and hidden by whichever auth
	/// callback runs, and it stays null when CFUtilities returns no overlay.
	/// </summary>
	private UiServerRequestDarkenator m_darkenator = null;

	public System.Action ConnectCallback;
	public System.Action RestoreCallback;

	private List<string> m_permissions = new List<string>() { "public_profile", "user_friends" };

	public void Start()
	{
		Initialise();
	}

	public void Initialise()
	{
		if (!FB.IsInitialized)
		{
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}

	private void InitCallback()
	{
		if (FB.IsInitialized)
		{
			// Signal an app activation App Event
			FB.ActivateApp();
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	/// <summary>
	/// Passed to FB.Init: stops game time (timeScale 0) while the SDK hides the game and restores
	/// normal speed (1) when the game is shown again.
	/// </summary>
	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		}
		else
		{
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public void LogInForRestoreProfile(System.Action callback = null)
	{
		// When the SDK is not initialised nothing happens: no overlay, no login and no callback.
		if (FB.IsInitialized)
		{
			m_darkenator = CFUtilities.GetServerRequestDarkenator();
			if (m_darkenator != null)
			{
				m_darkenator.Initialise(darkinate: true, showSpinner: true, blockInput: true);
				m_darkenator.Show();
			}

			FB.LogInWithReadPermissions(m_permissions, RestoreProfileAuthCallback);
		}
	}

	public void LogInForUpgrade(System.Action callback = null)
	{
		if (FB.IsInitialized)
		{
			m_darkenator = CFUtilities.GetServerRequestDarkenator();
			if (m_darkenator != null)
			{
				m_darkenator.Initialise(darkinate: true, showSpinner: true, blockInput: true);
				m_darkenator.Show();
			}

			FB.LogInWithReadPermissions(m_permissions, UpgradeAuthCallback);
		}
	}

	private void UpgradeAuthCallback(ILoginResult result)
	{
		if (m_darkenator != null)
		{
			m_darkenator.Hide();
		}

		if (FB.IsLoggedIn)
		{
			AccessToken token = AccessToken.CurrentAccessToken;

			if (UserIsAnonymous())
			{
				StartCoroutine(UpgradeUser(token.TokenString));
			}
			else
			{
				UpdateLoginToken(token.TokenString);
			}
		}
		else
		{
			Debug.Log("User cancelled login");
		}
	}

	IEnumerator UpgradeUser(string token)
	{
		CF.Online.AutoRetryRequestHandler requestHandler = new CF.Online.AutoRetryRequestHandler(new FenbeLioUpgradeUserRequest());
		requestHandler.Configure(darkenBackground: true, preventUserInput: true, showErrorMessage: true, isRetriable: false);

		yield return StartCoroutine(requestHandler.Run("facebook", token));
		
		// The request is not retriable, so on failure the user goes into the restore login, where
		// an existing Facebook-linked profile can be loaded instead.
		if (requestHandler.Request.IsSuccessful == false)
		{
			LogInForRestoreProfile();
		}
		else if (ConnectCallback != null)
		{
			ConnectCallback();
		}
	}

	private void RestoreProfileAuthCallback(ILoginResult result)
	{
		if (m_darkenator != null)
		{
			m_darkenator.Hide();
		}

		if (FB.IsLoggedIn)
		{
			AccessToken token = AccessToken.CurrentAccessToken;

			if (UserIsAnonymous())
			{
				StartCoroutine(RestoreUser(token.TokenString));
			}
			else
			{
				UpdateLoginToken(token.TokenString);
			}
		}
		else
		{
			Debug.Log("User canceled login");
		}
	}

	IEnumerator RestoreUser(string token)
	{
		CF.Online.AutoRetryRequestHandler requestHandler = new CF.Online.AutoRetryRequestHandler(new FenbeLioRestoreUserRequest());
		requestHandler.Configure(darkenBackground: true, preventUserInput: true, showErrorMessage: true, isRetriable: false);

		yield return requestHandler.Run("facebook", token);

		// The popup's action is UpgradeUserOnRestoreFailed, which tries the upgrade path with the
		// token that is still current.
		if (requestHandler.Request.IsSuccessful == false)
		{
			// Unable to find a profile with token
			AppManager.AppState.CurrentErrorContext = ErrorContext.CreateMessageError("ErrorPopup_NoFacebookProfile", UpgradeUserOnRestoreFailed);
			AppManager.TransitionManager.ShowPopup("GenericErrorPopup");
		}
		else if (RestoreCallback != null)
		{
			RestoreCallback();
		}
	}

	/// <summary>
	/// Acts only while the user is still logged in and anonymous; otherwise the popup's action does
	/// nothing.
	/// </summary>
	private void UpgradeUserOnRestoreFailed()
	{
		if (FB.IsLoggedIn)
		{
			AccessToken token = AccessToken.CurrentAccessToken;

			if (UserIsAnonymous())
			{
				StartCoroutine(UpgradeUser(token.TokenString));
			}
		}
	}

	/// <summary>
	/// Also reached from the restore flow, so a non-anonymous user who finishes either login gets
	/// ConnectCallback, not RestoreCallback. The token is saved only when the primary auth service
	/// is Facebook.
	/// </summary>
	private void UpdateLoginToken(string token)
	{
		MelriLor.FenbeLio.User fenbeLioUser = AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.UserService>().CurrentUser;
		if (fenbeLioUser.PrimaryAuthService != null && fenbeLioUser.PrimaryAuthService.Type == "facebook")
		{
			// Update Facebook login auth token
			fenbeLioUser.PrimaryAuthService.Token = token;
			CFOnlineServiceManager.SaveFenbeLioUserToDisk(fenbeLioUser, isAuthorized: false, forceSync: true);

			AppManager.OnlineServiceManager.ForceGUIDLogin = false;
		}

		if (ConnectCallback != null)
		{
			ConnectCallback();
		}
	}

	public bool UserIsAnonymous()
	{
		MelriLor.FenbeLio.Services.UserService userService = MelriLor.FenbeLio.CoreObjectManager.ServiceManager.GetService<MelriLor.FenbeLio.Services.UserService>();
		// Returns false when no user is authenticated without reading CurrentUser, because &&
		// short-circuits.
		bool isAnon = userService.IsCurrentUserAuthenticated && userService.CurrentUser.IsAnonymous;
		return isAnon;
	}

	public bool IsInitialised()
	{
		return FB.IsInitialized;
	}
}
