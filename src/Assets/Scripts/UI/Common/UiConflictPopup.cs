/*
 * Shows a choice between the cloud and local save profiles when they conflict, filling each side's
 * premium and soft currency, training points, match count and MelriLorPlus ID from
 * CloudSaveManager. The chosen profile goes to CloudSaveManager.ChooseProfile. The server profile
 * also needs a restore request with the user's primary auth service, and only a successful request
 * reloads the app; the local profile just closes the popup. While enabled, the popup listens to
 * the Facebook restore callback, and once the user is no longer anonymous it reloads the app.
 */
using System.Collections;
using CF.Online;
using UnityEngine;
using UnityEngine.UI;
using MelriLor.UI;
using MelriLor.FenbeLio;

public class UiConflictPopup : MonoBehaviour
{
    public SmartText CloudPremiumCurrencyText;
    public SmartText CloudSoftCurrencyText;
    public SmartText CloudTrainingPointsText;
    public Text CloudMatchesPlayedText;

    public SmartText LocalPremiumCurrencyText;
    public SmartText LocalSoftCurrencyText;
    public SmartText LocalTrainingPointsText;
    public Text LocalMatchesPlayedText;

    public UiBackAfterAnimation BackButton;
    public GameObject RestoreProfileButton;

    public Text LocalFenbeLioText;
    public Text CloudFenbeLioText;

    private void OnEnable()
    {
        CloudSaveManager cloudSave = AppManager.CloudSaveManager;
        CloudSaveManager.Log(string.Format("Populating conflict popup with SERVER PROFILE: {0} --- LOCAL PROFILE: {1}", cloudSave.ServerProfile, cloudSave.LocalProfile));
        CloudPremiumCurrencyText.text  = ToStringWithIcon(cloudSave.ServerProfile.Metadata.PremiumCurrency, "gold");
        CloudSoftCurrencyText.text     = ToStringWithIcon(cloudSave.ServerProfile.Metadata.SoftCurrency, "silver");
        CloudTrainingPointsText.text   = ToStringWithIcon(cloudSave.ServerProfile.Metadata.TrainingPoints, "training");
        CloudMatchesPlayedText.text    = cloudSave.ServerProfile.Metadata.MatchCount.ToString("N0");

        LocalPremiumCurrencyText.text  = ToStringWithIcon(cloudSave.LocalProfile.Metadata.PremiumCurrency, "gold");
        LocalSoftCurrencyText.text     = ToStringWithIcon(cloudSave.LocalProfile.Metadata.SoftCurrency, "silver");
        LocalTrainingPointsText.text   = ToStringWithIcon(cloudSave.LocalProfile.Metadata.TrainingPoints, "training");
        LocalMatchesPlayedText.text    = cloudSave.LocalProfile.Metadata.MatchCount.ToString("N0");

        LocalFenbeLioText.SetText(string.Format("MelriLorPlus: {0}", cloudSave.LocalProfile.FenbeLioID.ToString()));
        CloudFenbeLioText.SetText(string.Format("MelriLorPlus: {0}", cloudSave.ServerProfile.FenbeLioID.ToString()));

        // Subscribed here and removed in OnDisable, so the handler only runs while the popup is
        // shown; the immediate call below means that opening the popup for a user who is not
        // anonymous goes straight to the reload.
        AppManager.FacebookManager.RestoreCallback += RefreshRestoreButton;
        RefreshRestoreButton();
    }

    private void OnDisable()
    {
        AppManager.FacebookManager.RestoreCallback -= RefreshRestoreButton;
    }

    private string ToStringWithIcon(int num, string icon)
    {
        // e.g. (12500, "gold") gives "<img=gold/> 12,500" in an English culture.
        return string.Format("<img={0}/> {1:N0}", icon, num);
    }

    public void OnCloudChosen()
    {
        StartCoroutine(ReloadUserAndClose(AppManager.CloudSaveManager.ServerProfile));
    }

    public void OnLocalChosen()
    {
        StartCoroutine(ReloadUserAndClose(AppManager.CloudSaveManager.LocalProfile));
    }

    private IEnumerator ReloadUserAndClose(CloudSaveManager.Profile profile)
    {
        // A null profile ends the coroutine without closing the popup.
        if (profile == null)
        {
            yield break;
        }

        AppManager.CloudSaveManager.ChooseProfile(profile);

        // Reference comparison: only the exact ServerProfile object takes the restore path.
        if(profile == AppManager.CloudSaveManager.ServerProfile)
        {
            var requestHandler = new AutoRetryRequestHandler(new FenbeLioRestoreUserRequest());
            requestHandler.Configure(shouldRetryOnNoNetworkOnly: true, shouldShowPopups:true, shouldShowRetryMessage: true);

            User user = profile.GetUser();

            // Restores with the primary auth service's type and token; if the request is
            // unsuccessful, the popup stays open.
            yield return requestHandler.Run(user.PrimaryAuthService.Type, user.PrimaryAuthService.Token);

            if(requestHandler.Request.IsSuccessful)
            {
                CloseAndReturnToTitle(reset: true);
            }
        }
        else
        {
            CloseAndReturnToTitle();
        }
    }

    /// <summary>
    /// reset switches to the AppReload screen; otherwise the back button's handler closes the
    /// popup. Cached profiles are cleared in both cases, after the screen change.
    /// </summary>
    private void CloseAndReturnToTitle(bool reset = false)
    {
        if (reset)
        {
            AppManager.TransitionManager.ChangeToScreen("AppReload");
        }
        else
        {
            BackButton.OnBackButtonPressed();
        }

        // Re-enable shop access if the player is still in onboarding.
        if(AppManager.User.NufStep < 0)
        {
            AppManager.HUD.TopFramePopulator.EnableStore();
            AppManager.HUD.TopFramePopulator.EnableStatsButton();
        }

        AppManager.CloudSaveManager.ClearCachedProfiles();
    }

    private void RefreshRestoreButton()
    {
        // The restore button shows only for anonymous users; a user who is no longer anonymous
        // makes the app reload.
        RestoreProfileButton.SetActive(AppManager.FacebookManager.UserIsAnonymous());

        if (!AppManager.FacebookManager.UserIsAnonymous())
        {
            CloseAndReturnToTitle(reset: true);
        }
    }

    public void RestoreProfilePressed()
    {
        // Login is only tried once the Facebook manager is initialised; otherwise the press does
        // nothing.
        if (AppManager.FacebookManager.IsInitialised())
        {
            AppManager.FacebookManager.LogInForRestoreProfile();
        }
    }
}
