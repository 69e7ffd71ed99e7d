using System.Collections.Generic;
using System.Linq;
using CF.Online;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

/// <summary>
/// Campaign mode: the season map on the PlayHub, its matches, the bowl, trophies and the season's rewards.
/// The user's progress is the server's and goes on from test to test: each test starts from where it stands,
/// and they run in the order written, as the next season waits for a prestige level that the campaign alone
/// does not give.
/// </summary>
[TestCaseOrderer("CampaignTests+InOrderWritten", "Game.Tests")]
public class CampaignTests
{
    public class InOrderWritten : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            return testCases.OrderBy(test => test.TestMethod.Method.ToRuntimeMethod().MetadataToken);
        }
    }

    private static CampaignModeManager Campaign { get { return AppManager.CampaignModeManager; } }

    // The PlayHub on its campaign tab, with the season of the next match shown
    private static UiPlayHubManager CampaignTab(App app)
    {
        AppManager.AppState.PlayHubTab = AppState.PlayHubTabs.Campaign;
        AppManager.TransitionManager.ChangeToScreen("PlayHub");
        Assert.True(App.RunUntil(() => app.Screen == "PlayHub" && !AppManager.TransitionManager.LoadInProgress), "reached PlayHub");
        app.Run("Scenes/Campaign.txt");
        var hub = Object.FindObjectOfType<UiPlayHubManager>();
        hub.ShowCampaignContent();
        TestScene.Frames(2);
        return hub;
    }

    private static UiCampaignSeasonPopulator SeasonView(UiPlayHubManager hub, int season)
    {
        UiCampaignSeasonPopulator view = hub.CampaignUI.mapScrollUpdater.GetSeasonRootObj(season);
        Assert.Equal(season, view.Season);
        return view;
    }

    private static T Shown<T>(Component match) where T : Component
    {
        return match.GetComponentsInChildren<T>().FirstOrDefault();
    }

    // Whether the map shows the completed mark on the match: the plain object of its pool
    private static bool ShowsCompleted(Component match)
    {
        return match.transform.Cast<Transform>().Any(child => child.gameObject.activeSelf && child.GetComponents<Component>().Length == 1);
    }

    // A campaign match as the match screen ends it: its scores sent with the level played
    private static void Play(int level, int userScore, int opponentScore)
    {
        Campaign.StartMatch(level);
        AppManager.CurrentMatchMeta.SetScores(userScore, opponentScore);
        var request = new SubmitCampaignMatchResultRequest();
        App.Complete(request.Run());
        Assert.True(request.IsSuccessful);
    }

    private static void PlayToTheBowl()
    {
        int season = Campaign.ProgressMatchSeasonToComplete;
        for (int match = 0; match < CampaignModeManager.TotalNumberOfLevelsInSeason - 1; match++)
        {
            Play(CampaignModeManager.GetLevelForSeasonAndMatch(season, match), 28, 0);
        }
    }

    [Fact]
    public void MapShowsPlayedNextAndLockedMatchesScrolledToTheNext()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        if (Campaign.ProgressNormalizedMatchToComplete == 0)
        {
            Play(Campaign.ProgressMatchLevelToComplete, 14, 0);
        }
        int next = Campaign.ProgressMatchLevelToComplete;
        int season = Campaign.ProgressMatchSeasonToComplete;

        var hub = CampaignTab(app);
        var view = SeasonView(hub, season);
        var matches = view.matchPopulators;
        int nextMatch = CampaignModeManager.GetMatchNumberForLevel(next);

        var played = matches[nextMatch - 1];
        Assert.False(played.Locked);
        Assert.Equal(Campaign.GetNumberOfTrophiesEarnedForLevel(next - 1), played.Trophies);
        Assert.Null(Shown<UiCampaignAnimatedMatchPopulator>(played));

        var open = matches[nextMatch];
        var animated = Shown<UiCampaignAnimatedMatchPopulator>(open);
        Assert.NotNull(animated);
        Assert.True(open.Button.interactable);
        Assert.True(App.RunUntil(() => animated.animator.Triggers.Contains(Animator.StringToHash("unlock").ToString()), 2f));

        foreach (var locked in matches.Skip(nextMatch + 1))
        {
            Assert.True(locked.Locked);
            Assert.False(locked.Button.interactable);
        }
        Assert.Equal("Season" + (season + 1) + "Background", view.mapPopulator.mapBackground.ImageComponent.sprite.name);
        // Clouds hide the season after
        Assert.True(App.RunUntil(() => Shown<UiCampaignCloudPopulator>(hub.CampaignUI.mapScrollUpdater.GetSeasonRootObj(season + 1)) != null, 1f));

        var scroll = hub.CampaignUI.mapScrollUpdater;
        Assert.True(App.RunUntil(() => scroll.scrollControl.scrollEnabled && scroll.GetSeasonShownAtCameraBottom() == season, 5f), "the map scrolled to the next match");
    }

    [Fact]
    public void NextMatchGoesToPrematchAWinFinishesItALossLeavesItOpen()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        int level = Campaign.ProgressMatchLevelToComplete;
        int season = Campaign.ProgressMatchSeasonToComplete;
        int match = CampaignModeManager.GetMatchNumberForLevel(level);

        var hub = CampaignTab(app);
        SeasonView(hub, season).matchPopulators[match].OnMatchClicked();
        Assert.True(App.RunUntil(() => app.Screen == "Prematch"), "the match goes to Prematch");
        Assert.Equal(level, Campaign.CurrentMatchLevelIndex);
        Assert.True(AppManager.CurrentMatchMeta.IsCampaignOpponent);
        Assert.Equal(CampaignMapActionType.FirstPlay, Campaign.LastMapActionType);
        // An opponent's athletes are its team's levels raised by the match's level
        DailyBracketTeamDatabase teams = AppManager.DatabaseManager.DailyBracketTeamDatabase;
        Assert.Equal(teams.GenerateOpponent(0, 0).Team.Athletes.Select(a => a.Level + 5), teams.GenerateOpponent(0, 5).Team.Athletes.Select(a => a.Level));

        AppManager.CurrentMatchMeta.SetScores(24, 3);
        var result = new SubmitCampaignMatchResultRequest();
        App.Complete(result.Run());
        hub = CampaignTab(app);
        var matches = SeasonView(hub, season).matchPopulators;
        Assert.Equal(3, matches[match].Trophies);
        Assert.True(ShowsCompleted(matches[match]));
        Assert.Null(Shown<UiCampaignAnimatedMatchPopulator>(matches[match]));
        Assert.NotNull(Shown<UiCampaignAnimatedMatchPopulator>(matches[match + 1]));
        Assert.True(matches[match + 1].Button.interactable);

        matches[match + 1].OnMatchClicked();
        Assert.True(App.RunUntil(() => app.Screen == "Prematch"), "the next match goes to Prematch");
        Play(level + 1, 3, 10);
        Assert.Equal(level + 1, Campaign.ProgressMatchLevelToComplete);
        hub = CampaignTab(app);
        matches = SeasonView(hub, season).matchPopulators;
        Assert.NotNull(Shown<UiCampaignAnimatedMatchPopulator>(matches[match + 1]));
        Assert.True(matches[match + 1].Button.interactable);
        Assert.True(matches[match + 2].Locked);
    }

    [Fact]
    public void WonBowlShowsItsVictoryTheSeasonsTrophiesAndTheSeasonCompletePopup()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        PlayToTheBowl();
        int season = Campaign.ProgressMatchSeasonToComplete;
        Assert.Equal(CampaignModeManager.TotalNumberOfLevelsInSeason - 1, Campaign.ProgressNormalizedMatchToComplete);

        var hub = CampaignTab(app);
        var bowl = SeasonView(hub, season).bowlMatchPopulator;
        Assert.NotNull(Shown<UiCampaignAnimatedMatchPopulator>(bowl));
        Assert.True(bowl.Button.interactable);
        Assert.Equal("Qualified!", bowl.bowlWidget.QualifyText.text);
        bowl.OnMatchClicked();
        Assert.True(App.RunUntil(() => app.Screen == "Prematch"), "the bowl goes to Prematch");
        Assert.True(Campaign.IsPlayoffMatch);

        AppManager.CurrentMatchMeta.SetScores(35, 7);
        App.Complete(new SubmitCampaignMatchResultRequest().Run());
        var reward = AppManager.DatabaseManager.CampaignRewardsDatabase.GetReward(CampaignRewardsDefinition.RewardType.PlayoffWin, season);
        Assert.Equal(reward.PremiumCurrency, AppManager.OnlineServiceManager.GetCFService<CampaignService>().SeasonCompleteReward.PremiumCurrency);
        Assert.Equal(season + 1, Campaign.ProgressMatchSeasonToComplete);

        hub = CampaignTab(app);
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "SeasonCompletePopup"), "the season complete popup shows");
        var popup = (UiSeasonCompletePopupManager)app.Host.Add(typeof(UiSeasonCompletePopupManager));
        Assert.Equal("Season" + (season + 1) + "Completed", popup.BackgroundImage.sprite.name);
        Assert.Contains(reward.PremiumCurrency.ToString(), popup.RewardText.text);

        var view = SeasonView(hub, season);
        Assert.NotNull(Shown<UiCampaignBowlMatchVictoryPopulator>(view.bowlMatchPopulator.matchNumberText));
        Assert.True(view.bowlMatchPopulator.bowlWidget.CompleteText.gameObject.activeSelf);
        Assert.All(view.matchPopulators, match => Assert.True(ShowsCompleted(match)));

        var back = popup.gameObject.AddComponent<UiBackAfterAnimation>();
        popup.OnCollectPressed();
        Assert.Null(AppManager.OnlineServiceManager.GetCFService<CampaignService>().SeasonCompleteReward);
        back.OutAnimationFinished();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible), "the popup closes once collected");
    }

    [Fact]
    public void ReplayedBowlPaysTheSeasonRewardNoMore()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        if (Campaign.ProgressMatchSeasonToComplete == 0)
        {
            PlayToTheBowl();
            Play(Campaign.ProgressMatchLevelToComplete, 28, 0);
        }
        int bowl = CampaignModeManager.GetLevelForSeasonAndMatch(Campaign.ProgressMatchSeasonToComplete - 1, CampaignModeManager.TotalNumberOfLevelsInSeason - 1);

        long premium = AppManager.User.Wallet.PremiumCurrency;
        Play(bowl, 42, 0);
        Assert.Equal(CampaignMapActionType.AttemptMoreTrophies, Campaign.LastMapActionType);
        Assert.Null(AppManager.OnlineServiceManager.GetCFService<CampaignService>().SeasonCompleteReward);
        Assert.Equal(premium, AppManager.User.Wallet.PremiumCurrency);
        CampaignTab(app);
        TestScene.Frames(5);
        Assert.False(AppManager.TransitionManager.IsPopupVisible);
    }
}
