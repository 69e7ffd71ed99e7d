using System.Collections.Generic;
using System.Linq;
using CF.Online;
using MelriLor.FenbeLio.Services;
using MelriLor.FenbeLio.Services.PollServiceModel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The inbox, tips, polls, achievements, records and level up.</summary>
public class InboxTests
{
    #region Job 1: the inbox
    [Fact]
    public void TheInboxListsTheUsersAndAlliancesMessagesPinnedFirstAndATapMarksThemReadOrClaimsAGiftOnce()
    {
        var app = AllianceTests.OnTitleOutOfAlliances();
        var mate = new AllianceTests.OtherTeam(app, "INBOXMATE");
        int allianceId = mate.CreateAlliance(AllianceTests.NewName(), AllianceType.Open);
        App.JoinAlliance(allianceId);
        try
        {
            app.Server.AddAppMessage((int)CFInboxMessageType.Pinned, Content("inbox1617 pinned", "PlayHub"), 3600);
            mate.Post("/inbox/v1.1/send_message/user", new Dictionary<string, object>
            {
                { "user_id", AppManager.User.ID }, { "type", 0 }, { "content", Content("inbox1617 from a mate") }, { "expiry_mins", 60 }
            });
            app.Server.SendAllianceMessage(allianceId, (int)CFInboxMessageType.AllianceReward, Content("inbox1617 alliance news"));
            var giftContent = Content("inbox1617 gift");
            giftContent["pc"] = 25L;
            app.Server.AddGlobalGift(giftContent);
            RefreshInbox();

            UiInboxManager inbox = OpenInbox(app);
            Assert.True(inbox.PinnedMessageNode.activeSelf);
            Assert.Equal("INBOX1617 PINNED", inbox.PinnedMessagePopulator.TitleText.text);
            Assert.Equal("GO", inbox.PinnedMessagePopulator.ButtonTextRegular.text);
            Assert.False(inbox.NoMessages.activeSelf);
            Dictionary<string, UiInboxMessagePopulator> shown = Shown(inbox);
            Assert.Contains("INBOX1617 FROM A MATE", shown.Keys);
            Assert.Contains("INBOX1617 ALLIANCE NEWS", shown.Keys);
            Assert.DoesNotContain("INBOX1617 PINNED", shown.Keys);
            Assert.Matches(@"^inbox1617 body\n \+<.*gold1/>25$", shown["INBOX1617 GIFT"].BodyText.text);
            Assert.True(shown["INBOX1617 GIFT"].ClaimButton.activeSelf);

            // Opening the user's and the alliance's messages marks them read on the server
            var received = Record(app);
            Tap(inbox, "INBOX1617 FROM A MATE");
            Tap(inbox, "INBOX1617 ALLIANCE NEWS");
            Assert.Contains("/inbox/v1.1/set_read/user", received);
            Assert.Contains("/inbox/v1.1/set_read/alliance", received);

            // The gift is granted once, however fast the taps come
            int premium = AppManager.User.Wallet.PremiumCurrency;
            Shown(inbox)["INBOX1617 GIFT"].OnClaimButtonPressed();
            Tap(inbox, "INBOX1617 GIFT");
            Assert.Equal(premium + 25, AppManager.User.Wallet.PremiumCurrency);
            Assert.Single(received, "/cf/inbox/claim_global_gift");

            // The server's inbox, fetched again, holds them read
            RefreshInbox();
            List<string> titles = AppManager.InboxManager.GetInboxMessages().Select(m => m.Data.ContainsKey("title") ? m.Data["title"] as string : null).ToList();
            Assert.Contains("inbox1617 pinned", titles);
            Assert.DoesNotContain("inbox1617 gift", titles);
            Assert.DoesNotContain("inbox1617 from a mate", titles);
            Assert.DoesNotContain("inbox1617 alliance news", titles);

            // A message sent to last a day is still there hours later
            var messaging = AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.Deprecated.V1_1.MessagingService>();
            App.Complete(messaging.SendUserMessage(AppManager.User.ID, Content("inbox1617 for a day"), 0, 1).Wait());
            app.Server.AdvanceTime(System.TimeSpan.FromHours(2));
            RefreshInbox();
            Assert.Contains(AppManager.InboxManager.GetInboxMessages(), m => m.Data.ContainsKey("title") && (string)m.Data["title"] == "inbox1617 for a day");
        }
        finally
        {
            app.Server.Received = null;
            App.Complete(new LeaveAllianceRequest().Run());
        }
    }
    #endregion Job 1: the inbox

    #region Job 2: tips and the inbox's tab
    [Fact]
    public void TheThirdMatchsTipArrivesInTheInboxTabWithoutATimerAndStaysSeenAfterARestart()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        TrackingStorage storage = AppManager.TrackingManager.Storage;
        int matchesFinished = storage.GetInt("a:nmf", 0);
        var received = Record(app);
        try
        {
            // The end of the user's third match sends the mentor's tip
            storage.SetInt("a:nmf", 2);
            MatchScene.Forfeit(app, MatchScene.Open(app, 0));
            Assert.True(App.RunUntil(() => received.Contains("/cf/inbox/send_tip")), "the match's end sent its tip");
            RefreshInbox();
            string tipText = AppManager.DatabaseManager.LanguageDatabase.Translate("LoadingHint_1");
            Assert.Contains(Tips(), m => !m.IsSeen && (string)m.Data["text"] == "LoadingHint_1");
            Assert.True(AppManager.InboxManager.NewMessageCount > 0);

            UiInboxManager inbox = OpenInbox(app);
            var tabs = (UiInboxSettingsManager)app.Host.Add(typeof(UiInboxSettingsManager));
            tabs.Inbox = inbox.gameObject;
            tabs.OnSettingsTabPressed();
            Assert.False(inbox.gameObject.activeSelf);
            Assert.True(tabs.Settings.activeSelf && tabs.OptionsTab.Selected && !tabs.InboxTab.Selected);
            tabs.OnInboxTabPressed();
            Assert.True(inbox.gameObject.activeSelf && tabs.InboxTab.Selected && !tabs.Settings.activeSelf);

            UiInboxMessagePopulator tip = inbox.Content.GetComponentsInChildren<UiInboxMessagePopulator>().First(p => p.BodyText.text == tipText);
            TestScene.Frames(2);
            Assert.False(tip.TimerContainer.activeSelf);
            Assert.True(tip.InboxImages[1].activeSelf && !tip.InboxImages[0].activeSelf, "the mentor gives the tip");
            Assert.Equal(0, AppManager.InboxManager.NewMessageCount);

            App.OnTitle();
            RefreshInbox();
            Assert.Contains(Tips(), m => (string)m.Data["text"] == "LoadingHint_1");
            Assert.All(Tips(), m => Assert.True(m.IsSeen));
        }
        finally
        {
            app.Server.Received = null;
            AppManager.TrackingManager.Storage.SetInt("a:nmf", matchesFinished + 1);
        }
    }

    private static List<CFMessage> Tips()
    {
        return AppManager.InboxManager.GetInboxMessages().Where(m => m.MessageType == CFInboxMessageType.InboxTip).ToList();
    }
    #endregion Job 2: tips and the inbox's tab

    #region Job 3: polls
    [Fact]
    public void TheOpenPollIsListedAnsweredOnceAndItsResultComesBack()
    {
        var app = App.OnTitle();
        int eventId = app.Server.StartPoll("inbox1617 poll", 3600, new[]
        {
            new KeyValuePair<string, IEnumerable<string>>("Favourite play", new[] { "Run", "Pass" }),
            new KeyValuePair<string, IEnumerable<string>>("Best coach", new[] { "Mentor", "Advisor", "Scout" })
        });
        var polls = AppManager.OnlineServiceManager.GetFenbeLioService<PollService>();

        PollAndEvent open = Run(polls.GetAll()).Single(p => p.Event.Id == eventId);
        Assert.Equal("inbox1617 poll", open.Poll.Name);
        Assert.Equal(new[] { "Favourite play", "Best coach" }, open.Poll.Questions.Select(q => q.Name));
        Assert.Equal(new[] { "Mentor", "Advisor", "Scout" }, open.Poll.Questions[1].Responses);
        Assert.Null(open.Poll.CompletionDate);
        Assert.True(open.Event.EndTime > open.Event.StartTime);

        // Another team answers too
        new AllianceTests.OtherTeam(app, "POLLSTER").Post("/poll/v1.2/user/vote", new Dictionary<string, object>
        {
            { "event_id", eventId }, { "response", new Dictionary<string, object> { { "Favourite play", 1 }, { "Best coach", 2 } } }
        });

        var answer = new Dictionary<string, int> { { "Favourite play", 1 }, { "Best coach", 0 } };
        var vote = polls.Vote(eventId, answer);
        Assert.All(Run(vote), q => Assert.All(q.Results, r => Assert.Equal(0, r)));
        Assert.True(vote.IsSuccessful);
        var again = polls.Vote(eventId, new Dictionary<string, int> { { "Favourite play", 0 }, { "Best coach", 1 } });
        Assert.Empty(Run(again));
        Assert.False(again.IsSuccessful, "a poll is answered once");

        // Two polls' results asked for at once each come back alone
        int otherId = app.Server.StartPoll("inbox1617 other poll", 3600, new[] { new KeyValuePair<string, IEnumerable<string>>("Mascot", new[] { "Bear", "Hawk" }) });
        var first = polls.GetResult(eventId);
        List<QuestionAndResult> other = Run(polls.GetResult(otherId));
        List<QuestionAndResult> results = Run(first);
        Assert.Single(other);
        Assert.Equal(2, results.Count);
        Assert.Equal(new[] { 0, 2 }, results[0].Results);
        Assert.Equal(new[] { 1, 0, 1 }, results[1].Results);
        List<QuestionAndResult> mine = Run(polls.GetUserResponse(eventId));
        Assert.Equal(new[] { 0, 1 }, mine[0].Results);
        Assert.Equal(new[] { 1, 0, 0 }, mine[1].Results);
        Assert.NotNull(Run(polls.GetAll()).Single(p => p.Event.Id == eventId).Poll.CompletionDate);
    }

    private static T Run<T>(AsyncOperation<T> operation)
    {
        App.Complete(operation.Wait());
        return operation.Data;
    }
    #endregion Job 3: polls

    #region Job 4: achievements
    [Fact]
    public void AnAchievementsTierReachedByPlayingIsCollectedOnceFromItsTabAndTheTabIsRemembered()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        AchievementManager achievements = AppManager.AchievementManager;
        achievements.RecordAthleteCollection();
        UserAchievement tutorial = achievements.GetAchievement(1);
        UserAchievement collection = achievements.GetAchievement(4);
        Assert.Equal(AchievementTierState.AwaitingCollection, tutorial.CurrentState);
        Assert.Equal(AchievementTierState.InProgress, collection.CurrentState);
        Assert.Equal(AppManager.User.AthleteCollection.Count, (int)collection.CurrentProgress);

        // The popup opens on the records tab and shows that a reward waits on the other
        var popup = AllianceTests.Popup<UiRecordsAchievementsManager>(app, "RecordsAchievementsPopup");
        Assert.True(popup.Records.activeSelf && !popup.Achievements.activeSelf && popup.RecordsTab.Selected);
        Assert.True(popup.DefaultAchievementNotification.gameObject.activeSelf);
        popup.OnAchievementsTabPressed();
        Assert.True(popup.Achievements.activeSelf && !popup.Records.activeSelf && popup.AchievementsTab.Selected);
        UiAchievementScreenManager screen = AchievementList(app, popup.Achievements.transform);

        List<UiAchievementPopulator> rows = screen.ParentObject.GetComponentsInChildren<UiAchievementPopulator>().ToList();
        Assert.Equal(6, rows.Count);
        Assert.Same(tutorial, rows[0].Achievement);
        UiAchievementPopulator collectionRow = rows.Single(r => r.Achievement == collection);
        var progress = (Text)Field(Field(collectionRow, "InProgress"), "ProgressText");
        Assert.Equal(string.Format("{0} / 20", AppManager.User.AthleteCollection.Count), progress.text);

        // Collecting the reward: the server grants the tier's premium currency, once
        var received = Record(app);
        try
        {
            int premium = AppManager.User.Wallet.PremiumCurrency;
            rows[0].OnCollectButtonPressed();
            Assert.True(App.RunUntil(() => tutorial.IsComplete), "the tier was collected");
            Assert.Equal(premium + 10, AppManager.User.Wallet.PremiumCurrency);
            rows[0].Refresh(); // the collect animation's end
            Assert.True(((GameObject)Field(rows[0], "CompleteParent")).activeSelf);
            rows[0].OnCollectButtonPressed();
            TestScene.Frames(10);
            Assert.Single(received, "/cf/achievement/complete");
            Assert.Equal(premium + 10, AppManager.User.Wallet.PremiumCurrency);
            Assert.Equal(AchievementTierState.Complete, tutorial.CurrentState);
        }
        finally
        {
            app.Server.Received = null;
        }

        // The popup opens on the tab it was left on
        Object.Destroy(popup.gameObject);
        TestScene.Frames(1);
        popup = (UiRecordsAchievementsManager)app.Host.Add(typeof(UiRecordsAchievementsManager));
        Assert.True(popup.Achievements.activeSelf && !popup.Records.activeSelf);
    }

    // The achievements tab's list, as its prefab holds it: a row's prefab and the list's parent
    private static UiAchievementScreenManager AchievementList(App app, Transform tab)
    {
        var row = AllianceTests.Prefab<UiAchievementPopulator>(app);
        row.gameObject.SetActive(false);
        var go = new GameObject("AchievementScreen", typeof(RectTransform));
        go.SetActive(false);
        go.transform.SetParent(tab, false);
        var screen = go.AddComponent<UiAchievementScreenManager>();
        screen.AchievementContainerPrefab = row.gameObject;
        screen.ParentObject = TestScene.UiObject("List", go.transform).transform;
        go.SetActive(true);
        return screen;
    }

    private static object Field(object target, string name)
    {
        return StoreTests.Field(target, name);
    }
    #endregion Job 4: achievements

    #region Job 6: level up
    [Fact]
    public void ALevelUpPopupShowsTheTrainedAthletesNewLevelAndTheStatsItGained()
    {
        var app = App.OnTitle();
        int trainingPoints = AppManager.User.Wallet.TrainingPoints;
        SetTrainingPoints(app, 5000);
        try
        {
            AthleteCollection collection = AppManager.User.AthleteCollection;
            AthleteInstance athlete = Enumerable.Range(0, collection.Count).Select(collection.GetAthlete).First(a => !a.IsLegend && a.Level % 10 != 0);
            var training = new AutoRetryRequestHandler(new AthleteTrainingRequest());
            App.Complete(training.Run(athlete.Definition.Id));
            var service = AppManager.OnlineServiceManager.GetCFService<AthleteTrainingService>();
            Assert.True(training.IsSuccessful && service.HasNewLevelUp);
            Assert.Equal(service.OldLevel + 1, athlete.Level);

            var card = (UiAthleteCardPopulator)app.Host.Add(typeof(UiAthleteCardPopulator));
            card.AthleteInstance = athlete;
            // The popup of the athlete selection screen, which lists the athletes of the trained one's position
            var popup = (UiLevelUpPopupManager)app.Host.Add(typeof(UiLevelUpPopupManager));
            popup.gameObject.SetActive(false);
            popup.AthleteSelectionManager = (UiAthleteSelectionManager)app.Host.Add(typeof(UiAthleteSelectionManager));
            TestScene.SetField(popup.AthleteSelectionManager.AthleteListParent, "m_populator", popup.AthleteSelectionManager);
            AppManager.AppState.SelectedAthlete = athlete;
            TestScene.Frames(1);
            popup.LaunchPopup(card, service.OldLevel);
            Assert.True(popup.gameObject.activeSelf);
            Assert.EndsWith("LEVEL " + athlete.Level, popup.LevelText.text);
            Assert.Equal(athlete.ShortPass.ToString(), popup.SPCurrentText.text);
            Assert.Equal(athlete.GetStatForLevel(AthleteStyle.ShortPass, service.OldLevel).ToString(), popup.SPOldText.text);
            Assert.Equal("+" + (athlete.InsideRun - athlete.GetStatForLevel(AthleteStyle.InsideRun, service.OldLevel)), popup.IRDifferenceText.text);
            Assert.True(athlete.InsideRun > athlete.GetStatForLevel(AthleteStyle.InsideRun, service.OldLevel));

            popup.ClosePopup();
            Assert.False(popup.gameObject.activeSelf);
        }
        finally
        {
            SetTrainingPoints(app, trainingPoints);
        }
    }

    private static void SetTrainingPoints(App app, int trainingPoints)
    {
        AllianceTests.OtherTeam.Qa(app, "/cf/qa/update_user", new Dictionary<string, object>
        {
            { "user_id", AppManager.User.ID }, { "data", new Dictionary<string, object> { { "wallet", new Dictionary<string, object> { { "tp", (long)trainingPoints } } } } }
        });
    }
    #endregion Job 6: level up

    #region Helpers
    private static Dictionary<string, object> Content(string title, string deeplink = null)
    {
        var content = new Dictionary<string, object> { { "title", title }, { "text", "inbox1617 body" }, { "character", "Mentor" } };
        if (deeplink != null)
        {
            content["deeplink"] = deeplink;
        }
        return content;
    }

    // The messages fetched from the platform again, as when the inbox's are older than a minute (once a fetch
    // already running has ended)
    private static void RefreshInbox()
    {
        bool pending = false;
        bool fetched = false;
        Assert.True(App.RunUntil(() =>
        {
            if (!pending)
            {
                pending = true;
                AppManager.InboxManager.Refresh(success => { pending = false; fetched = success; });
            }
            return fetched;
        }), "the inbox was fetched");
    }

    // The inbox tab of the InboxSettings screen, its list's entry and the pinned message as the prefab holds them
    private static UiInboxManager OpenInbox(App app)
    {
        var inbox = app.GoTo<UiInboxManager>("InboxSettings");
        var template = AllianceTests.Prefab<UiInboxMessagePopulator>(app);
        template.InboxImages = new[] { TestScene.UiObject("Coach", template.transform), TestScene.UiObject("Mentor", template.transform) };
        template.InboxImageMappings = new[] { "Coach", "Mentor" };
        template.gameObject.SetActive(false);
        inbox.MemberTemplate = template.gameObject;
        inbox.PinnedMessagePopulator.InboxImages = new[] { TestScene.UiObject("Coach", inbox.PinnedMessagePopulator.transform) };
        inbox.PinnedMessagePopulator.InboxImageMappings = new[] { "Coach" };
        TestScene.Frames(1);
        return inbox;
    }

    private static Dictionary<string, UiInboxMessagePopulator> Shown(UiInboxManager inbox)
    {
        return inbox.Content.GetComponentsInChildren<UiInboxMessagePopulator>().Where(p => p.TitleText.text.StartsWith("INBOX1617")).ToDictionary(p => p.TitleText.text);
    }

    // A tap on the button of the message with that title: the inbox shows it no more once done
    private static void Tap(UiInboxManager inbox, string title)
    {
        Shown(inbox)[title].OnClaimButtonPressed();
        Assert.True(App.RunUntil(() => !Shown(inbox).ContainsKey(title)), title + " left the inbox");
    }

    private static List<string> Record(App app)
    {
        var received = new List<string>();
        app.Server.Received = (path, headers) => { lock (received) received.Add(path); };
        return received;
    }
    #endregion Helpers
}
