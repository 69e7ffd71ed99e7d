using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CF.Online;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.FenbeLio.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The FenbeLio and CF logins, the signed requests, no server, the forced upgrade, the cloud
/// save and its conflict, the error popups and retries, the FenbeLio user's restore and upgrade, the games limit.</summary>
public class OnlineTests
{
    private static UserService FenbeLioUsers
    {
        get { return AppManager.OnlineServiceManager.GetFenbeLioService<UserService>(); }
    }

    // The app installed again on this device: its FenbeLio credentials are gone, the cloud (the device's) stays
    private static App Reinstalled()
    {
        KeyValueStorage.Remove("cf:fenbelio_user");
        KeyValueStorage.Flush();
        return App.OnTitle();
    }

    private static string CloudOwner()
    {
        var cloud = (CFCloudSaveService)AppManager.OnlineServiceManager.GetFenbeLioService<CloudSaveService>();
        App.Complete(cloud.ReadFromCloud().Wait());
        var profile = (IDictionary<string, object>)JSON.Deserialise(cloud.CloudData);
        return Convert.ToString(((IDictionary<string, object>)profile["data"])["fenbelio_id"]);
    }

    // The request run as a screen runs it, with the gift's GUID
    private static System.Collections.IEnumerator Run(AutoRetryRequestHandler handler, string gift, Action done)
    {
        yield return handler.Run(gift);
        done();
    }

    // A tap on a popup button, then the events that end its exit animation
    private static void Press(ErrorPopupManager popup, int button)
    {
        if (button == 1)
        {
            popup.OnButton01Pressed();
        }
        else
        {
            popup.OnButton02Pressed();
        }
        Assert.Contains("Exit", popup.BackAnimation.GetComponent<Animator>().Triggers);
        popup.CloseAnimFinished();
        popup.BackAnimation.OutAnimationFinished();
    }

    [Fact]
    public void BootLogsInToFenbeLioThenCFAndLaterRequestsCarryTheSessionNonceAndHash()
    {
        var app = App.Launched();
        var received = new List<KeyValuePair<string, System.Collections.Specialized.NameValueCollection>>();
        app.Server.Received = (path, headers) =>
        {
            lock (received)
            {
                received.Add(new KeyValuePair<string, System.Collections.Specialized.NameValueCollection>(path, new System.Collections.Specialized.NameValueCollection(headers)));
            }
        };
        try
        {
            Assert.True(App.RunUntil(() => app.Screen == "Title"), "the boot ends on the Title screen");
            MelriLor.FenbeLio.User fenbeLioUser = FenbeLioUsers.CurrentUser;
            Assert.False(string.IsNullOrEmpty(fenbeLioUser.SessionID));
            Assert.Equal(fenbeLioUser.FenbeLioID, AppManager.User.ID);

            List<KeyValuePair<string, System.Collections.Specialized.NameValueCollection>> boot;
            lock (received)
            {
                boot = received.ToList();
            }
            int fenbeLioLogin = boot.FindIndex(r => r.Key == "/user/v1/login");
            int cfLogin = boot.FindIndex(r => r.Key == "/cf/user/login");
            Assert.True(fenbeLioLogin >= 0 && fenbeLioLogin < cfLogin, "the FenbeLio login comes before the CF login");
            Assert.Equal(fenbeLioUser.SessionID, boot[cfLogin].Value["session-id"]);

            // Later requests (here the refresh's) all carry the session and a request hash
            AppManager.OnlineServiceManager.RefreshServices(true);
            Assert.True(App.RunUntil(() => !AppManager.OnlineServiceManager.IsRefreshing));
            List<KeyValuePair<string, System.Collections.Specialized.NameValueCollection>> later;
            lock (received)
            {
                later = received.Skip(boot.Count).ToList();
            }
            Assert.Contains(later, r => r.Key == "/cf/user/refresh");
            Assert.All(later, r =>
            {
                Assert.Equal(fenbeLioUser.SessionID, r.Value["session-id"]);
                Assert.Matches("^[0-9a-f]{64}$", r.Value["cf-rh"]);
            });

            // A GET carries its nonce as a header; its hash signs the URL, the session and the nonce
            var time = later.Last(r => r.Key == "/time/v1/now").Value;
            Assert.Matches("^[0-9a-f]{64}$", time["cf-n"]);
            var config = Resources.Load<MelriLor.FenbeLio.ConnectionConfig>("ConnectionConfig");
            byte[] hash = new HMACSHA256(config.GSecretBytes).ComputeHash(Encoding.UTF8.GetBytes(
                config.ServerAddress + "/time/v1/now" + fenbeLioUser.SessionID + time["cf-n"]));
            Assert.Equal(string.Concat(hash.Select(b => b.ToString("x2"))), time["cf-rh"]);
        }
        finally
        {
            app.Server.Received = null;
        }
    }

    [Fact]
    public void AfterTheServerDropsTheSessionTheNextRefreshLogsInAgain()
    {
        App.OnTitle();
        // The server no longer knows the session: the refresh is refused and the session dropped
        FenbeLioUsers.CurrentUser.SessionID = "stale";
        AllianceTests.Refresh();
        Assert.False(FenbeLioUsers.IsCurrentUserAuthenticated);

        // The next refresh (the next change of screen) logs in first, and the game's requests go through again
        AllianceTests.Refresh();
        Assert.True(FenbeLioUsers.IsCurrentUserAuthenticated);
        var request = new GetUserAllianceMessageRequest();
        App.Complete(request.Run());
        Assert.True(request.IsSuccessful);
    }

    [Fact]
    public void WithNoServerTheBootShowsItsRetryWhichLogsInOnceTheServerIsUp()
    {
        var app = App.Launched();
        app.Server.Stop();
        try
        {
            Assert.True(App.RunUntil(() => app.Screen == "AppReload"), "the boot shows the retry screen");
            Assert.False(NetworkState.IsOnline);

            // The retry screen restarts the boot, which waits a while before it tries again
            app.Host.Add(typeof(RetryInitialisation));
            app.Server.Start(app.Server.Port);
            Assert.True(App.RunUntil(() => app.Screen == "Title", 15f), "the retry logs in and ends on Title");
            Assert.True(NetworkState.IsOnline);
            Assert.Equal(FenbeLioUsers.CurrentUser.FenbeLioID, AppManager.User.ID);
        }
        finally
        {
            if (!app.Server.IsRunning)
            {
                app.Server.Start(app.Server.Port);
            }
        }
    }

    [Fact]
    public void AServerThatRefusesTheVersionGetsTheUpgradePromptAndTheBootStopsThere()
    {
        var app = App.Launched();
        app.Server.MinimumClientVersion = "99.0.0";
        try
        {
            var popup = app.ErrorPopup();
            Assert.True(AppManager.OnlineServiceManager.ForceUpgradeHandler.IsUpgradeRequired);
            Assert.Equal("FORCE_UPGRADE_TITLE", AppManager.AppState.CurrentErrorContext.TitleKey);
            // The strings ship with the game, so the prompt reads them before the game data loads
            Assert.Equal("Update required", popup.TitleText.GetComponent<Text>().text);
            Assert.Equal(AppManager.OnlineServiceManager.ForceUpgradeHandler.Body, popup.DescriptionText.GetComponent<Text>().text);
            Assert.False(popup.Button02.activeSelf);

            // The boot goes no further: no retry screen, no game data, no Title
            Assert.False(App.RunUntil(() => app.Screen == "AppReload" || app.Screen == "Title" || AppManager.DatabaseManager.ResourcesLoaded, 1.5f));
            Assert.Equal("GenericErrorPopup", AppManager.TransitionManager.CurrentPopUpName);

            Press(popup, 1);
            Assert.True(App.RunUntil(() => Application.LastOpenedURL == CFForcedUpgradeHandler.ForceUpgradeLink), "the button opens the store");
        }
        finally
        {
            app.Server.MinimumClientVersion = null;
        }
        App.OnTitle();
    }

    [Fact]
    public void TheProfileIsSavedToTheCloudAndAConflictIsResolvedByEitherChoice()
    {
        App.OnTitle();
        long first = FenbeLioUsers.CurrentUser.FenbeLioID;
        Assert.Equal(first.ToString(), CloudOwner());
        Assert.False(AppManager.CloudSaveManager.HasConflict);

        // A new install logs in as a new user; the cloud holds the first one's profile
        var app = Reinstalled();
        long second = FenbeLioUsers.CurrentUser.FenbeLioID;
        Assert.NotEqual(first, second);
        Assert.True(App.RunUntil(() => AppManager.CloudSaveManager.HasConflict), "the conflict is found");
        app.Host.Add(typeof(UiTitleManager));
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "CloudConflictPopup" && !AppManager.TransitionManager.LoadInProgress),
            "the Title screen shows the conflict popup");
        var popup = (UiConflictPopup)app.Host.Add(typeof(UiConflictPopup));
        Assert.Equal("MelriLorPlus: " + first, popup.CloudFenbeLioText.text);
        Assert.Equal("MelriLorPlus: " + second, popup.LocalFenbeLioText.text);
        Assert.EndsWith(" " + AppManager.User.Wallet.SoftCurrency.ToString("N0"), popup.LocalSoftCurrencyText.text);

        // This device's profile replaces the cloud's, and the popup closes
        popup.OnLocalChosen();
        popup.BackButton.OutAnimationFinished();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress));
        Assert.False(AppManager.CloudSaveManager.HasConflict);
        Assert.Equal(second.ToString(), CloudOwner());

        // Another install: the cloud's profile is chosen, its user logs in again and the app reloads as it
        app = Reinstalled();
        Assert.True(App.RunUntil(() => AppManager.CloudSaveManager.HasConflict), "the conflict is found");
        AppManager.CloudSaveManager.ShowConflictPopup();
        App.RunUntil(() => !AppManager.TransitionManager.LoadInProgress);
        popup = (UiConflictPopup)app.Host.Add(typeof(UiConflictPopup));
        Assert.Equal("MelriLorPlus: " + second, popup.CloudFenbeLioText.text);
        popup.OnCloudChosen();
        Assert.True(App.RunUntil(() => app.Screen == "AppReload"), "the app reloads");
        app.Host.Add(typeof(RetryInitialisation));
        Assert.True(App.RunUntil(() => app.Screen == "Title"));
        Assert.Equal(second, FenbeLioUsers.CurrentUser.FenbeLioID);
        Assert.Equal(second, AppManager.User.ID);
        Assert.Equal(second, CFOnlineServiceManager.LoadFenbeLioUserFromDisk().FenbeLioID);
        Assert.Equal(second.ToString(), CloudOwner());
    }

    [Fact]
    public void WithNoServerTheOfflinePopupsRetryRunsTheRequestAgain()
    {
        var app = App.OnTitle();
        string gift = app.Server.AddGlobalGift(new Dictionary<string, object> { { "pc", 25L } });
        int premium = AppManager.User.Wallet.PremiumCurrency;
        var handler = new AutoRetryRequestHandler(new ClaimGlobalGiftRequest());
        bool done = false;
        app.Server.Stop();
        try
        {
            AppManager.Instance.StartCoroutine(Run(handler, gift, () => done = true));
            var popup = app.ErrorPopup();
            ErrorContext context = AppManager.AppState.CurrentErrorContext;
            Assert.Equal("ErrorPopup_Offline", context.MessageKey);
            Assert.True(context.ShowNoWifiIcon && context.ShowButton2);
            Assert.True(popup.NoWifiSymbol.activeSelf);

            app.Server.Start(app.Server.Port);
            Press(popup, 1);
            Assert.True(App.RunUntil(() => done), "the retried request ends");
        }
        finally
        {
            if (!app.Server.IsRunning)
            {
                app.Server.Start(app.Server.Port);
            }
        }
        Assert.True(handler.IsSuccessful);
        Assert.Equal(2, handler.Attempts);
        Assert.Equal(premium + 25, AppManager.User.Wallet.PremiumCurrency);
    }

    [Fact]
    public void ARefusedRequestShowsItsCodeOnceOrTheCallersPopupWhoseRetryAndCancelAreKept()
    {
        var app = App.OnTitle();

        // As configured by default a refused request is not retried: the message popup shows the server's code
        var handler = new AutoRetryRequestHandler(new ClaimGlobalGiftRequest());
        bool done = false;
        AppManager.Instance.StartCoroutine(Run(handler, "app:0", () => done = true));
        var popup = app.ErrorPopup();
        Assert.Equal("Something went wrong talking to the server.", popup.DescriptionText.GetComponent<Text>().text);
        Assert.False(popup.Button02.activeSelf);
        Assert.Equal("Code: " + (int)MelriLor.FenbeLio.Error.InvalidRequest, popup.ErrorCodeText.text);
        Press(popup, 1);
        Assert.True(App.RunUntil(() => done));
        Assert.Equal(1, handler.Attempts);
        Assert.False(handler.IsSuccessful || handler.WasCancelled);

        // The caller's popup when it retries refused requests: Retry runs it again, Cancel gives up
        handler = new AutoRetryRequestHandler(new ClaimGlobalGiftRequest());
        ErrorContext own = ErrorContext.CreateRetryError("Inbox_ClaimFailed", null, null, "The gift could not be claimed");
        handler.Configure(retryOnClientError: true, errorContext: own);
        done = false;
        AppManager.Instance.StartCoroutine(Run(handler, "app:0", () => done = true));
        Press(app.ErrorPopup(), 1);
        App.RunUntil(() => handler.Attempts == 2);
        popup = app.ErrorPopup();
        Assert.Same(own, AppManager.AppState.CurrentErrorContext);
        Assert.Equal("Code: " + (int)MelriLor.FenbeLio.Error.InvalidRequest, popup.ErrorCodeText.text);
        Press(popup, 2);
        Assert.True(App.RunUntil(() => done));
        Assert.Equal(2, handler.Attempts);
        Assert.True(handler.WasCancelled);
    }

    [Fact]
    public void TheFenbeLioUserIsUpgradedWithFacebookAndRestoredOnANewInstall()
    {
        App.OnTitle();
        long owner = FenbeLioUsers.CurrentUser.FenbeLioID;
        AppManager.FacebookManager.LogInForUpgrade();
        Assert.True(App.RunUntil(() => !AppManager.FacebookManager.UserIsAnonymous()), "the user is upgraded");
        Assert.NotNull(FenbeLioUsers.CurrentUser.GetAuthService("facebook"));

        var app = Reinstalled();
        Assert.True(AppManager.FacebookManager.UserIsAnonymous());
        Assert.NotEqual(owner, FenbeLioUsers.CurrentUser.FenbeLioID);
        bool restored = false;
        AppManager.FacebookManager.RestoreCallback += () => restored = true;
        AppManager.FacebookManager.LogInForRestoreProfile();
        Assert.True(App.RunUntil(() => restored), "the profile is restored");
        Assert.Equal(owner, FenbeLioUsers.CurrentUser.FenbeLioID);
        Assert.Equal(owner, AppManager.User.ID);
        Assert.Equal(owner, CFOnlineServiceManager.LoadFenbeLioUserFromDisk().FenbeLioID);

        // The device goes on as a new anonymous user, whose profile the cloud keeps
        Reinstalled();
        Assert.True(App.RunUntil(() => AppManager.CloudSaveManager.HasConflict));
        AppManager.CloudSaveManager.ChooseProfile(AppManager.CloudSaveManager.LocalProfile);
        AppManager.CloudSaveManager.ClearCachedProfiles();
    }

    [Fact]
    public void TheGamesLimitRefreshTakesInTheServersCount()
    {
        var app = App.OnTitle();
        MultiplayerManager multiplayer = AppManager.MultiplayerManager;
        int eventId = multiplayer.CurrentTournament.ID;
        var refresh = new RefreshGamesLimitRequest();
        App.Complete(refresh.Run(eventId));
        Assert.True(refresh.IsSuccessful);
        Assert.Equal(10, multiplayer.GamesLimit);
        int played = multiplayer.GamesPlayed;

        // A tournament game reaches the server by another way; the refresh brings its count
        app.Server.Handle("POST", "/cf/tournament/result", "{\"event\":" + eventId + ",\"points\":3}", null, FenbeLioUsers.CurrentUser.SessionID);
        refresh = new RefreshGamesLimitRequest();
        App.Complete(refresh.Run(eventId));
        Assert.Equal(played + 1, multiplayer.GamesPlayed);

        // No tournament: nothing is asked
        refresh = new RefreshGamesLimitRequest();
        App.Complete(refresh.Run(-1));
        Assert.False(refresh.IsSuccessful);
    }
}
