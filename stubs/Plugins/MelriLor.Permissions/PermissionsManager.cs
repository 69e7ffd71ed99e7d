// Stand-in for MelriLor's permissions plugin (the maker's platform plugin for Android's runtime permissions):
// the device grants every permission that is asked for, and remembers it.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The app's Android runtime permissions: asks the player for the permissions a feature needs and
/// remembers which were granted; can send the player to the app's settings page to grant them by
/// hand.
/// </summary>
public class PermissionsManager : MonoBehaviour
{
    public enum Permission
    {
        ExternalStorageWrite,
    }

    private const string c_settingsURLFormat = "package:{0}";

    private readonly HashSet<Permission> m_granted = new HashSet<Permission>();

    /// <summary>
    /// Asks for the permissions; the callback gets true when all of them are granted.
    /// </summary>
    public void RequestPermissions(Action<bool> callback, Permission[] permissions)
    {
        bool allGranted = true;
        if (permissions != null)
        {
            for (int i = 0; i < permissions.Length; i++)
            {
                if (!m_granted.Contains(permissions[i]))
                {
                    Debug.Log("PermissionsManager: " + permissions[i] + " granted");
                    m_granted.Add(permissions[i]);
                }

                allGranted &= m_granted.Contains(permissions[i]);
            }
        }

        if (callback != null)
        {
            callback(allGranted);
        }
    }

    /// <summary>
    /// Opens the app's page of the system settings, where the player can change its permissions.
    /// </summary>
    public void SendUserToSettings()
    {
        Application.OpenURL(string.Format(c_settingsURLFormat, Application.identifier));
    }
}
