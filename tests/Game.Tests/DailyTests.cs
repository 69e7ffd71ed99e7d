using System;
using System.Collections.Generic;
using System.Linq;
using CF.Online;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The daily knockout bracket on the PlayHub, its news headlines, and the daily and global gifts.
/// The bracket and the gifts are the server's and go on from test to test: each test resets or moves the day on first.
/// </summary>
public class DailyTests
{
    private static DailyBracketManager Bracket { get { return AppManager.DailyBracketManager; } }

    private static long Premium { get { return AppManager.User.Wallet.PremiumCurrency; } }

    private static UiPlayHubManager KnockoutTab(App app)
    {
        AppManager.AppState.PlayHubTab = AppState.PlayHubTabs.Knockout;
        AppManager.TransitionManager.ChangeToScreen("PlayHub");
        Assert.True(App.RunUntil(() => app.Screen == "PlayHub" && !AppManager.TransitionManager.LoadInProgress), "reached PlayHub");
        app.Run("Scenes/Campaign.txt");
        app.Run("Scenes/Knockout.txt");
        return UnityEngine.Object.FindObjectOfType<UiPlayHubManager>();
    }

    private static void StartBracket()
    {
        App.Complete(new ResetDailyBracketRequest().Run(Bracket.CurrentBracketTournament, false));
        App.Complete(Bracket.StartNewTournament());
        Assert.True(Bracket.IsTournamentRunning);
    }

    // The round's match as the match screen ends it
    private static void PlayRound(int userScore, int opponentScore)
    {
        AppManager.CurrentMatchMeta.SetDailyBracketOpponent(Bracket.CurrentOpponent);
        AppManager.CurrentMatchMeta.SetScores(userScore, opponentScore);
        var request = new SubmitDailyBracketResultRequest();
        App.Complete(request.Run());
        Assert.True(request.IsSuccessful);
    }

    [Fact]
    public void BracketShowsTheUserAgainstOthersAWinMovesOnALossEndsItWithItsConsolationClaimedOnce()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        App.Complete(new ResetDailyBracketRequest().Run(Bracket.CurrentBracketTournament, false));

        var hub = KnockoutTab(app);
        hub.ShowDailyKnockoutTab();
        var ui = hub.DailyBracketUI;
        Assert.True(ui.StartDailyBracketState.activeSelf);
        ui.OnStartTournamentPressed();
        var round = ui.RoundParents[0];
        Assert.True(App.RunUntil(() => !ui.RoundParents[1].gameObject.activeSelf), "the bracket starts");
        var opponents = Bracket.BracketTeams.Skip(1).ToList();
        Assert.Equal(15, opponents.Count);
        Assert.Equal(15, opponents.Select(o => o.Name).Distinct().Count());
        // A bracket team's legend bonuses reach its athletes
        var legends = new CFOpponent();
        legends.LoadFromDictionary(new Dictionary<string, object>
        {
            { "bracket_team_id", 0L }, { "strength", 0L }, { "legend_bonuses", Enumerable.Repeat((object)4L, (int)AthletePosition.Count).ToList() }
        }, false);
        Assert.All(legends.Team.Athletes, a => Assert.Equal(4, a.PercentageBoostFromLegendBonus));
        Assert.True(round.gameObject.activeSelf);
        Assert.Equal(AppManager.User.Name, round.Teams[0].NameText.text);
        Assert.False(ui.RoundParents[1].gameObject.activeSelf);
        Assert.Equal(Bracket.CurrentOpponent.Name, round.Teams[1].NameText.text);
        Assert.Equal(opponents[14].Name, round.Teams[15].NameText.text);
        Assert.True(ui.RoundButtons[0].CurrentRound.activeSelf);

        ui.OnPlayButtonPressed();
        Assert.True(App.RunUntil(() => app.Screen == "Prematch"), "the round's match goes to Prematch");
        Assert.True(AppManager.CurrentMatchMeta.IsDailyBracketOpponent);
        PlayRound(21, 7);
        Assert.Equal(1, Bracket.CurrentRound);
        ui = KnockoutTab(app).DailyBracketUI;
        Assert.True(ui.RoundParents[1].gameObject.activeSelf);
        Assert.False(ui.RoundParents[0].gameObject.activeSelf);
        Assert.False(ui.RoundParents[1].Teams[0].Root.activeSelf);
        ui.OnIntroFinished();
        Assert.True(ui.RoundParents[1].Teams[0].Root.activeSelf);
        Assert.True(ui.RoundButtons[0].CompletedRound.activeSelf);
        Assert.True(ui.RoundButtons[1].CurrentRound.activeSelf);

        PlayRound(3, 17);
        Assert.False(Bracket.IsTournamentRunning);
        // The login brings the bracket back before the databases that its teams are made from
        app = App.OnTitle();
        Assert.True(App.RunUntil(() => Bracket.BracketTeams.Count(team => team != null) == 15), "the bracket's teams are back");
        Assert.Equal(1, Bracket.CurrentRound);
        Assert.False(Bracket.CanContinue);
        Assert.True(Bracket.TimeToNextTournament > 0);
        ui = KnockoutTab(app).DailyBracketUI;
        Assert.True(ui.DailyBracketPendingState.activeSelf);
        Assert.False(ui.StartDailyBracketState.activeSelf);

        long premium = Premium;
        var claim = new ClaimDailyBracketConsolationRequest();
        App.Complete(claim.Run());
        Assert.True(claim.IsSuccessful);
        Assert.Equal(premium + AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().DailyBracketRoundRewards[0], Premium);
        var again = new ClaimDailyBracketConsolationRequest();
        App.Complete(again.Run());
        Assert.False(again.IsSuccessful);
        Assert.Equal(premium + AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().DailyBracketRoundRewards[0], Premium);
    }

    // The headlines of the screen after a bracket match: the text the talking heads show, if any
    private static string Headline(App app)
    {
        var headlines = (UiDailyBracketNewsHeadlines)app.Host.Add(typeof(UiDailyBracketNewsHeadlines));
        TestScene.Frames(1);
        var heads = headlines.TalkingHeads;
        return heads.gameObject.activeSelf ? heads.TextLocaliser.GetComponent<Text>().text : null;
    }

    [Fact]
    public void NewsHeadlinesTellOfALostAndOfAWonBracketOnce()
    {
        var app = App.OnTitle();
        var strings = AppManager.DatabaseManager.LanguageDatabase;
        StartBracket();
        PlayRound(0, 14);
        Assert.Contains(Headline(app), Enumerable.Range(1, 8).Select(i => strings.Translate("News_BracketLoss" + i)));
        Assert.Null(Headline(app));

        StartBracket();
        for (int round = 0; round < DailyBracketManager.NumRoundsInTournament; round++)
        {
            Assert.Null(Headline(app));
            PlayRound(28, 14);
        }
        int shown = AppManager.TrackingManager.Storage.GetInt("rg:ntc", 0);
        var headlines = (UiDailyBracketNewsHeadlines)app.Host.Add(typeof(UiDailyBracketNewsHeadlines));
        TestScene.Frames(1);
        Assert.Contains(headlines.TalkingHeads.TextLocaliser.GetComponent<Text>().text, Enumerable.Range(1, 10).Select(i => strings.Translate("News_BracketWin" + i)));
        headlines.TalkingHeads.OnTapToContinue();
        Assert.False(headlines.TalkingHeads.gameObject.activeSelf);
        Assert.Equal(shown + 1, AppManager.TrackingManager.Storage.GetInt("rg:ntc", 0));
        Assert.Null(Headline(app));
    }

    // The gifts screen of the store popup on a new day, its three gifts laid out as the scene has them (an icon for
    // each currency) by the time the day's gifts come
    private static UiDailyGiftManager GiftsScreen(App app)
    {
        var gifts = (UiDailyGiftManager)app.Host.Add(typeof(UiDailyGiftManager));
        gifts.PossiblePrizes = Enumerable.Range(0, 3).Select(i =>
        {
            var parent = TestScene.UiObject("Gift" + i, gifts.transform);
            Func<string, GameObject> icons = name =>
            {
                var icon = TestScene.UiObject(name, parent.transform);
                foreach (string currency in Enum.GetNames(typeof(CurrencyType)))
                {
                    TestScene.UiObject(currency, icon.transform);
                }
                return icon;
            };
            return new UiDailyGiftManager.GiftConfig
            {
                Parent = parent,
                ActiveState = TestScene.UiObject("Active", parent.transform),
                ReceivedState = TestScene.UiObject("Received", parent.transform),
                ActiveIconParent = icons("ActiveIcons"),
                ReceivedIconParent = icons("ReceivedIcons")
            };
        }).ToArray();
        Assert.True(App.RunUntil(() => AppManager.DailyGiftManager.GiftTimeRemaining() > 0 && gifts.SpeechText.GetComponent<Text>().text != string.Empty), "the day's gifts show");
        return gifts;
    }

    [Fact]
    public void TodaysGiftsAreClaimedOnceIntoTheWalletAndTomorrowsWaitForTheServersDay()
    {
        var app = App.Launched();
        app.Server.AdvanceTime(TimeSpan.FromDays(1));
        app = App.OnTitle();
        var manager = AppManager.DailyGiftManager;
        var screen = GiftsScreen(app);
        Assert.Equal(0, manager.NumPrizesClaimed());
        Assert.All(screen.PossiblePrizes, gift => Assert.True(gift.ActiveState.activeSelf));

        for (int claim = 1; claim <= 2; claim++)
        {
            int[] before = Enumerable.Range(0, (int)CurrencyType.END).Select(t => AppManager.User.Wallet.GetCurrency((CurrencyType)t)).ToArray();
            screen.OnGiftPressed(claim - 1);
            Assert.True(App.RunUntil(() => manager.NumPrizesClaimed() == claim), "the gift is claimed");
            DailyGift gift = manager.GetLastGiftClaimed();
            Assert.Equal(before[(int)gift.Type] + gift.Amount, AppManager.User.Wallet.GetCurrency(gift.Type));
            Assert.EndsWith(gift.Amount.ToString("N0"), screen.ClaimedPrizeValue.text);
            screen.OnContinuePressed();
            if (claim == 1)
            {
                var shown = screen.PossiblePrizes[manager.DailyGifts.IndexOf(gift)];
                Assert.True(shown.ReceivedState.activeSelf);
                Assert.True(shown.ReceivedIconParent.transform.GetChild((int)gift.Type).gameObject.activeSelf);
            }
        }
        // The day's claims are used: no more gifts until the server's next day
        Assert.Equal(AppManager.DatabaseManager.LanguageDatabase.Translate("DailyGift_SpeechNoGifts"), screen.SpeechText.GetComponent<Text>().text);
        var refused = new ClaimDailyGiftRequest();
        App.Complete(refused.Run());
        Assert.False(refused.IsSuccessful);
        Assert.Equal(2, manager.NumPrizesClaimed());

        app.Server.AdvanceTime(TimeSpan.FromDays(1));
        app = App.OnTitle();
        screen = GiftsScreen(app);
        Assert.Equal(0, AppManager.DailyGiftManager.NumPrizesClaimed());
        Assert.Equal(AppManager.DatabaseManager.LanguageDatabase.Translate("DailyGift_Speech3Gifts"), screen.SpeechText.GetComponent<Text>().text);

        string guid = app.Server.AddGlobalGift(new Dictionary<string, object> { { "pc", 25L } });
        long premium = Premium;
        var global = new ClaimGlobalGiftRequest();
        App.Complete(global.Run(guid));
        Assert.True(global.IsSuccessful);
        Assert.Equal(premium + 25, Premium);
        var twice = new ClaimGlobalGiftRequest();
        App.Complete(twice.Run(guid));
        Assert.False(twice.IsSuccessful);
        Assert.Equal(premium + 25, Premium);
    }
}
