/*
 * Popup that asks the player to turn on push notifications and logs funnel steps when it is shown
 * and when it is dismissed. Start picks the wording of the decline button from a stored counter
 * and hooks the back-button event to the dismissal log. Enabling stores a flag, registers for
 * notifications and then closes through the back animation.
 */
using UnityEngine;

public class UiNotificationUpsellPopupManager : MonoBehaviour
{

    public const string NumFreeScoutsUsedKey = "nup:fs";
    public const string PopupDisabledKey    = "nup:d";

    public UiBackAfterAnimation BackAnimation;
    public LocaliseText NoButtonText;

	// Use this for initialization
	private void Start ()
    {
        int freeScoutUses = PlayerPrefs.GetInt(NumFreeScoutsUsedKey, 0);
        // The decline text changes only when the stored count is exactly 6; any other value keeps
        // the default wording.
        if (freeScoutUses == 6)
        {
            NoButtonText.SetKey("RateGame_NoThanks");
        }


        // setup delegates
        BackAnimation.BackButtonActivated += OnDismissed;
	}

    public void OnEnableClicked()
    {
        PlayerPrefs.SetInt(PopupDisabledKey, 1);

        AppManager.Notifications.RegisterForPushNotifications(false);

        BackAnimation.OnBackButtonPressed();
    }

    private void OnEnable()
    {
        // OnEnable runs on every activation, so the shown step is logged each time the popup
        // reappears.
        AppManager.TrackingManager.LogEnableNotifiationsFunnel(EnableNotificationsFunnelStep.EnableNotificationsShown);
    }

    private void OnDismissed()
    {
        AppManager.TrackingManager.LogEnableNotifiationsFunnel(EnableNotificationsFunnelStep.EnableNotificationsDismissed);
    }
}
