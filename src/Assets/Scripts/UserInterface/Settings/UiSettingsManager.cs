/*
 * Drives a settings screen by copying the stored sound, music, volume, user ID and Facebook login
 * state into the bound images, texts, sliders and buttons. The public methods change settings
 * through AppManager.SettingsManager, mark the screen dirty and redraw it with Refresh. While the
 * screen is enabled, Refresh also runs when settings are saved or a Facebook connect or restore
 * callback fires. Disabling the screen unsubscribes these handlers and, only if something changed,
 * saves settings locally and to the cloud. Other methods open external pages, platform achievement
 * or cloud-save screens, or start a Facebook upgrade login, showing an offline error popup instead
 * when there is no network.
 */
using MelriLor.AppData;
using MelriLor.Core;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiSettingsManager : MonoBehaviour
{
	public Image SoundEffectsOnBackground;
	public Image SoundEffectsOffBackground;
	public Image MusicOnBackground;
	public Image MusicOffBackground;
	public Text FenbelioIdText;
	public Text VersionNumberText;
	public VolumeSlider SoundEffectsVolume;
	public VolumeSlider MusicVolume;
	public Button GameCenterButton;
	public Button GoogleCloudButton;
	public Button GooglePlayButton;
	public Button FacebookButton;
	public GameObject FacebookEnabledState;
	public GameObject FacebookDisableState;
	public bool IsInMatch;

	/// <summary>
	/// Set by every setting change and cleared on enable, so a screen opened and closed without
	/// changes triggers no save.
	/// </summary>
	private bool m_dirty;
	/// <summary>
	/// False only while Refresh writes stored values into the sliders, so SetMusicVolume or
	/// SetSFXVolume calls made in that window are ignored and do not mark the screen dirty.
	/// </summary>
	private bool m_enableSliders;

	private void OnEnable()
	{
		m_dirty = false;
		AppManager.SettingsManager.SettingsSavedEvent += Refresh;
		AppManager.FacebookManager.ConnectCallback += Refresh;
		AppManager.FacebookManager.RestoreCallback += Refresh;
		// Runs after subscribing so the screen shows current values as soon as it opens.
		Refresh();
	}

	private void OnDisable()
	{
		if (m_dirty)
		{
			AppManager.SettingsManager.Save();
			AppManager.CloudSaveManager.Save();
		}
		// Handlers are removed even when nothing was saved, so a disabled screen never redraws
		// from later events.
		AppManager.SettingsManager.SettingsSavedEvent -= Refresh;
		AppManager.FacebookManager.ConnectCallback -= Refresh;
		AppManager.FacebookManager.RestoreCallback -= Refresh;
	}

	private void Refresh()
	{
		MusicOnBackground.SetVisible(AppManager.SettingsManager.MusicEnabled);
		MusicOffBackground.SetVisible(!AppManager.SettingsManager.MusicEnabled);
		SoundEffectsOnBackground.SetVisible(AppManager.SettingsManager.SoundEffectsEnabled);
		SoundEffectsOffBackground.SetVisible(!AppManager.SettingsManager.SoundEffectsEnabled);
		VersionNumberText.SetText(Application.version);
		FenbelioIdText.SetText(string.Format("{0}", AppManager.User.ID));
		m_enableSliders = false;
		SoundEffectsVolume.value = AppManager.SettingsManager.SoundEffectsVolume;
		MusicVolume.value = AppManager.SettingsManager.MusicVolume;
		// A switched-off channel keeps its slider visible but locked at the stored volume.
		SoundEffectsVolume.interactable = AppManager.SettingsManager.SoundEffectsEnabled;
		MusicVolume.interactable = AppManager.SettingsManager.MusicEnabled;
		m_enableSliders = true;
		if (FacebookButton != null)
		{
			// The flag is true when the player already has a real Facebook login: initialised, not
			// anonymous and not forced onto GUID login. In that case the connect button is
			// disabled and the connected state is shown.
			bool flag = AppManager.FacebookManager.IsInitialised() && !AppManager.FacebookManager.UserIsAnonymous() && !AppManager.OnlineServiceManager.ForceGUIDLogin;
			FacebookButton.interactable = !flag;
			FacebookEnabledState.SetVisible(!flag);
			FacebookDisableState.SetVisible(flag);
			// This block runs only when a Facebook button is assigned; it then hides Game Center
			// and shows both Google buttons.
			GameCenterButton.SetVisible(visible: false);
			GoogleCloudButton.SetVisible(visible: true);
			GooglePlayButton.SetVisible(visible: true);
		}
		AppManager.AudioManager.UpdateVolume();
	}

	public void SetMusicVolume(float vol)
	{
		// With the guard open, moving the slider to 0.5 stores 0.5 as MusicVolume and applies it
		// at once, while saving waits for OnDisable.
		if (m_enableSliders)
		{
			m_dirty = true;
			AppManager.SettingsManager.MusicVolume = vol;
			AppManager.AudioManager.UpdateVolume();
		}
	}

	public void SetSFXVolume(float vol)
	{
		if (m_enableSliders)
		{
			m_dirty = true;
			AppManager.SettingsManager.SoundEffectsVolume = vol;
			AppManager.AudioManager.UpdateVolume();
		}
	}

	public void ToggleSoundEffects()
	{
		m_dirty = true;
		// Refresh swaps the on/off backgrounds and makes the matching slider follow the new state.
		AppManager.SettingsManager.SoundEffectsEnabled = !AppManager.SettingsManager.SoundEffectsEnabled;
		AppManager.AudioManager.UpdateVolume();
		Refresh();
	}

	public void ToggleMusic()
	{
		m_dirty = true;
		AppManager.SettingsManager.MusicEnabled = !AppManager.SettingsManager.MusicEnabled;
		AppManager.AudioManager.UpdateVolume();
		Refresh();
	}

	public void AdvanceLanguage()
	{
		m_dirty = true;
		// Language is stepped to the next entry rather than chosen directly.
		AppManager.DatabaseManager.LanguageDatabase.NextLanguage();
		Refresh();
	}

	public void ShowMoreGamesPage()
	{
		Application.OpenURL(Links.MoreGames());
	}

	public void ShowSupportPage()
	{
		CFUtilities.ShowSupportPage();
	}

	public void ShowRateGamePage()
	{
		Application.OpenURL(Links.RateGame());
	}

	public void ShowMelriLorPage()
	{
		Application.OpenURL("http://studio.example/");
	}

	public void ShowFAQ()
	{
		Application.OpenURL("http://faq.studio.example/customer/en/portal/topics/1004557-example-game");
	}

	public void ConnectToFacebook()
	{
		if (NetworkState.CurrentState == NetworkState.State.Offline)
		{
			// When offline, no login is attempted and the error popup is deferred by a coroutine.
			StartCoroutine(DelayedOfflineError());
		}
		else if (AppManager.FacebookManager.IsInitialised() && (AppManager.FacebookManager.UserIsAnonymous() || AppManager.OnlineServiceManager.ForceGUIDLogin))
		{
			// Login starts only for an anonymous or forced-GUID user, the same case in which
			// Refresh leaves the button enabled.
			AppManager.FacebookManager.LogInForUpgrade(null);
		}
	}

	public void ShowTermsOfUse()
	{
		Application.OpenURL("http://studio.example/terms-of-use/");
	}

	public void FollowOnFacebook()
	{
		Application.OpenURL("https://www.facebook.com/ExampleGame/");
	}

	public void FollowOnInstagram()
	{
		Application.OpenURL("https://www.instagram.com/examplestudio/");
	}

	public void OpenGameCenter()
	{
		// A signed-in user goes straight to achievements; otherwise authentication runs first and
		// achievements open only on success.
		if (Social.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			AppManager.PlatformServices.Authenticate(delegate(bool success)
			{
				if (success)
				{
					Social.ShowAchievementsUI();
				}
			});
		}
	}

	public void OpenGooglePlayAchievements()
	{
		if (Social.localUser.authenticated)
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			AppManager.PlatformServices.Authenticate(delegate(bool success)
			{
				if (success)
				{
					Social.ShowAchievementsUI();
				}
			});
		}
	}

	public void OpenGooglePlayCloud()
	{
		if (Social.localUser.authenticated)
		{
			AppManager.CloudSaveManager.ShowUI();
		}
		else
		{
			// This callback ignores the authentication result and opens the cloud-save UI in
			// either case.
			AppManager.PlatformServices.Authenticate(delegate
			{
				AppManager.CloudSaveManager.ShowUI();
			});
		}
	}

	private IEnumerator DelayedOfflineError()
	{
		UiTransitionManager transitionManager = AppManager.TransitionManager;
		// Waits one frame, then waits out any screen load in progress, so the popup is not shown
		// mid-transition.
		yield return null;
		while (transitionManager.LoadInProgress)
		{
			yield return null;
		}
		// The error context offers ConnectToFacebook as a retry and allows cancelling, and it is
		// set before the popup is requested.
		AppManager.AppState.CurrentErrorContext = ErrorContext.CreateOfflineContext(ConnectToFacebook, allowCancel: true);
		AppManager.TransitionManager.ShowPopup("GenericErrorPopup");
	}
}
