using System;
using UnityEngine;
using MelriLor.Core;

/// <summary>
/// The platform's services: signing the player in to the game services (Google Play Games), which
/// the achievements and cloud save screens need first, and quitting the app.
/// </summary>
public class PlatformServices
{
    public bool IsAuthenticated
    {
        get { return Social.localUser.authenticated; }
    }

    /// <summary>
    /// Signs the player in to the platform; the callback gets whether the player is signed in.
    /// </summary>
    public void Authenticate(Action<bool> callback)
    {
        if (IsAuthenticated)
        {
            if (callback != null)
            {
                callback(true);
            }
            return;
        }

        Social.localUser.Authenticate(success =>
        {
            Log.Debug("PlatformServices: sign-in {0}", success ? "succeeded" : "failed");
            if (callback != null)
            {
                callback(success);
            }
        });
    }

    /// <summary>
    /// Quits the app (Android's back button on the top screen), with the saved values written first.
    /// </summary>
    public void QuitGame()
    {
        Log.Debug("PlatformServices: quitting");
        PlayerPrefs.Save();
        Application.Quit();
    }
}
