using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using GetSocialSdk.Core;
using MelriLor.Core.Storage;
using MelriLor.Social;
using Sharing;
using UnityEngine;
using Xunit;
using UnityAnalytics = UnityEngine.Analytics.Analytics;

/// <summary>Facebook, sharing, screen recording, permissions, analytics and tracking, rate the game.</summary>
public class SocialTests
{
    // A tap on the popup's first button, then the events that end its exit animation
    private static void PressFirst(ErrorPopupManager popup)
    {
        popup.OnButton01Pressed();
        popup.CloseAnimFinished();
        popup.BackAnimation.OutAnimationFinished();
    }

    // The Unity Analytics events recorded since a count, by name
    private static List<UnityAnalytics.RecordedEvent> EventsSince(int count, string name)
    {
        return UnityAnalytics.RecordedEvents.Skip(count).Where(e => e.Name == name).ToList();
    }

    // The device as it was: the Facebook account signed out, the app installed again as a new anonymous user
    // whose profile the cloud keeps
    private static void SignOutAndReinstall()
    {
        FB.LogOut();
        KeyValueStorage.Remove("cf:fenbelio_user");
        KeyValueStorage.Flush();
        App.OnTitle();
        Assert.True(App.RunUntil(() => AppManager.CloudSaveManager.HasConflict), "the cloud holds the Facebook user's profile");
        AppManager.CloudSaveManager.ChooseProfile(AppManager.CloudSaveManager.LocalProfile);
        AppManager.CloudSaveManager.ClearCachedProfiles();
    }

    [Fact]
    public void RestoringWithAFacebookAccountThatHasNoProfileConnectsItToThisUserAndSettingsShowItConnected()
    {
        FB.LogOut();
        var app = App.OnTitle();
        try
        {
            var title = (UiTitleManager)app.Host.Add(typeof(UiTitleManager));
            TestScene.Frames(1);
            Assert.True(title.RestoreProfileButton.activeSelf, "an anonymous user is offered the restore");
            Assert.True(FB.IsInitialized);

            title.RestoreProfilePressed();
            // The server knows no user of this Facebook account: its refusal, then the offer to connect instead
            var refused = app.ErrorPopup();
            Assert.Equal("ErrorPopup_ServerError", AppManager.AppState.CurrentErrorContext.MessageKey);
            PressFirst(refused);
            var offer = app.ErrorPopup();
            Assert.Equal("ErrorPopup_NoFacebookProfile", AppManager.AppState.CurrentErrorContext.MessageKey);
            bool connected = false;
            AppManager.FacebookManager.ConnectCallback += () => connected = true;
            PressFirst(offer);
            Assert.True(App.RunUntil(() => connected), "the user is connected to Facebook");
            Assert.False(AppManager.FacebookManager.UserIsAnonymous());
            Assert.NotNull(AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.UserService>().CurrentUser.GetAuthService("facebook"));

            // Settings show the account connected, and Connect does nothing more
            AppManager.TransitionManager.ShowPopup("SettingsPopup");
            Assert.True(App.RunUntil(() => !AppManager.TransitionManager.LoadInProgress));
            var settings = (UiSettingsManager)app.Host.Add(typeof(UiSettingsManager));
            Assert.False(settings.FacebookButton.interactable);
            Assert.True(settings.FacebookDisableState.activeSelf);
            Assert.False(settings.FacebookEnabledState.activeSelf);
        }
        finally
        {
            SignOutAndReinstall();
        }
    }

    [Fact]
    public void ConnectInSettingsUpgradesTheAnonymousUserWithFacebook()
    {
        FB.LogOut();
        var app = App.OnTitle();
        try
        {
            AppManager.TransitionManager.ShowPopup("SettingsPopup");
            Assert.True(App.RunUntil(() => !AppManager.TransitionManager.LoadInProgress));
            var settings = (UiSettingsManager)app.Host.Add(typeof(UiSettingsManager));
            Assert.True(settings.FacebookButton.interactable, "an anonymous user may connect");

            settings.ConnectToFacebook();
            Assert.True(App.RunUntil(() => !settings.FacebookButton.interactable), "the connect refreshes the screen");
            Assert.True(FB.IsLoggedIn);
            Assert.Contains("user_friends", AccessToken.CurrentAccessToken.Permissions);
            Assert.False(AppManager.FacebookManager.UserIsAnonymous());
        }
        finally
        {
            SignOutAndReinstall();
        }
    }

    [Fact]
    public void AnInviteGoesToGetSocialsFacebookProviderWithItsConfigAndIsTrackedAndADynamicShareCountsForTheAchievement()
    {
        var app = App.OnTitle();
        var manager = AppManager.SocialShareManager;
        var getSocial = GetSocial.Instance;
        Assert.Contains("facebook", getSocial.GetSupportedInviteProviders());
        Assert.DoesNotContain("facebookmessenger", getSocial.GetSupportedInviteProviders());

        // A screen's share button with its static config opens the share popup
        var config = (StaticShareConfig)app.Host.Add(typeof(StaticShareConfig));
        config.ShareType = ShareType.Team;
        TestScene.SetField(config, "TargetScene", "SharePopup");
        config.DoShare();
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "SharePopup" && !AppManager.TransitionManager.LoadInProgress));
        Assert.Same(config, manager.GenericShareConfig);

        int invites = getSocial.SentInvites.Count;
        int events = UnityAnalytics.RecordedEvents.Count;
        App.Complete(manager.DoShare(new Texture2D(8, 8), "facebook", "My team", "Come and play"));
        var invite = getSocial.SentInvites.Skip(invites).Single();
        Assert.Equal("facebook", invite.Provider);
        Assert.Equal("My team", invite.Subject);
        Assert.Equal("Come and play", invite.Text);
        var share = EventsSince(events, "Social Share").Single();
        Assert.Equal("facebook", share.Parameters["Provider"]);
        Assert.Equal("Team", share.Parameters["ShareType"]);
        Assert.Equal("Title", share.Parameters["Scene"]);

        // A dynamic config renders its scene; the write permission is asked first, then the share counts
        var dynamicConfig = (DynamicShareConfig)app.Host.Add(typeof(DynamicShareConfig));
        dynamicConfig.ShareType = ShareType.MatchResult;
        TestScene.SetField(dynamicConfig, "RenderScene", "ShareRender");
        dynamicConfig.DoShare();
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "ShareRender" && !AppManager.TransitionManager.LoadInProgress));
        Assert.Same(dynamicConfig, manager.GenericShareConfig);
        Assert.Null(manager.StaticConfig);
        var shares = AppManager.AchievementManager.Achievements.Single(a => a.Definition.Metric == AchievementMetric.Shares);
        float progress = shares.CurrentProgress;
        string sharesKey = "ach:" + shares.ID;
        string savedShares = PlayerPrefs.HasKey(sharesKey) ? PlayerPrefs.GetString(sharesKey) : null;
        try
        {
            App.Complete(manager.DoDynamicShare(dynamicConfig.RenderTexture, "facebook", "Result", "I won"));
            Assert.True(manager.GetComponent<CFPermissions>().HasPermission);
            Assert.Equal("I won", getSocial.SentInvites.Last().Text);
            Assert.Equal("MatchResult", EventsSince(events, "Social Share").Last().Parameters["ShareType"]);
            Assert.Equal(progress + 1f, shares.CurrentProgress);
            Assert.False(manager.IsInvite());
        }
        finally
        {
            // The device's achievements as they were, for the next launch
            if (savedShares == null)
            {
                PlayerPrefs.DeleteKey(sharesKey);
            }
            else
            {
                PlayerPrefs.SetString(sharesKey, savedShares);
            }
            App.OnTitle();
        }
    }

    [Fact]
    public void WithoutANetworkInvitesAreRefusedWithTheirPopupAndNothingIsSent()
    {
        var app = App.OnTitle();
        int invites = GetSocial.Instance.SentInvites.Count;
        int events = UnityAnalytics.RecordedEvents.Count;
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            App.Complete(AppManager.SocialShareManager.DoShare(new Texture2D(8, 8), "facebook", "My team", "Come and play"));
            // The invites' own message gives way to the offline one
            app.ErrorPopup();
            Assert.Equal("ErrorPopup_Offline", AppManager.AppState.CurrentErrorContext.MessageKey);
            Assert.Equal(invites, GetSocial.Instance.SentInvites.Count);
            Assert.Empty(EventsSince(events, "Social Share"));
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            MelriLor.Core.NetworkState.Refresh();
        }
    }

    [Fact]
    public void AMessageAndAScreenshotAreSharedThroughAndroidsShareSheet()
    {
        App.OnTitle();
        int started = AndroidActivity.StartedIntents.Count;
        SocialSharing.ShareMessage("Play with me", "Play College Football", "https://play.example/cf");
        var chooser = AndroidActivity.StartedIntents.Skip(started).Single();
        Assert.Equal("android.intent.action.CHOOSER", chooser.Action);
        var message = (AndroidIntent)chooser.Extras["android.intent.extra.INTENT"];
        Assert.Equal("android.intent.action.SEND", message.Action);
        Assert.Equal("Play College Football https://play.example/cf", message.Extras["android.intent.extra.TEXT"]);

        // The screenshot is written to the cache at the end of the frame and goes with the message
        SocialSharing.DoSocialScreenshot(Camera.main, new Rect(0f, 0f, 1f, 1f), 2f, "My team", "My team on CF", "https://play.example/cf", "Team");
        Assert.True(App.RunUntil(() => AndroidActivity.StartedIntents.Count == started + 2), "the screenshot is shared");
        var screenshot = (AndroidIntent)AndroidActivity.StartedIntents.Last().Extras["android.intent.extra.INTENT"];
        Assert.Equal("image/png", screenshot.Type);
        Assert.Equal("My team on CF https://play.example/cf", screenshot.Extras["android.intent.extra.TEXT"]);
        string file = screenshot.Extras["android.intent.extra.STREAM"].ToString();
        Assert.StartsWith("file://" + Application.temporaryCachePath + "/Team_ScreenShot_", file);
        Assert.True(File.Exists(file.Substring("file://".Length)));
    }

    [Fact]
    public void TheBootStartsASessionAndTheTrackingEventsGoToUnityAndTheirAppsFlyerNamesOnce()
    {
        App.OnTitle();
        int events = UnityAnalytics.RecordedEvents.Count;
        int sessions = AppManager.TrackingManager.Storage.GetInt("a:ns");
        App.OnTitle();
        var start = EventsSince(events, "Session Start").Single();
        Assert.Equal(sessions + 1, Convert.ToInt32(start.Parameters["Session"]));
        Assert.Equal(Application.version, start.Parameters["Version"]);

        // A NUF funnel step is sent once, to Unity under its funnel and to AppsFlyer under its own name
        const string funnelKey = "trk:f:funnel.nuf:8";
        const string appsFlyerKey = "cf:af:ev:nuf:8";
        bool hadFunnel = PlayerPrefs.HasKey(funnelKey);
        bool hadAppsFlyer = KeyValueStorage.Contains(appsFlyerKey);
        PlayerPrefs.DeleteKey(funnelKey);
        KeyValueStorage.Remove(appsFlyerKey);
        try
        {
            Assert.Equal(8, (int)NufFunnelStep.SetTeamName);
            int unity = UnityAnalytics.RecordedEvents.Count;
            int appsFlyer = AppsFlyer.TrackedEvents.Count;
            AppManager.TrackingManager.LogNufFunnelEvent(NufFunnelStep.SetTeamName);
            AppManager.TrackingManager.LogNufFunnelEvent(NufFunnelStep.SetTeamName);
            var funnel = EventsSince(unity, "funnel.nuf").Single();
            Assert.Equal("SetTeamName", funnel.Parameters["Step"]);
            Assert.Equal(AppManager.User.ID.ToString(), UnityAnalytics.UserId);
            Assert.Equal(new[] { "setTeamName" }, AppsFlyer.TrackedEvents.Skip(appsFlyer).Select(e => e.EventName));

            // A rewarded video's end goes to AppsFlyer each time; a share does not
            AppManager.TrackingManager.LogCompletedIvi("DailyGift");
            AppManager.TrackingManager.LogIncompleteIvi("DailyGift");
            AppManager.TrackingManager.LogSocialShare("facebook", "Team", "Title");
            Assert.Equal(new[] { "setTeamName", "completed_ivi", "incomplete_ivi" }, AppsFlyer.TrackedEvents.Skip(appsFlyer).Select(e => e.EventName));
        }
        finally
        {
            if (!hadFunnel)
            {
                PlayerPrefs.DeleteKey(funnelKey);
            }
            if (!hadAppsFlyer)
            {
                KeyValueStorage.Remove(appsFlyerKey);
                KeyValueStorage.Flush();
            }
        }
    }

    [Fact]
    public void PCubedLogsTheStoredUserInToFenbeLioAndKeepsItsIdForTheNextStart()
    {
        App.OnTitle();
        var user = AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.UserService>().CurrentUser;
        string[] keys = { "PCUB_user_auth_type", "PCUB_user_auth_id", "PCUB_user_auth_token", "PCUB_user_id" };
        // PCubed sits beside the FenbeLio manager, as on the prefab
        GameObject host = AppManager.OnlineServiceManager.FenbeLio.gameObject;
        var pcubed = host.AddComponent<CFPCubedManager>();
        CFPCubedManager next = null;
        try
        {
            KeyValueStorage.SetValue(keys[0], user.PrimaryAuthService.Type);
            KeyValueStorage.SetValue(keys[1], user.PrimaryAuthService.ID);
            KeyValueStorage.SetValue(keys[2], user.PrimaryAuthService.Token);
            TestScene.SetField(pcubed, "m_numOnlineCheckAttempts", 2);
            TestScene.SetField(pcubed, "m_secondsBetweenOnlineCheck", 1);
            TestScene.Frames(1);
            Assert.Equal(0L, pcubed.FenbeLioID);

            bool? loggedIn = null;
            bool announced = false;
            pcubed.OnFenbeLioLoggedIn += ok => announced = ok;
            App.Complete(pcubed.WaitForFenbeLioConnection());
            App.Complete(pcubed.LoginToFenbeLio(ok => loggedIn = ok));
            Assert.True(loggedIn == true && announced, "the stored user logged in");
            Assert.Equal(user.FenbeLioID, pcubed.FenbeLioID);
            Assert.Equal(user.FenbeLioID, KeyValueStorage.GetValue(keys[3], 0L).ToInt64(null));

            next = host.AddComponent<CFPCubedManager>();
            TestScene.Frames(1);
            Assert.Equal(user.FenbeLioID, next.FenbeLioID);
        }
        finally
        {
            foreach (string key in keys)
            {
                KeyValueStorage.Remove(key);
            }
            KeyValueStorage.Flush();
            UnityEngine.Object.Destroy(pcubed);
            if (next != null)
            {
                UnityEngine.Object.Destroy(next);
            }
        }
    }

    [Fact]
    public void TheRateGamePopupsChoicesAreKeptSoItIsNotAskedAgain()
    {
        var app = App.OnTitle();
        TrackingStorage storage = AppManager.TrackingManager.Storage;
        int state = storage.GetInt("rg:rgs", 0);
        int noThanks = storage.GetInt("rg:ntc", 0);
        try
        {
            // Thumbs up, then Rate now: the store page opens and the game is rated
            storage.SetInt("rg:rgs", 0);
            var popup = OpenRateGame(app);
            Assert.True(popup.QuickQuestionObj.activeSelf);
            popup.ThumbsUpCallback();
            Assert.True(popup.RateGameObj.activeSelf);
            Assert.False(popup.QuickQuestionObj.activeSelf);
            popup.RateNowCallback();
            Assert.Equal("market://details?id=com.melrilor.cf.play", Application.LastOpenedURL);
            Assert.Equal(1, storage.GetInt("rg:rgs"));
            Close(popup);

            // Thumbs down: feedback is asked for, and the game is not asked about again
            storage.SetInt("rg:rgs", 0);
            popup = OpenRateGame(app);
            popup.ThumbsDownCallback();
            Assert.True(popup.GiveFeedbackObj.activeSelf);
            Assert.Equal(2, storage.GetInt("rg:rgs"));
            popup.ContactUsCallback();
            Close(popup);

            // No thanks asks again later, until the headlines have shown it more than once
            storage.SetInt("rg:rgs", 0);
            storage.SetInt("rg:ntc", 1);
            popup = OpenRateGame(app);
            popup.ThumbsUpCallback();
            popup.RateGameNoThanksCallback();
            Assert.Equal(0, storage.GetInt("rg:rgs"));
            Close(popup);
            storage.SetInt("rg:ntc", 2);
            popup = OpenRateGame(app);
            popup.ThumbsUpCallback();
            popup.RateGameNoThanksCallback();
            Assert.Equal(2, storage.GetInt("rg:rgs"));
            Close(popup);
        }
        finally
        {
            storage.SetInt("rg:rgs", state);
            storage.SetInt("rg:ntc", noThanks);
        }
    }

    private static UiRateGamePopupManager OpenRateGame(App app)
    {
        AppManager.TransitionManager.ShowPopup("RateGamePopup");
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "RateGamePopup" && !AppManager.TransitionManager.LoadInProgress));
        var popup = (UiRateGamePopupManager)app.Host.Add(typeof(UiRateGamePopupManager));
        TestScene.Frames(1);
        return popup;
    }

    private static void Close(UiRateGamePopupManager popup)
    {
        popup.UiBackButton.OutAnimationFinished();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress), "the popup closes");
    }
}
