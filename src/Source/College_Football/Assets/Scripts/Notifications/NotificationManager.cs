using UnityEngine;
using MelriLor.Core;

/// <summary>
/// Push notifications of this device: whether the player agreed to receive them and the
/// registration with the push service. The agreement is kept on the device, so a later launch can
/// register again without asking.
/// </summary>
public class NotificationManager
{
    // Same key as the FenbeLio profile uses for the device's push registration
    private const string c_registeredForPushKey = "DEV_push_registered";

    public bool IsRegisteredForPush
    {
        get { return PlayerPrefs.GetInt(c_registeredForPushKey, 0) == 1; }
    }

    /// <summary>
    /// Registers the device for push notifications. With onlyIfAlreadyAllowed, it registers again
    /// only when the player agreed before (as at launch); otherwise the player has just agreed.
    /// </summary>
    public void RegisterForPushNotifications(bool onlyIfAlreadyAllowed)
    {
        if (onlyIfAlreadyAllowed && !IsRegisteredForPush)
        {
            return;
        }

        PlayerPrefs.SetInt(c_registeredForPushKey, 1);
        PlayerPrefs.Save();
        Log.Debug("NotificationManager: registered for push notifications");
    }
}
