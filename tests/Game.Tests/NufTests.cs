using System.Collections.Generic;
using System.Linq;
using CF.Online;
using TrackingCTA;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using UnityAnalytics = UnityEngine.Analytics.Analytics;

/// <summary>The tutorial (NUF) in the match and on the menus, its steps kept on the server, and the
/// call-to-action trackers.</summary>
public class NufTests
{
    // The user's tutorial state as the server had it before a test, put back after it
    private sealed class SavedNuf
    {
        private readonly int m_step = AppManager.User.NufStep;
        private readonly long m_context = (long)AppManager.User.ContextNUF;

        public void Restore()
        {
            App.OnTitle();
            AppManager.User.NufStep = m_step;
            AppManager.User.ContextNUF.LoadFromData(m_context);
            App.Complete(new PushContextualNufRequest().Run());
        }
    }

    // A step of a match's tutorial script, as the Match scene holds it under its script
    private static NufStepMatch Step(NufScriptMatch script, string name, string conversation)
    {
        var step = new GameObject(name).AddComponent<NufStepMatch>();
        step.transform.SetParent(script.transform, false);
        step.ConversationDatabaseKey = conversation;
        return step;
    }

    // A reference that the scene's prefab fills, as the Player filled it
    private static T Field<T>(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var field = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (field != null)
            {
                return (T)field.GetValue(target);
            }
        }
        throw new System.MissingFieldException(target.GetType().Name, name);
    }

    [Fact]
    public void TheSecondMatchRunsUnderItsScriptWhoseStepsTalkPointAndPauseAndItsEndSavesTheNextStepForTheRestart()
    {
        var app = App.OnTitle();
        var saved = new SavedNuf();
        try
        {
            AppManager.User.NufStep = (int)NufStep.PressAacMatchLevel2;
            int events = UnityAnalytics.RecordedEvents.Count;
            var flow = MatchScene.Open(app, 0);
            var nuf = MatchScene.Get<NufManagerMatch>();
            nuf.NufDarkinator.ButtonComponent.AddComponent<Button>();
            nuf.NufDarkinator.ButtonComponent.AddComponent<Touchable>();
            var pauseButton = new GameObject("PauseButton", typeof(RectTransform)).AddComponent<Touchable>();
            pauseButton.transform.SetParent(nuf.transform, false);
            var execute = PlaySelectionSubManager.Instance.ExecuteButton;
            var executeButton = execute.GetComponent<Button>() ?? execute.gameObject.AddComponent<Button>();

            // The scene's script for this step of the tutorial: a talk that holds the match, then the finger on Go
            var script = new GameObject("NufScriptMatch2");
            script.SetActive(false);
            var match2 = script.AddComponent<NufScriptMatch>();
            match2.MyNufStep = NufStep.PressAacMatchLevel2;
            match2.InitialPossessionTeam = 0;
            var talk = Step(match2, "Welcome", "Nuf_Match2_Welcome");
            talk.MatchStateTrigger = MatchFlowManager.MatchState.ChoosePlay;
            talk.FreezeTimeWhileActive = true;
            var go = Step(match2, "PressGo", "Nuf_Match2_Execute");
            go.SelectionSubStateTrigger = PlaySelectionSubManager.PlaySelectionSubState.UserOffense_ConfirmOrChange;
            go.ButtonToClick = executeButton;
            go.transform.position = new Vector3(3f, -2f, 0f);
            script.SetActive(true);

            Assert.True(MatchScene.PlayUntil(flow, () => nuf.CurrentStep == talk, 20f), "the talk starts when the first play is offered; the match is in " + flow.CurrentMatchState);
            Assert.Same(match2, nuf.CurrentScript);
            Assert.True(NufManagerMatch.IsInControl());
            Assert.True(flow.PauseTimeForNuf, "the talk holds the match");
            Assert.False(flow.CanCardClickBeResolved());
            Assert.False(pauseButton.enabled, "only the darkened screen takes taps");
            var head = nuf.TalkingHead;
            Assert.True(head.gameObject.activeSelf);
            Assert.Equal("Nuf_Match2_Welcome_1", head.TextLocaliser.Key);
            Assert.Equal("Mentor", head.Character.sprite.name);
            Assert.True(head.TapToContinue.activeSelf);
            Assert.False(nuf.NufFinger.activeSelf);

            // Each tap on the darkened screen moves the talk on; after its last line the step ends
            nuf.NufDarkinator.DarkinatorClicked();
            TestScene.Frames(2);
            Assert.Same(talk, nuf.CurrentStep);
            Assert.Equal("Nuf_Match2_Welcome_2", head.TextLocaliser.Key);
            nuf.NufDarkinator.DarkinatorClicked();
            Assert.True(App.RunUntil(() => nuf.CurrentStep != talk), "the talk ends");
            Assert.False(flow.PauseTimeForNuf);
            Assert.True(pauseButton.enabled);

            // On offence the finger shows Go, and Go moves the tutorial on
            Assert.True(MatchScene.PlayUntil(flow, () => nuf.CurrentStep == go, 30f, MatchScene.TapTheOfferedPlay), "the Go step starts on offence; the match is in " + flow.CurrentMatchState);
            Assert.True(nuf.NufFinger.activeSelf);
            Assert.False(pauseButton.enabled);
            Assert.Equal(go.transform.position, nuf.NufFinger.transform.position);
            Assert.False(head.TapToContinue.activeSelf, "the step waits for Go, not a tap");
            execute.ButtonPressed();
            Assert.True(App.RunUntil(() => nuf.CurrentStep == null), "Go ends the step");
            TestScene.Frames(3);
            Assert.False(nuf.NufFinger.activeSelf);
            Assert.Null(nuf.CurrentStep);
            Assert.True(pauseButton.enabled);

            // The match's end saves the next step of the tutorial on the server; a restart resumes there
            MatchScene.Forfeit(app, flow);
            Assert.Equal((int)NufStep.PressCongratulationsModeOpen, AppManager.User.NufStep);
            Assert.Single(UnityAnalytics.RecordedEvents.Skip(events), e => e.Name == "Level Start");
            Assert.Single(UnityAnalytics.RecordedEvents.Skip(events), e => e.Name == "Level End");
            App.OnTitle();
            Assert.Equal((int)NufStep.PressCongratulationsModeOpen, AppManager.User.NufStep);
        }
        finally
        {
            saved.Restore();
        }
    }

    [Fact]
    public void FinishingTheTutorialMarksItDoneForTheServerAndTheAchievement()
    {
        App.OnTitle();
        var saved = new SavedNuf();
        try
        {
            AppManager.User.NufStep = 11;
            App.Complete(new AdvanceNufRequest().Run(true));
            Assert.Equal(12, AppManager.User.NufStep);
            App.Complete(new AdvanceNufRequest().Run(true));
            Assert.Equal(-1, AppManager.User.NufStep);
            var tutorial = AppManager.AchievementManager.Achievements.Single(a => a.Definition.Metric == AchievementMetric.CompleteNuf);
            Assert.True(tutorial.CurrentProgress >= 1f);
            // Done stays done, and the restart reads it from the server
            App.Complete(new AdvanceNufRequest().Run(false));
            Assert.Equal(-1, AppManager.User.NufStep);
            App.OnTitle();
            Assert.Equal(-1, AppManager.User.NufStep);
        }
        finally
        {
            saved.Restore();
        }
    }

    [Fact]
    public void TheDailyKnockoutsContextualTutorialIsShownOnceAndTheServerKeepsItSeen()
    {
        var app = App.OnTitle();
        var saved = new SavedNuf();
        try
        {
            App.FinishTutorial();
            AppManager.User.ContextNUF[ContextNUF.PlayHub_DailyKnockoutIntro] = false;
            App.Complete(new PushContextualNufRequest().Run());

            var hub = app.GoTo<UiPlayHubManager>("PlayHub");
            TestScene.Frames(2);
            hub.ShowDailyKnockoutTab();
            var heads = hub.DailyKnockoutNufStep.TalkingHeads;
            Assert.True(heads.IsPlaying, "the knockout tab starts its tutorial");
            Assert.Equal("Nuf_DailyKnockoutIntro_1", heads.TextLocaliser.Key);
            Assert.True(hub.DailyKnockoutNufStep.IsActive);
            heads.OnTapToContinue();
            Assert.Equal("Nuf_DailyKnockoutIntro_2", heads.TextLocaliser.Key);
            heads.OnTapToContinue();
            Assert.False(heads.IsPlaying);
            Assert.False(hub.DailyKnockoutNufStep.IsActive);
            Assert.True(AppManager.User.ContextNUF[ContextNUF.PlayHub_DailyKnockoutIntro]);

            // After a restart, the tab opens without it
            app = App.OnTitle();
            Assert.True(AppManager.User.ContextNUF[ContextNUF.PlayHub_DailyKnockoutIntro], "the server kept it seen");
            hub = app.GoTo<UiPlayHubManager>("PlayHub");
            TestScene.Frames(2);
            hub.ShowDailyKnockoutTab();
            Assert.False(hub.DailyKnockoutNufStep.TalkingHeads.IsPlaying);
        }
        finally
        {
            saved.Restore();
        }
    }

    [Fact]
    public void ABetterUnequippedAthleteIsPointedOutOnceWhenTheSelectionIsLeft()
    {
        var app = App.OnTitle();
        var saved = new SavedNuf();
        try
        {
            // Morrison starts at quarterback; Sullivan, on the bench, is better at every stat
            App.FinishTutorial();
            AppManager.User.ContextNUF[ContextNUF.Team_BetterUnequippedAthlete] = false;
            App.Complete(new PushContextualNufRequest().Run());
            var change = new QADebugRequest();
            App.Complete(change.Run(AppManager.User.ID, false, new Dictionary<string, object>
            {
                { "athletes", new List<object>
                    {
                        new Dictionary<string, object> { { "id", 1 }, { "level", 1 } },
                        new Dictionary<string, object> { { "id", 11 }, { "level", 1 } }
                    } }
            }));
            Assert.True(change.IsSuccessful);
            var team = AppManager.User.Team;
            AthleteInstance morrison = AppManager.User.AthleteCollection.GetAthleteById(1);
            AthleteInstance sullivan = AppManager.User.AthleteCollection.GetAthleteById(11);
            team.InsertAthlete(morrison);
            App.Complete(new UpdateTeamRequest().Run());
            AppManager.AppState.SelectedAthlete = morrison;

            // The selection screen, its list in a scroll view, and the tutorial step on it
            AppManager.TransitionManager.ChangeToScreen("AthleteSelection");
            Assert.True(App.RunUntil(() => app.Screen == "AthleteSelection" && !AppManager.TransitionManager.LoadInProgress));
            var selection = (UiAthleteSelectionManager)app.Host.Add(typeof(UiAthleteSelectionManager));
            selection.gameObject.AddComponent<ScrollRect>();
            TestScene.SetField(selection.AthleteListParent, "m_populator", selection);
            for (int i = 0; i < 3; i++)
            {
                var cell = TestScene.UiObject("Cell" + i, selection.AthleteListParent.transform);
                app.Host.Add(typeof(UiAthleteCardPopulator)).transform.SetParent(cell.transform, false);
            }
            var step = (UiBetterUnequippedAthleteNufStep)app.Host.Add(typeof(UiBetterUnequippedAthleteNufStep));
            TestScene.SetField(step, "m_uiAthleteSelectionManager", selection);
            var cover = Field<Touchable>(step, "m_hudCoverButton");
            cover.gameObject.AddComponent<Button>();
            var back = Field<Button>(step, "m_backButton");
            var equip = new GameObject("EquipFirst", typeof(RectTransform)).AddComponent<Button>();
            equip.transform.SetParent(selection.transform, false);
            equip.transform.position = new Vector3(1f, 2f, 0f);
            TestScene.SetField(step, "allowedButtons", new[] { equip.gameObject });
            TestScene.Frames(3);
            Assert.Equal(AthletePosition.QB, selection.CurrentPosition);
            Assert.False(selection.EnableSwipe, "the step holds the screen");
            Assert.True(cover.enabled);

            // Leaving with Back points at the better athlete instead, moved to the top of the list
            back.onClick.Invoke();
            Assert.True(step.IsActive);
            Assert.Equal(0, selection.GetAthleteIndexInList(sullivan));
            var finger = Field<GameObject>(step, "nufFinger");
            Assert.True(finger.activeSelf);
            Assert.Equal(equip.transform.position, finger.transform.position);
            Assert.False(back.interactable, "only the pointed button works");

            equip.onClick.Invoke();
            Assert.False(finger.activeSelf);
            Assert.True(back.interactable);
            Assert.True(selection.EnableSwipe);
            Assert.True(AppManager.User.ContextNUF[ContextNUF.Team_BetterUnequippedAthlete]);

            // Shown once: after a restart the screen is left freely
            app = App.OnTitle();
            Assert.True(AppManager.User.ContextNUF[ContextNUF.Team_BetterUnequippedAthlete], "the server kept it seen");
        }
        finally
        {
            saved.Restore();
        }
    }

    [Fact]
    public void TheDreamsContextualTutorialPlaysOnceThenLetsThePopupGoOn()
    {
        var app = App.OnTitle();
        var saved = new SavedNuf();
        try
        {
            AppManager.User.ContextNUF[ContextNUF.Dream_CompleteExplained] = false;
            var dream = (DreamContextualNuf)app.Host.Add(typeof(DreamContextualNuf));
            int finished = 0;
            Assert.True(dream.Show(() => finished++));
            Assert.Equal("Nuf_DreamComplete", dream.TalkingHeads.TextLocaliser.Key);
            Assert.False(dream.Show(() => finished++), "one at a time");
            dream.TalkingHeads.OnTapToContinue();
            Assert.Equal(1, finished);
            Assert.True(AppManager.User.ContextNUF[ContextNUF.Dream_CompleteExplained]);
            Assert.False(dream.Show(() => finished++), "seen once");

            App.OnTitle();
            Assert.True(AppManager.User.ContextNUF[ContextNUF.Dream_CompleteExplained], "the server kept it seen");
        }
        finally
        {
            saved.Restore();
        }
    }

    [Fact]
    public void TheCallToActionTrackersCountImpressionsAndTheTapsThatAnswerThem()
    {
        App.OnTitle();
        var storage = AppManager.TrackingManager.Storage;
        int impressions = storage.GetInt("cta:i" + (int)CTAImpression.DailyGifts1);
        int conversions = storage.GetInt("cta:c" + (int)CTAImpression.DailyGifts1);
        int bundle2 = storage.GetInt("cta:i" + (int)CTAImpression.LevelUpBundle2IAP);
        int bundle2Taken = storage.GetInt("cta:c" + (int)CTAImpression.LevelUpBundle2IAP);

        // The daily gift's button, its context set on the screen as the prefab has it
        var context = new GameObject("DailyGiftContext").AddComponent<CTAContext>();
        context.Impression = CTAImpression.DailyGifts1;
        var buttonObject = new GameObject("ClaimButton");
        buttonObject.SetActive(false);
        var tracker = buttonObject.AddComponent<CTAButtonEventTracker>();
        TestScene.SetField(tracker, "m_context", context);
        buttonObject.SetActive(true);
        TestScene.Frames(1);
        var button = buttonObject.GetComponent<Button>();
        button.onClick.Invoke();
        button.onClick.Invoke();
        Assert.Equal(impressions + 1, storage.GetInt("cta:i" + (int)CTAImpression.DailyGifts1));
        Assert.Equal(conversions + 1, storage.GetInt("cta:c" + (int)CTAImpression.DailyGifts1));
        buttonObject.SetActive(false);
        buttonObject.SetActive(true);
        button.onClick.Invoke();
        Assert.Equal(impressions + 2, storage.GetInt("cta:i" + (int)CTAImpression.DailyGifts1));
        Assert.Equal(conversions + 2, storage.GetInt("cta:c" + (int)CTAImpression.DailyGifts1));

        // The one-chance offer's button counts under the offered athlete's rarity, and nothing without an offer
        var offers = AppManager.OffersManager;
        var offerContext = new GameObject("OfferContext").AddComponent<CTAContext>();
        var offerButton = new GameObject("OfferButton");
        offerButton.SetActive(false);
        var offerTracker = offerButton.AddComponent<CTAOneChanceOfferEventTracker>();
        TestScene.SetField(offerTracker, "m_context", offerContext);
        offerButton.SetActive(true);
        Assert.Equal(CTAImpression.None, offerContext.Impression);
        TestScene.SetField(offers, "m_currentOneChanceOffer", new AthleteRecruiterOffer("offer", "compare", AthleteRarity.FourStar));
        try
        {
            offerButton.SetActive(false);
            offerButton.SetActive(true);
            TestScene.Frames(1);
            offerButton.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(CTAImpression.LevelUpBundle2IAP, offerContext.Impression);
            Assert.Equal(bundle2 + 1, storage.GetInt("cta:i" + (int)CTAImpression.LevelUpBundle2IAP));
            Assert.Equal(bundle2Taken + 1, storage.GetInt("cta:c" + (int)CTAImpression.LevelUpBundle2IAP));
        }
        finally
        {
            TestScene.SetField(offers, "m_currentOneChanceOffer", null);
            storage.SetInt("cta:i" + (int)CTAImpression.DailyGifts1, impressions);
            storage.SetInt("cta:c" + (int)CTAImpression.DailyGifts1, conversions);
            storage.SetInt("cta:i" + (int)CTAImpression.LevelUpBundle2IAP, bundle2);
            storage.SetInt("cta:c" + (int)CTAImpression.LevelUpBundle2IAP, bundle2Taken);
        }
    }
}
