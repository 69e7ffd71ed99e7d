using System;
using System.Collections.Generic;
using System.Linq;
using CF.Online;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The QA and debug menus and the QA requests.</summary>
public class QATests
{
    private static QADebugService QAService
    {
        get { return AppManager.OnlineServiceManager.GetCFService<QADebugService>(); }
    }

    // The QA debug popup as its scene holds it: the screen, its status line and blocker, and the wallet page
    // with a row for each currency, whose input and mode dropdown call the row as the prefab wires them
    private static QAScreenManager OpenQAScreen(App app, out DebugWalletMenu wallet)
    {
        AppManager.TransitionManager.ShowPopup("QADebugMenu");
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "QADebugMenu" && !AppManager.TransitionManager.LoadInProgress));
        var root = new GameObject("QADebugMenu");
        root.SetActive(false);
        var screen = root.AddComponent<QAScreenManager>();
        screen.StatusText = new GameObject("Status").AddComponent<Text>();
        screen.StatusText.transform.SetParent(root.transform, false);
        screen.ServerCommsBlocker = new GameObject("Blocker");
        screen.ServerCommsBlocker.transform.SetParent(root.transform, false);
        var page = new GameObject("Wallet");
        page.transform.SetParent(root.transform, false);
        wallet = page.AddComponent<DebugWalletMenu>();
        foreach (DebugWalletRow.Currencies currency in Enum.GetValues(typeof(DebugWalletRow.Currencies)))
        {
            var row = (DebugWalletRow)app.Host.Add(typeof(DebugWalletRow));
            row.Currency = currency;
            row.ModeDropdown.AddOptions(new List<string> { "Keep", "Set", "Add", "Subtract" });
            row.ModeDropdown.onValueChanged.AddListener(row.OnDropdownChanged);
            row.InputField.onValueChanged.AddListener(text => row.OnInputChanged());
            row.transform.SetParent(page.transform, false);
        }
        root.SetActive(true);
        TestScene.Frames(1);
        return screen;
    }

    private static DebugWalletRow Row(DebugWalletMenu menu, DebugWalletRow.Currencies currency)
    {
        return menu.GetComponentsInChildren<DebugWalletRow>().Single(r => r.Currency == currency);
    }

    // The user's wallet as the server holds it, by wallet key
    private static Dictionary<string, object> WalletData()
    {
        CFWallet wallet = AppManager.User.Wallet;
        var data = new Dictionary<string, object>
        {
            { "pc", wallet.PremiumCurrency }, { "sc", wallet.SoftCurrency }, { "tp", wallet.TrainingPoints }, { "rp", wallet.RecruitPoints },
            { "gt1", wallet.GetCurrency(CurrencyType.PremiumScoutTokens) }, { "ntt", wallet.GetCurrency(CurrencyType.NewTalentTokens) }
        };
        for (int i = 0; i < CFWallet.NumPepTalks; i++)
        {
            data["pt" + i] = wallet.PepTalks(i);
        }
        return data;
    }

    private static void UpdateUser(long id, Dictionary<string, object> data)
    {
        var request = new QADebugRequest();
        App.Complete(request.Run(id, false, data));
        Assert.True(request.IsSuccessful);
    }

    [Fact]
    public void TheDebugMenuOpensOverTheScreenAndItsEntriesRunTheirActions()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        var menu = (MenuDebugMenu)app.Host.Add(typeof(MenuDebugMenu));
        menu.ObjectsToHideWhenFirstClicked = new[] { new GameObject("QAButton") };
        menu.OnlineServiceDebugButton.targetGraphic = menu.OnlineServiceDebugButton.gameObject.AddComponent<Image>();
        TestScene.Frames(1);
        Assert.False(menu.gameObject.activeSelf, "the menu waits hidden");
        Assert.Equal("DontDestroyOnLoad", menu.gameObject.scene.name);

        menu.ShowDebugScreen();
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "QADebugMenu" && !AppManager.TransitionManager.LoadInProgress));
        Assert.Equal("Title", app.Screen);
        AppManager.TransitionManager.BackPressed();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress));

        menu.HideDebugButton();
        Assert.True(menu.DebugButtonHidden);
        Assert.False(menu.ObjectsToHideWhenFirstClicked[0].activeSelf);
        menu.HideDebugButton();
        Assert.True(menu.ObjectsToHideWhenFirstClicked[0].activeSelf);
        menu.ToggleServiceDiags();
        Assert.True(menu.DisplayServiceDiags);
        Assert.Equal(new Color(0.2f, 0.7f, 0.2f, 0.57f), menu.OnlineServiceDebugButton.targetGraphic.color);

        // The match scene hides the menu's canvas, the other screens show it
        AppManager.TransitionManager.ChangeToScreen("Campus");
        Assert.True(App.RunUntil(() => app.Screen == "Campus" && !AppManager.TransitionManager.LoadInProgress));
        Assert.True(menu.Canvas.activeSelf);

        // A quick match against the daily bracket's team of the menu's setting, from the menu on show
        menu.gameObject.SetActive(true);
        menu.QuickMatchOpponent = 2;
        menu.StartQuickMatch();
        Assert.True(App.RunUntil(() => app.Screen == "Match" && !AppManager.TransitionManager.LoadInProgress), "the quick match starts");
        Assert.Equal(MatchType.Knockout, AppManager.CurrentMatchMeta.MatchType);
        Assert.False(menu.Canvas.activeSelf);
        UnityEngine.Object.Destroy(menu.gameObject);
    }

    [Fact]
    public void TheWalletMenuSetsAddsAndTakesEachCurrencyAndTheHudShowsTheNewValues()
    {
        var app = App.OnTitle();
        var before = WalletData();
        try
        {
            var screen = OpenQAScreen(app, out DebugWalletMenu wallet);
            var premium = Row(wallet, DebugWalletRow.Currencies.Premium);
            Assert.Equal(AppManager.User.Wallet.PremiumCurrency, premium.CurrentValue);

            // Nothing changed: nothing is sent
            wallet.UploadWallet();
            Assert.Equal("No Changes to Upload", screen.StatusText.text);

            int value = 1000;
            foreach (var row in wallet.GetComponentsInChildren<DebugWalletRow>())
            {
                row.InputField.text = (value++).ToString();
                row.ModeDropdown.value = 1;
            }
            var soft = Row(wallet, DebugWalletRow.Currencies.Soft);
            soft.ModeDropdown.value = 2;
            Assert.Equal(soft.CurrentValue + 1001, soft.NewValue);
            var training = Row(wallet, DebugWalletRow.Currencies.TrainingPoints);
            training.InputField.text = (training.CurrentValue + 5).ToString();
            training.ModeDropdown.value = 3;
            Assert.Equal(0, training.NewValue);
            var pepTalk = Row(wallet, DebugWalletRow.Currencies.PepTalk_0);
            Assert.Equal(3, pepTalk.NewValue);
            int softValue = soft.NewValue;

            wallet.UploadWallet();
            Assert.True(App.RunUntil(() => screen.StatusText.text == "Changes uploaded"), "the wallet is sent; " + screen.StatusText.text);
            CFWallet now = AppManager.User.Wallet;
            Assert.Equal(1000, now.PremiumCurrency);
            Assert.Equal(softValue, now.SoftCurrency);
            Assert.Equal(0, now.TrainingPoints);
            Assert.Equal(1003, now.RecruitPoints);
            Assert.Equal(1004, now.GetCurrency(CurrencyType.PremiumScoutTokens));
            Assert.Equal(1005, now.GetCurrency(CurrencyType.NewTalentTokens));
            Assert.Equal(3, now.PepTalks(0));
            // The rows start again from the new values, and the HUD shows them
            Assert.Equal(1000, premium.CurrentValue);
            Assert.Equal(0, premium.ModifyMode);
            Assert.Equal(string.Empty, premium.InputField.text);
            TestScene.Frames(2);
            var top = AppManager.HUD.TopFramePopulator;
            Assert.Equal(1000.ToString("N0"), top.PremiumCurrencyText.text);
            Assert.Equal(softValue.ToString("N0"), top.SoftCurrencyText.text);
            Assert.Equal("0", top.TrainingPointsText.text);
            Assert.Equal(1003.ToString("N0"), top.RecruitPointsText.text);
        }
        finally
        {
            UpdateUser(AppManager.User.ID, new Dictionary<string, object> { { "wallet", before } });
        }
    }

    [Fact]
    public void TheModeDropdownShowsItsDefaultColourOnlyOnKeep()
    {
        var app = App.OnTitle();
        var row = (DebugWalletRow)app.Host.Add(typeof(DebugWalletRow));
        row.ModeDropdown.AddOptions(new List<string> { "Keep", "Set" });
        row.ModeDropdown.captionText = new GameObject("Caption").AddComponent<Text>();
        var colour = row.ModeDropdown.gameObject.AddComponent<SetDropdownDefaultColor>();
        colour.DefaultColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        row.ModeDropdown.onValueChanged.AddListener(colour.OnValueChanged);
        row.ModeDropdown.value = 1;
        Assert.Equal(Color.white, row.ModeDropdown.captionText.color);
        row.ModeDropdown.value = 0;
        Assert.Equal(colour.DefaultColor, row.ModeDropdown.captionText.color);
    }

    [Fact]
    public void TheUiLogListsTheLogLinesNewestFirstFilteredByKindWithTheirStackTraces()
    {
        var app = App.OnTitle();
        var logger = MelriLor.Core.Singleton<DebugUILogger>.Instance;
        var row = (DebugUILogRow)app.Host.Add(typeof(DebugUILogRow));
        logger.RowTemplate = row.gameObject;
        logger.Content = new GameObject("Content", typeof(RectTransform)).transform;
        row.gameObject.SetActive(false);
        try
        {
            logger.Clear();
            Debug.Log("QA first line");
            Debug.LogWarning("QA warning line");
            Debug.LogError("QA error line");
            TestScene.Frames(2);
            var rows = logger.Content.GetComponentsInChildren<DebugUILogRow>(true).Where(r => r.Shown).ToList();
            Assert.Equal(new[] { "QA error line", "QA warning line", "QA first line" }, rows.Take(3).Select(r => r.Text.text));

            logger.SetShowWarnings(false);
            TestScene.Frames(2);
            Assert.DoesNotContain("QA warning line", logger.Content.GetComponentsInChildren<DebugUILogRow>(true).Where(r => r.Shown).Select(r => r.Text.text));
            var errorRow = logger.Content.GetComponentsInChildren<DebugUILogRow>(true).First(r => r.Shown && r.Text.text == "QA error line");
            errorRow.ShowStackTrace(true);
            Assert.Equal(logger.Entries.Single(e => e.LogMessage == "QA error line").StackTrace, errorRow.StackTrace.text);
            errorRow.ClearStackTrace(true);
            Assert.Equal(string.Empty, errorRow.StackTrace.text);
        }
        finally
        {
            UnityEngine.Object.Destroy(logger.gameObject);
        }
    }

    [Fact]
    public void CustomerSupportLoginKeepsTheTypedIdAndLoadsAppStartButNotWithoutOne()
    {
        var app = App.OnTitle();
        var login = (QACustomerSupportLogin)app.Host.Add(typeof(QACustomerSupportLogin));
        try
        {
            QACustomerSupportLogin.AuthId = null;
            login.OnLoginPressed();
            Assert.Null(QACustomerSupportLogin.AuthId);
            Assert.Equal("Title", SceneManager.GetActiveScene().name);

            login.UserIdInput.text = AppManager.User.ID.ToString();
            login.OnLoginPressed();
            Assert.Equal(AppManager.User.ID.ToString(), QACustomerSupportLogin.AuthId);
            Assert.Equal("AppStart", SceneManager.GetActiveScene().name);
        }
        finally
        {
            QACustomerSupportLogin.AuthId = null;
            App.OnTitle();
        }
    }

    [Fact]
    public void QARequestsReadAndChangeAnotherUserAndAnAlliancesStateOnTheServerAndTheAnswerIsKept()
    {
        var app = App.OnTitle();
        var source = new AllianceTests.OtherTeam(app, "QASOURCE" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant());
        var target = new AllianceTests.OtherTeam(app, "QATARGET");

        // A user read by id and by team name, then changed
        var read = new QADebugRequest();
        App.Complete(read.Run(source.Id, false));
        Assert.True(read.IsSuccessful);
        Assert.Equal(source.Id, Convert.ToInt64(QAService.LastResponse["user_id"]));
        UpdateUser(source.Id, new Dictionary<string, object> { { "wallet", new Dictionary<string, object> { { "pc", 4321 } } }, { "trophies", new List<object> { 3L, 2L } } });
        Assert.Equal(4321L, Convert.ToInt64(((IDictionary<string, object>)QAService.LastResponse["qa_wallet"])["pc"]));
        var playHub = new QAPlayHubData();
        playHub.LoadFromData(QAService.LastResponse);
        Assert.Equal(2, playHub.CurrentCampaignNode);
        Assert.Equal(3, playHub.GetCampaignScore(0));
        App.Complete(read.Run(source.Name, false));
        Assert.True(read.IsSuccessful);
        Assert.Equal(source.Id, Convert.ToInt64(QAService.LastResponse["user_id"]));

        // An unknown user is refused
        var unknown = new QADebugRequest();
        App.Complete(unknown.Run(999999999L, false));
        Assert.False(unknown.IsSuccessful);

        // Copy: the target plays the source's game
        var copy = new QACopyUserRequest();
        App.Complete(copy.Run(target.Id, target.Id));
        Assert.False(copy.IsSuccessful, "a user is not copied onto itself");
        App.Complete(copy.Run(target.Id, source.Id));
        Assert.True(copy.IsSuccessful);
        Assert.Equal(source.Name, QAService.LastResponse["team_name"]);
        Assert.Equal(4321L, Convert.ToInt64(((IDictionary<string, object>)QAService.LastResponse["qa_wallet"])["pc"]));

        // Reward records of a user since a time
        string gift = app.Server.AddGlobalGift(new Dictionary<string, object> { { "sc", 25L } });
        target.Post("/cf/inbox/claim_global_gift", new Dictionary<string, object> { { "guid", gift } });
        var rewards = new QADebugRewardsRequest();
        App.Complete(rewards.Run(new Dictionary<string, object> { { "user_id", target.Id }, { "since", 0L } }));
        Assert.True(rewards.IsSuccessful);
        var records = ((IList<object>)QAService.LastResponse["records"]).Cast<IDictionary<string, object>>().ToList();
        Assert.Contains(records, r => Convert.ToInt64(r.ContainsKey("sc") ? r["sc"] : 0L) == 25L);

        // An alliance synced, and its treasury's wins set
        int alliance = source.CreateAlliance("QA" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant(), AllianceType.Open);
        var sync = new QASyncAllianceRequest();
        App.Complete(sync.Run(alliance));
        Assert.True(sync.IsSuccessful);
        Assert.Equal(alliance, Convert.ToInt32(((IDictionary<string, object>)QAService.LastResponse["selected_alliance"])["id"]));
        var treasury = new QADebugAllianceTreasuryRequest();
        App.Complete(treasury.Run(new Dictionary<string, object> { { "alliance_id", alliance }, { "wins", 7 } }));
        Assert.True(treasury.IsSuccessful);
        Assert.Contains("7", MiniJSON.Json.Serialize(QAService.LastResponse));
        var settings = new QADebugGetAllianceTreasuryDetailsRequest();
        App.Complete(settings.Run());
        Assert.True(settings.IsSuccessful);
        Assert.True(((IDictionary<string, object>)QAService.LastResponse["settings"]).ContainsKey("wins_per_level"));
        var noAlliance = new QASyncAllianceRequest();
        App.Complete(noAlliance.Run(-5));
        Assert.False(noAlliance.IsSuccessful);
    }

    [Fact]
    public void TheCustomerSupportLoginStartsTheGameAgainAsTheUserWithTheTypedId()
    {
        var app = App.OnTitle();
        long own = AppManager.User.ID;
        var other = new AllianceTests.OtherTeam(app, "SUPPORTED");
        other.Post("/cf/qa/update_user", new Dictionary<string, object> { { "user_id", other.Id }, { "data", new Dictionary<string, object> { { "wallet", new Dictionary<string, object> { { "tp", 4321L } } } } } });
        var login = (QACustomerSupportLogin)app.Host.Add(typeof(QACustomerSupportLogin));
        try
        {
            login.UserIdInput.text = other.Id.ToString();
            login.OnLoginPressed();
            Assert.True(App.RunUntil(() => AppManager.User.ID == other.Id && SceneManager.GetActiveScene().name == "Title" && app.Screen == "Title"), "the game starts again as that user");
            Assert.Equal("SUPPORTED", AppManager.User.Name);
            Assert.Equal(4321, AppManager.User.Wallet.TrainingPoints);
            Assert.Equal("SUPPORTED", AppManager.HUD.TopFramePopulator.TeamNameText.text);
            Assert.Equal("4,321", AppManager.HUD.TopFramePopulator.TrainingPointsText.text);
            Assert.Equal(own, CFOnlineServiceManager.LoadFenbeLioUserFromDisk().FenbeLioID);
        }
        finally
        {
            QACustomerSupportLogin.AuthId = null;
        }
    }
}
