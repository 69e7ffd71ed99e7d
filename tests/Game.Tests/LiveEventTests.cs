using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using UnityAnalytics = UnityEngine.Analytics.Analytics;

/// <summary>Live events, pep talks, settings, the notifications upsell and the credits.</summary>
public class LiveEventTests
{
    // The live event that ships in Resources/Data/LiveEvents
    private const string LiveEventGuid = "inbox1617";

    #region Job 1: live events
    [Fact]
    public void ALiveEventFromTheServerShowsItsTitleInfoTimeLeftAndPopupUntilItEnds()
    {
        var app = App.OnTitle();
        int liveEvent = app.Server.StartLiveEvent(LiveEventGuid, 3600);
        try
        {
            AllianceTests.Refresh();
            LiveEventsManager events = AppManager.LiveEventsManager;
            Assert.True(events.EventAvailable, "the refresh brought the live event");
            Assert.Equal(LiveEventGuid, events.CurrentEvent.EventGUID);
            Assert.InRange(events.GetTimeRemaining(), 3590, 3600);

            var title = Info(UiLiveEventInfoPopulator.LiveEventInfo.Title);
            var info = Info(UiLiveEventInfoPopulator.LiveEventInfo.Info, true);
            var expiry = Info(UiLiveEventInfoPopulator.LiveEventInfo.ExpiryTime);
            TestScene.Frames(1);
            Assert.Equal("Rivalry Week", title.GetComponent<Text>().text);
            int gamesLimit = Convert.ToInt32(AppManager.MultiplayerManager.CurrentTournament.RulesData["games_limit"]);
            Assert.Equal(string.Format("Play up to {0} tournament games before the week ends.", gamesLimit), info.GetComponent<Text>().text);
            Assert.Equal("Ends in " + CFUtilities.GetFormattedTimeRemaining(events.GetTimeRemaining()), expiry.GetComponent<Text>().text);

            // Its popup, in the event's colours, with its one tab of rules
            UiLiveEventPopupPopulator popup = Popup(app);
            TestScene.Frames(1);
            Array tabs = (Array)StoreTests.Field(popup, "m_tabs");
            object rules = tabs.GetValue(0);
            Assert.Equal("LiveEvent_Tab_inbox1617", ((LocaliseText)Member(rules, "NormalText")).Key);
            Assert.Equal(events.CurrentEvent.BackgroundColor, ((Graphic)Member(rules, "SelectedBg")).color);
            Array entries = (Array)Member(rules, "Entries");
            Assert.Equal("LiveEvent_Info_inbox1617", ((LocaliseText)Member(entries.GetValue(0), "Description")).Key);
            Assert.False(((Image)Member(entries.GetValue(0), "Sticker")).gameObject.activeSelf, "the entry has no sticker");
            Assert.False(((GameObject)Member(entries.GetValue(1), "LayoutObject")).activeSelf);
            Assert.False(((GameObject)Member(tabs.GetValue(1), "TabButton")).activeSelf);
            Assert.False(((Image)StoreTests.Field(popup, "m_backgroundImage")).gameObject.activeSelf);
            AppManager.TransitionManager.BackPressed();
            Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress));

            // Once it has ended, there is no live event, and its popup closes itself
            app.Server.EndLiveEvent(liveEvent);
            AllianceTests.Refresh();
            Assert.False(events.EventAvailable);
            Assert.Null(events.CurrentEvent);
            TestScene.Frames(1);
            Assert.Equal("Ends in --", expiry.GetComponent<Text>().text);
            Popup(app);
            Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress), "the popup closed");
        }
        finally
        {
            app.Server.EndLiveEvent(liveEvent);
        }
    }

    // A text of the live event, as the screens hold it: its label, the label's localiser and the populator
    private static UiLiveEventInfoPopulator Info(UiLiveEventInfoPopulator.LiveEventInfo shows, bool withValues = false)
    {
        GameObject go = TestScene.UiObject("LiveEvent" + shows);
        go.SetActive(false);
        go.AddComponent<Text>();
        go.AddComponent<LocaliseText>();
        var populator = go.AddComponent<UiLiveEventInfoPopulator>();
        TestScene.SetField(populator, "m_info", shows);
        if (withValues)
        {
            go.AddComponent<UiLiveEventTextValuePopulator>();
        }
        go.SetActive(true);
        return populator;
    }

    // The live event popup, as its prefab holds it: two tabs of three entries, its title in a banner of its own
    private static UiLiveEventPopupPopulator Popup(App app)
    {
        AppManager.TransitionManager.ShowPopup("LiveEventPopup");
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "LiveEventPopup" && !AppManager.TransitionManager.LoadInProgress));
        var popup = (UiLiveEventPopupPopulator)app.Host.Add(typeof(UiLiveEventPopupPopulator));
        var title = (LocaliseText)StoreTests.Field(popup, "m_title");
        title.transform.SetParent(TestScene.UiObject("TitleBanner", popup.transform).transform, false);
        FieldInfo tabsField = typeof(UiLiveEventPopupPopulator).GetField("m_tabs", BindingFlags.Instance | BindingFlags.NonPublic);
        Array tabs = Array.CreateInstance(tabsField.FieldType.GetElementType(), 2);
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs.SetValue(Entry(tabsField.FieldType.GetElementType(), popup.transform, "Tab" + i, 3), i);
        }
        tabsField.SetValue(popup, tabs);
        return popup;
    }

    // One entry of a prefab's list of structs: its references get objects of their own, its lists that many entries
    private static object Entry(Type type, Transform parent, string name, int listSize)
    {
        object entry = Activator.CreateInstance(type);
        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            GameObject go = TestScene.UiObject(name + field.Name, parent);
            if (field.FieldType == typeof(GameObject))
            {
                field.SetValue(entry, go);
            }
            else if (field.FieldType.IsArray)
            {
                Array list = Array.CreateInstance(field.FieldType.GetElementType(), listSize);
                for (int i = 0; i < listSize; i++)
                {
                    list.SetValue(Entry(field.FieldType.GetElementType(), go.transform, name + field.Name + i, listSize), i);
                }
                field.SetValue(entry, list);
            }
            else
            {
                Type component = field.FieldType == typeof(Graphic) ? typeof(Image) : field.FieldType;
                if (component == typeof(LocaliseText))
                {
                    go.AddComponent<Text>();
                }
                field.SetValue(entry, go.AddComponent(component));
            }
        }
        return entry;
    }

    private static object Member(object entry, string name)
    {
        return entry.GetType().GetField(name).GetValue(entry);
    }
    #endregion Job 1: live events

    #region Job 2: pep talks
    [Fact]
    public void APepTalkInTheMatchIsTakenFreeThenPaidAtTheDatasPriceAndRefusedWhenItCannotBePaid()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        CFWallet wallet = AppManager.User.Wallet;
        int premiumBefore = wallet.PremiumCurrency;
        int freeBefore = wallet.PepTalks(0);
        int cost = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().BuyPepTalk;
        Assert.True(cost > 0, "the price data names the pep talk's price");
        SetWallet(app, cost + 2, 1);
        try
        {
            var flow = MatchScene.Open(app, 0);
            Assert.True(MatchScene.PlayUntil(flow, () => flow.CurrentMatchState == MatchFlowManager.MatchState.ChoosePlay && flow.CanCardClickBeResolved(), 20f), "a play is offered");
            PepTalksPopupManager pepTalks = MatchScene.Get<PepTalksPopupManager>();
            pepTalks.ShowPepTalks();
            UiPepTalkPopulator fireUp = pepTalks.PepTalkPopulators[0];
            Assert.Same(AppManager.DatabaseManager.CoachSkillDatabase.GetDefinitionByIndex(0), fireUp.CoachSkill);
            Assert.Equal("Fire Up", fireUp.TalkTitle.GetComponent<Text>().text);
            Assert.Equal("1 available", fireUp.AvailableText.text);
            Assert.True(fireUp.UseButton.gameObject.activeSelf);
            Assert.Equal((cost + 2).ToString("N0"), pepTalks.PremiumCurrency.text);

            // The free one first: it takes effect at once
            fireUp.OnPepTalkUsed();
            Assert.True(App.RunUntil(() => pepTalks.NumUsedSkills == 1), "the pep talk was taken");
            Assert.True(fireUp.MyMatchSkill.IsCurrentlyActive);
            Assert.Equal(0, wallet.PepTalks(0));
            Assert.Equal(cost + 2, wallet.PremiumCurrency);
            Assert.Same(fireUp.SkillIcons[0], pepTalks.UsedIcons[0].sprite);

            // Then one paid at the price of the user's cost row
            fireUp.OnPepTalkUsed();
            Assert.True(App.RunUntil(() => pepTalks.NumUsedSkills == 2), "the paid pep talk was taken");
            Assert.Equal(2, wallet.PremiumCurrency);
            Assert.Equal("2", pepTalks.PremiumCurrency.text);

            // And one that cannot be paid is refused
            fireUp.OnPepTalkUsed();
            Assert.True(App.RunUntil(() => pepTalks.ServerErrorObject.activeSelf), "the refusal shows");
            Assert.Equal(2, pepTalks.NumUsedSkills);
            Assert.Equal(2, wallet.PremiumCurrency);
            pepTalks.DismissServerErrorMessage();
            Assert.False(pepTalks.ServerErrorObject.activeSelf);
        }
        finally
        {
            SetWallet(app, premiumBefore, freeBefore);
        }
    }

    // The user's premium currency and free "Fire Up" pep talks, as the QA menu sets them, and the app's refresh
    private static void SetWallet(App app, int premium, int freeFireUps)
    {
        AllianceTests.OtherTeam.Qa(app, "/cf/qa/update_user", new Dictionary<string, object>
        {
            { "user_id", AppManager.User.ID },
            { "data", new Dictionary<string, object> { { "wallet", new Dictionary<string, object> { { "pc", (long)premium }, { "pt0", (long)freeFireUps } } } } }
        });
        AllianceTests.Refresh();
    }

    #endregion Job 2: pep talks

    #region Job 4: the notifications upsell
    [Fact]
    public void TheNotificationsUpsellRegistersForPushWhenAcceptedAndOnlyGoesWhenDeclined()
    {
        var app = App.OnTitle();
        try
        {
            // Declined: the popup goes, and nothing is registered
            int events = UnityAnalytics.RecordedEvents.Count;
            UiNotificationUpsellPopupManager upsell = Upsell(app);
            Assert.Equal(new[] { "EnableNotificationsShown" }, Funnel(events));
            upsell.BackAnimation.OnBackButtonPressed();
            Assert.Equal(new[] { "EnableNotificationsShown", "EnableNotificationsDismissed" }, Funnel(events));
            Close(upsell);
            Assert.False(AppManager.Notifications.IsRegisteredForPush);
            Assert.Equal(0, PlayerPrefs.GetInt(UiNotificationUpsellPopupManager.PopupDisabledKey, 0));

            // Accepted, after the sixth free scout, whose popup says "no thanks": the device registers for push
            PlayerPrefs.SetInt(UiNotificationUpsellPopupManager.NumFreeScoutsUsedKey, 6);
            upsell = Upsell(app);
            Assert.Equal("RateGame_NoThanks", upsell.NoButtonText.Key);
            upsell.OnEnableClicked();
            Close(upsell);
            Assert.True(AppManager.Notifications.IsRegisteredForPush);
            Assert.Equal(1, PlayerPrefs.GetInt(UiNotificationUpsellPopupManager.PopupDisabledKey, 0));
        }
        finally
        {
            PlayerPrefs.DeleteKey(UiNotificationUpsellPopupManager.NumFreeScoutsUsedKey);
            PlayerPrefs.DeleteKey(UiNotificationUpsellPopupManager.PopupDisabledKey);
            PlayerPrefs.DeleteKey("DEV_push_registered");
            PlayerPrefs.Save();
        }
    }

    private static UiNotificationUpsellPopupManager Upsell(App app)
    {
        var upsell = AllianceTests.Popup<UiNotificationUpsellPopupManager>(app, "NotificationUpsellPopup");
        TestScene.Frames(1);
        return upsell;
    }

    // The popup's exit animation ends with this event
    private static void Close(UiNotificationUpsellPopupManager upsell)
    {
        upsell.BackAnimation.OutAnimationFinished();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress), "the popup closed");
    }

    // The steps of the notifications funnel logged since a count of the analytics events
    private static List<string> Funnel(int since)
    {
        return UnityAnalytics.RecordedEvents.Skip(since).Where(e => e.Name == "funnel.notifications").Select(e => (string)e.Parameters["Step"]).ToList();
    }
    #endregion Job 4: the notifications upsell

    #region Job 5: the credits
    [Fact]
    public void TheCreditsScreenListsTheCreditsUnderTheVersionAndScrollsRoundAndRound()
    {
        var app = App.OnTitle();
        AppManager.TransitionManager.ChangeToScreen("Credits");
        Assert.True(App.RunUntil(() => app.Screen == "Credits" && !AppManager.TransitionManager.LoadInProgress), "reached Credits");

        // The screen's scrolling list, as its scene holds it, with the credits data and its entries' prefabs
        GameObject screen = TestScene.UiObject("Credits", null, 400f, 800f);
        screen.SetActive(false);
        var scroll = screen.AddComponent<ScrollRect>();
        scroll.viewport = TestScene.UiObject("Viewport", screen.transform, 400f, 800f).GetComponent<RectTransform>();
        scroll.content = TestScene.UiObject("Content", scroll.viewport).GetComponent<RectTransform>();
        scroll.content.gameObject.AddComponent<VerticalLayoutGroup>();
        TestScene.UiObject("Placeholder", scroll.content);
        var credits = screen.AddComponent<CreditsPopulator>();
        credits.AutoScrollSpeed = 0.2f;
        credits.CreditsData = ScriptableObject.CreateInstance<CreditsData>();
        Transform prefabs = TestScene.UiObject("CreditsPrefabs").transform;
        prefabs.gameObject.SetActive(false);
        credits.CreditsData.IntroEntry = CreditsEntry(prefabs, "Intro");
        credits.CreditsData.VersionEntry = CreditsEntry(prefabs, "Version");
        credits.CreditsData.TitleEntry = CreditsEntry(prefabs, "Title");
        credits.CreditsData.NameEntry = CreditsEntry(prefabs, "Name");
        credits.CreditsData.SeperatorEntry = CreditsEntry(prefabs, "Separator");
        screen.SetActive(true);
        TestScene.Frames(1);

        List<string> rows = new List<string>();
        foreach (Transform row in scroll.content)
        {
            Assert.True(row.gameObject.activeInHierarchy);
            Text label = row.GetComponentInChildren<Text>();
            string name = row.name.Replace("(Clone)", string.Empty);
            rows.Add(label != null && name != "Intro" && name != "Separator" ? name + ": " + label.text : name);
        }
        Assert.Equal(new[]
        {
            "Space", "Intro", "Version: v" + MelriLor.Core.Parameters.AppVersion + " (" + MelriLor.Core.Parameters.BuildNumber + ")",
            "Title: College Football", "Separator", "Name: Game design, programming, art and sound by the College Football team.", "Separator",
            "Name: Thanks for playing!", "Separator", "Space"
        }, rows);
        Assert.Equal(800f, scroll.content.GetChild(0).GetComponent<LayoutElement>().preferredHeight);

        // It scrolls down by itself, and starts at the top again past the end
        float position = scroll.verticalNormalizedPosition;
        TestScene.Frames(1);
        Assert.True(scroll.verticalNormalizedPosition < position);
        TestScene.Frames(10);
        Assert.InRange(scroll.verticalNormalizedPosition, 0f, 1f);
    }

    // A credits entry's prefab (an asset, out of the scene's sight): a label in a row
    private static GameObject CreditsEntry(Transform prefabs, string name)
    {
        GameObject entry = TestScene.UiObject(name, prefabs);
        TestScene.UiObject("Label", entry.transform).AddComponent<Text>();
        return entry;
    }
    #endregion Job 5: the credits
}
