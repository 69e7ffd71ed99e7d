using System.Collections.Generic;
using System.Linq;
using CF.Online;
using UnityEngine;
using Xunit;

/// <summary>
/// Division tournaments and their leaderboards. The user's rivals are other teams of the same
/// division, on other devices (AllianceTests.OtherTeam).
/// </summary>
public class TournamentTests
{
    // Far more points than any other test scores in a tournament: these teams lead their division
    private const int RivalPoints = 500000000;
    private const int UserPoints = 400000000;

    [Fact]
    public void MatchResultMovesTheUsersScoreAndRank()
    {
        var app = OnTitleInDivisionFour();
        MultiplayerManager tournaments = AppManager.MultiplayerManager;
        var rival = new AllianceTests.OtherTeam(app, "CHASERS");
        Post(rival, RivalPoints);

        Play(UserPoints);
        Assert.True(tournaments.IsInTournament);
        RefreshLeaderboard();
        Assert.Equal(2, tournaments.CurrentRank);
        Assert.Equal(new[] { "CHASERS", AppManager.User.Name }, tournaments.TopScores.Take(2).Select(s => s.Name));
        long score = tournaments.UserScore.Score;

        Play(200000000);
        RefreshLeaderboard();
        Assert.Equal(1, tournaments.CurrentRank);
        Assert.Equal(score + 200000000, tournaments.UserScore.Score);
        Assert.True(tournaments.TopScores[0].IsUser);
        Assert.Equal(1, tournaments.CurrentTier);
    }

    [Fact]
    public void InfoPopupShowsTheDivisionsThePrizesAndTheRankings()
    {
        var app = OnTitleInDivisionFour();
        MultiplayerManager tournaments = AppManager.MultiplayerManager;
        Post(new AllianceTests.OtherTeam(app, "FIRSTS"), RivalPoints);
        Post(new AllianceTests.OtherTeam(app, "SECONDS"), RivalPoints - 1);
        Play(UserPoints);
        RefreshLeaderboard();

        AppManager.AppState.TournamentInfoLaunchTab = AppState.TournamentInfoLaunchTabs.Divisions;
        var info = AllianceTests.Popup<UITournamentInfoPopupManager>(app, "TournamentInfoPopup");
        // The three tabs' contents wait hidden, each filled when shown
        foreach (MonoBehaviour content in new MonoBehaviour[] { info.DivisionsContent, info.PrizesContent, info.RankingsContent })
        {
            content.gameObject.SetActive(false);
        }
        var divisions = info.DivisionsContent;
        divisions.UserIdentifiers = Enumerable.Range(0, 4).Select(i => new GameObject("You")).ToArray();
        divisions.Helmets = Enumerable.Range(0, 4).Select(i => AllianceTests.Prefab<UiTeamHelmetPopulator>(app)).ToArray();
        divisions.DivisionPrestigeLevels = Enumerable.Range(0, 4).Select(i => new GameObject("Prestige").AddComponent<MelriLor.UI.SmartText>()).ToArray();
        info.RankingsContent.Top3Ranks = Enumerable.Range(0, 3).Select(i => AllianceTests.Prefab<UiLeaderboardEntryPopulator>(app)).ToArray();
        var rankings = AllianceTests.Rows<UiLeaderboardEntryPopulator>(app, info.RankingsContent.ScrollContent, info.RankingsContent, 4);
        var prizes = AllianceTests.Rows<UiTournamentPrizePopulator>(app, info.PrizesContent.Content, info.PrizesContent, 4);
        divisions.Populated = false;
        info.PrizesContent.Populated = false;
        info.RankingsContent.Populated = false;
        TestScene.Frames(2);


        // Divisions: the user's marked, each with the prestige it takes
        Assert.True(divisions.gameObject.activeSelf);
        Assert.False(info.PrizesContent.gameObject.activeSelf);
        Assert.False(info.RankingsContent.gameObject.activeSelf);
        Assert.Equal(new[] { false, false, false, true }, divisions.UserIdentifiers.Select(u => u.activeSelf));
        Assert.All(divisions.DivisionPrestigeLevels, level => Assert.Matches(@"^Prestige \d+(-\d+|\+)$", level.GetComponent<UnityEngine.UI.Text>().text));

        // Prizes: the division's tiers, the user's marked
        info.ShowPrizes();
        TestScene.Frames(2);
        Assert.True(info.PrizesContent.gameObject.activeSelf && info.PrizesTab.Selected);
        Assert.False(divisions.gameObject.activeSelf);
        Assert.Equal("Tournament_Division_4", info.PrizesContent.DivisionTitle.Key);
        List<TournamentTier> tiers = tournaments.CurrentTournament.GetPartition(4).Tiers;
        Assert.Equal(tiers.Select(t => t.ID.ToString()), prizes.Take(tiers.Count).Select(p => p.TierText.text));
        Assert.Equal(tiers.Select(t => t.Reward.PremiumCurrency.ToString("N0")), prizes.Take(tiers.Count).Select(p => p.PremiumCurrency.text));
        Assert.Equal("#2 - #3", prizes[1].RankText.text);
        Assert.Equal(tiers.Select(t => t.ID == tournaments.CurrentTier), prizes.Take(tiers.Count).Select(p => p.UserIndicator.activeSelf));

        // Rankings: the top three and the leaderboard by points, the user's line marked
        info.ShowRankings();
        TestScene.Frames(2);
        Assert.True(info.RankingsContent.gameObject.activeSelf && info.Character.activeSelf);
        Assert.False(info.PrizesContent.gameObject.activeSelf);
        // (a team without a name shows a dash)
        Assert.Equal(tournaments.TopScores.Select(s => s.Name == string.Empty ? "-" : s.Name.ToUpper()), info.RankingsContent.Top3Ranks.Select(r => r.TeamNameText.text));
        List<long> points = tournaments.LeaderboardScores.Take(4).Select(s => s.Score).ToList();
        Assert.Equal(points.Select(p => p.ToString("N0")), rankings.Take(points.Count).Select(r => r.PointsText.text));
        Assert.Equal(points.OrderByDescending(p => p), points);
        var own = rankings.Take(points.Count).Single(r => r.RankText.text == "#" + tournaments.CurrentRank);
        Assert.True(own.UserIndicators.All(u => u.activeSelf));
        Assert.Equal("Tournament_Division_4", info.RankingsContent.DivisionName.Key);
    }

    [Fact]
    public void EndedTournamentShowsTheResultAndItsPrizesThenTheNewDivision()
    {
        var app = OnTitleInDivisionFour();
        MultiplayerManager tournaments = AppManager.MultiplayerManager;
        // Rewards of tournaments that other tests ended are claimed first, so that this one's result is the one shown
        foreach (var old in tournaments.PendingResults.ToList())
        {
            App.Complete(new CF.Online.ClaimEventRewardRequest().Run(old));
        }
        // The user has seen its division's popup before
        tournaments.UpdatePreviousDivision();
        Post(new AllianceTests.OtherTeam(app, "WINNERS"), RivalPoints);
        Play(UserPoints);

        // The user's prestige grows into division 3; the tournament ends
        AllianceTests.OtherTeam.Qa(app, "/cf/qa/update_user", new Dictionary<string, object>
        {
            { "user_id", AppManager.User.ID }, { "data", new Dictionary<string, object> { { "prestige_level", 3L } } }
        });
        AllianceTests.EndTournament(app, tournaments.GetTimeRemaining());
        Assert.True(tournaments.ResultReady, "the ended tournament's result is ready");
        Assert.Equal(3, tournaments.CurrentDivision);
        TeamTournamentResult result = tournaments.PendingResults[0];
        Assert.Equal(4, result.UserDivision);

        var popup = AllianceTests.Popup<UiTournamentPopupManager>(app, "TournamentResultsPopup");
        var results = popup.PlayerResultsPopup;
        // The popup's panels wait hidden, each with its animator, and the result's claim goes to this popup
        foreach (MonoBehaviour panel in new MonoBehaviour[] { results, popup.ChangedDivisionPopup, popup.JoinedDivisionPopup })
        {
            panel.gameObject.AddComponent<Animator>();
            panel.gameObject.SetActive(false);
        }
        Object.DestroyImmediate(results.PopUpManager.gameObject);
        results.PopUpManager = popup;
        results.Top3Teams = Enumerable.Range(0, 3).Select(i => AllianceTests.Prefab<UiLeaderboardEntryPopulator>(app)).ToArray();
        popup.ChangedDivisionPopup.DivisionImages = Enumerable.Range(0, 4).Select(i => new GameObject("Division")).ToArray();
        TestScene.Frames(2);

        // The result: rank, points, tier and the prizes won
        Assert.True(results.gameObject.activeSelf);
        Assert.Equal("#" + result.UserScore.Rank, results.UserRank.text);
        Assert.Equal(result.UserScore.Score.ToString("N0"), results.UserScore.text);
        Assert.True(result.UserScore.Score >= UserPoints);
        Assert.Equal(result.UserTier.ID.ToString(), results.PrizeTierText.text);
        Assert.Equal(result.TopScores.Select(t => t.Name == string.Empty ? "-" : t.Name), results.Top3Teams.Take(result.TopScores.Count).Select(t => t.TeamNameText.text));
        var prizes = (UiTournamentResultPrizesPopupManager)app.Host.Add(typeof(UiTournamentResultPrizesPopupManager));
        Assert.Equal("#" + result.UserTier.MinRank, prizes.MinRank.text);
        Assert.Equal("#" + result.UserTier.MaxRank, prizes.MaxRank.text);
        Assert.Equal("#" + result.UserScore.Rank, prizes.UserRank.text);
        Assert.Equal("Tournament_Division_4", prizes.DivisionTitle.Key);
        Assert.EndsWith(" " + result.Reward.PremiumCurrency, prizes.CurrencyReward.GetComponent<UnityEngine.UI.Text>().text);

        long premium = AppManager.User.Wallet.PremiumCurrency;
        results.ClaimPressed();
        Assert.True(App.RunUntil(() => !tournaments.HasResult), "the prize is claimed");
        Assert.Equal(premium + result.Reward.PremiumCurrency, AppManager.User.Wallet.PremiumCurrency);

        // The result's exit animation ends with this event: the new division shows
        Assert.Contains("Exit", results.GetComponent<Animator>().Triggers);
        popup.OutAnimationFinished();
        TestScene.Frames(1);
        Assert.False(results.gameObject.activeSelf);
        Assert.True(popup.ChangedDivisionPopup.gameObject.activeSelf);
        Assert.Equal("Tournament_Division_3", popup.ChangedDivisionPopup.DivisionName.Key);
        Assert.Equal(new[] { false, false, true, false }, popup.ChangedDivisionPopup.DivisionImages.Select(d => d.activeSelf));
        Assert.False(tournaments.HasNewDivision);

        popup.NextPopup();
        popup.OutAnimationFinished();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible), "the popup closes");

        // The next tournament's games count from none (played in division 4, where the other tests start)
        OnTitleInDivisionFour();
        Play(1);
        Assert.Equal(1, AppManager.MultiplayerManager.GamesPlayed);
    }

    [Fact]
    public void LeaderboardShowsTheDivisionByPointsWithTheUsersLineMarked()
    {
        var app = OnTitleInDivisionFour();
        MultiplayerManager tournaments = AppManager.MultiplayerManager;
        Post(new AllianceTests.OtherTeam(app, "LEADERS"), RivalPoints);
        Play(UserPoints);
        Post(new AllianceTests.OtherTeam(app, "TRAILERS"), 1);
        RefreshLeaderboard();

        var leaderboard = app.GoTo<UiLeaderboardManager>("Tournament");
        leaderboard.LeaderboardEntryPrefab = AllianceTests.Prefab<UiLeaderboardEntryPopulator>(app).gameObject;
        TestScene.Frames(1);
        Assert.True(leaderboard.LeaderboardContent.activeSelf);
        var lines = leaderboard.LeaderboardContent.GetComponentsInChildren<UiLeaderboardEntryPopulator>().ToList();
        Assert.Equal(tournaments.LeaderboardScores.Count, lines.Count);
        Assert.Equal(Enumerable.Range(1, lines.Count).Select(rank => "#" + rank), lines.Select(l => l.RankText.text));
        List<long> points = lines.Select(l => long.Parse(l.PointsText.text, System.Globalization.NumberStyles.AllowThousands)).ToList();
        Assert.Equal(points.OrderByDescending(p => p), points);
        Assert.Equal("LEADERS", lines.First(l => l.TeamNameText.text != "-" && l.PointsText.text == RivalPoints.ToString("N0")).TeamNameText.text);
        Assert.Equal("TRAILERS", lines.Last().TeamNameText.text);
        var own = lines.Single(l => l.RankText.text == "#" + tournaments.CurrentRank);
        Assert.True(own.UserIndicators.All(u => u.activeSelf));
        Assert.All(lines.Where(l => l != own), l => Assert.DoesNotContain(l.UserIndicators, u => u.activeSelf));

        leaderboard.CloseButtonPressed();
        Assert.True(leaderboard.TournamentWindow.activeSelf);
        Assert.False(leaderboard.gameObject.activeSelf);
    }

    [Fact]
    public void TierPrizesScreenListsTheDivisionsPrizes()
    {
        var app = OnTitleInDivisionFour();
        var info = app.GoTo<UiDivisionInfoPopupManager>("Tournament");
        info.OnRewardsPressed();
        Assert.True(info.DivisionRewards.activeSelf);
        Assert.False(info.DivisionTiers.activeSelf);

        var prizes = (UiTierPrizesManager)app.Host.Add(typeof(UiTierPrizesManager));
        prizes.Template = AllianceTests.Prefab<UiTierRewardPopulator>(app).gameObject;
        List<TournamentTier> tiers = AppManager.MultiplayerManager.CurrentTournament.GetPartition(4).Tiers;
        // The scene's rows, one more than the tiers, their populators on a child of each: the one left over goes whole
        for (int i = 0; i <= tiers.Count; i++)
        {
            var row = new GameObject("Row", typeof(RectTransform));
            row.transform.SetParent(prizes.Content.transform, false);
            AllianceTests.Prefab<UiTierRewardPopulator>(app).transform.SetParent(row.transform, false);
        }
        TestScene.Frames(1);
        Assert.Equal("Division 4 PRIZES", prizes.DivisionText.text);
        var rows = prizes.Content.GetComponentsInChildren<UiTierRewardPopulator>().ToList();
        Assert.Equal(tiers.Count, rows.Count);
        Assert.Equal(tiers.Count, prizes.Content.transform.childCount);
        Assert.Equal(tiers.Select(t => string.Format("#{0} - #{1}", t.MinRank, t.MaxRank)), rows.Select(r => r.RankRangeText.text));
        Assert.Equal(tiers.Select(t => t.Reward.PremiumCurrency.ToString("N0")), rows.Select(r => r.PremiumCurrencyAmount.text));
        Assert.Equal(tiers.Select(t => t.Reward.SoftCurrency.ToString("N0")), rows.Select(r => r.SoftCurrencyAmount.text));
        Assert.Equal("#1 - #1", rows[0].RankRangeText.text);

        info.OnDivisionsPressed();
        Assert.True(info.DivisionTiers.activeSelf);
        Assert.False(info.DivisionRewards.activeSelf);
        info.OnClosePressed();
        Assert.True(info.TournamentWindow.activeSelf);
        Assert.False(info.gameObject.activeSelf);
    }

    #region Helpers

    /// <summary>
    /// The app on the Title screen, out of alliances, at prestige 0: in division 4, the one new teams join.
    /// </summary>
    private static App OnTitleInDivisionFour()
    {
        var app = AllianceTests.OnTitleOutOfAlliances();
        Assert.Equal(4, AppManager.MultiplayerManager.CurrentDivision);
        Assert.True(AppManager.MultiplayerManager.TournamentAvailable);
        return app;
    }

    // Plays a tournament match and sends its result, as the match's end does
    private static void Play(int points)
    {
        MatchMeta match = AppManager.CurrentMatchMeta;
        match.SetOpponent(new MultiplayerOpponent(null, 2));
        match.SetScores(28, 14);
        match.SetPointsGained(points);
        var request = new SubmitTournamentMatchResultRequest();
        App.Complete(request.Run());
        Assert.True(request.IsSuccessful);
    }

    private static void Post(AllianceTests.OtherTeam team, int points)
    {
        team.Post("/cf/tournament/result", new Dictionary<string, object>
        {
            { "event", AppManager.MultiplayerManager.CurrentTournament.ID }, { "points", points }, { "won", true }
        });
    }

    private static void RefreshLeaderboard()
    {
        var request = new RefreshLeaderboardsRequest();
        App.Complete(request.Run(AppManager.MultiplayerManager.CurrentTournament.ID));
        Assert.True(request.IsSuccessful);
    }

    #endregion
}
