using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CF.Online;
using CF.UI;
using MelriLor.Core;
using UnityEngine;
using Xunit;

/// <summary>The game data and the user (databases, CFUser, the athlete factory, the team rating, the records).</summary>
public class DataTests
{
    #region Job 1: the databases
    [Fact]
    public void DatabasesComeFromTheServerThenFromTheDeviceUntilTheServerHasANewerVersion()
    {
        var app = App.OnTitle();
        try
        {
            // The device keeps the server's data; a copy at the server's version is what the next start reads
            var dump = ShippedDump("athlete_database");
            Entry(dump, "athlete_database", 0)["first_name"] = "Cached";
            AppManager.DatabaseManager.AthleteDatabase.LoadFromData(dump);
            App.OnTitle();
            Assert.Equal("Cached", AppManager.DatabaseManager.AthleteDatabase[1].Name.FirstName);
            Assert.Equal("Cached", AppManager.User.Team.GetAthlete(AthletePosition.QB).Definition.Name.FirstName);

            // An older copy is replaced by the server's, on the device too
            dump["version"] = 0L;
            AppManager.DatabaseManager.AthleteDatabase.LoadFromData(dump);
            App.OnTitle();
            Assert.Equal("Jake", AppManager.DatabaseManager.AthleteDatabase[1].Name.FirstName);
            var saved = ScriptableObject.CreateInstance<AthleteDatabase>();
            saved.LoadVersion();
            Assert.Equal(1, saved.Version);
            Assert.Equal("Jake", saved[1].Name.FirstName);
            Assert.Equal(12, saved.Count);
        }
        finally
        {
            File.Delete(AthleteDatabase.StoragePath);
        }
    }

    [Fact]
    public void AnUnreadableDeviceCopyIsFetchedAgainAndWithoutTheServerTheShippedDataIsUsed()
    {
        var app = App.OnTitle();
        File.WriteAllText(PlayDatabase.StoragePath, "not a database");
        App.OnTitle();
        Assert.Equal(14, AppManager.DatabaseManager.PlayDatabase.Count);
        var saved = ScriptableObject.CreateInstance<PlayDatabase>();
        saved.LoadVersion();
        Assert.Equal(2, saved.Version);

        // A start without the server and without a copy on the device reads the data file shipped with the game
        File.Delete(PlayDatabase.StoragePath);
        app.Server.Stop();
        try
        {
            App.Complete(AppManager.DatabaseManager.Load());
        }
        finally
        {
            app.Server.Start(app.Server.Port);
        }
        Assert.True(AppManager.DatabaseManager.ResourcesLoaded);
        Assert.Equal("Hail Mary", AppManager.DatabaseManager.PlayDatabase[8].Name);
        Assert.Equal(12, AppManager.DatabaseManager.AthleteDatabase.Count);

        // Loading again with the server back online (the network state follows the last request)
        App.Complete(AppManager.DatabaseManager.Load());
        Assert.True(NetworkState.IsOnline);
    }
    #endregion Job 1: the databases

    #region Job 2: the user
    [Fact]
    public void TheLoginAnswerFillsTheUserThatTheScreensShow()
    {
        string session = null;
        App.Launched().Server.Received = (path, headers) =>
        {
            if (path == "/cf/user/login")
            {
                session = headers["session-id"];
            }
        };
        var app = App.OnTitle();
        app.Server.Received = null;
        var record = (IDictionary<string, object>)((IDictionary<string, object>)JSON.Deserialise(app.Server.Handle("POST", "/cf/user/login", "{\"client_version\":\"" + Application.version + "\"}", null, session)))["user"];

        CFUser user = AppManager.User;
        var team = (List<object>)record["team"];
        for (int position = 0; position < team.Count; position++)
        {
            Assert.Equal(Convert.ToInt32(team[position]), user.Team.GetAthlete(position).Definition.Id);
        }
        Assert.Equal(((List<object>)record["athletes"]).Count, user.AthleteCollection.Count);
        Assert.Equal(((List<object>)record["plays"]).Count, user.PlayCollection.Count);
        Assert.Equal(((List<object>)record["playbook"]).Select(Convert.ToInt32), user.PlayBook.GetPlayIds().Select(Convert.ToInt32));
        var wallet = (IDictionary<string, object>)record["wallet"];
        Assert.Equal(Convert.ToInt32(wallet["sc"]), user.Wallet.SoftCurrency);
        Assert.Equal(Convert.ToInt32(wallet["pc"]), user.Wallet.PremiumCurrency);

        // The HUD's chips, when refreshed as the screens do, and the athlete popup of a tapped team card
        AppManager.HUD.TopFramePopulator.Refresh();
        TestScene.Frames(1);
        Assert.Equal(user.Wallet.SoftCurrency.ToString("N0"), AppManager.HUD.TopFramePopulator.SoftCurrencyText.text);
        Assert.Equal(user.Wallet.TrainingPoints.ToString("N0"), AppManager.HUD.TopFramePopulator.TrainingPointsText.text);
        AppManager.AppState.SelectedAthlete = user.Team.GetAthlete(AthletePosition.QB);
        var details = (UiAthleteDetailsPopupManager)app.Host.Add(typeof(UiAthleteDetailsPopupManager));
        Assert.Equal(user.Team.GetAthlete(AthletePosition.QB).Definition.Name.LastName.ToUpper(), details.CardPopulator.LastNameText.text);
    }
    #endregion Job 2: the user

    #region Job 3: the athlete factory
    [Fact]
    public void AnAthleteCardShowsTheModelThatTheFactoryMadeFromTheAthletesDefinitionAndLooks()
    {
        var app = App.OnTitle();
        var card = (UiAthleteCardPopulator)app.Host.Add(typeof(UiAthleteCardPopulator));
        AthleteFactory factory = AppManager.AthleteFactory;
        var model = factory.GetComponentInChildren<AthleteModelComponent>(true);
        var colors = Resources.Load<ColorMap>("AthleteModels/AthleteColorMap");

        foreach (AthletePosition position in new[] { AthletePosition.QB, AthletePosition.TE })
        {
            AthleteInstance athlete = AppManager.User.Team.GetAthlete(position);
            card.AthleteInstance = athlete;
            Assert.False(card.CardImage.Image.gameObject.activeSelf);
            Assert.True(App.RunUntil(() => card.CardImage.Image.gameObject.activeSelf, 2f), "the picture was rendered");

            Assert.Equal(athlete.Definition.Name.LastName.ToUpper(), card.LastNameText.text);
            Assert.Equal("Athlete " + athlete.Definition.FullName, model.name);
            Assert.StartsWith("card_", model.GetComponent<Animator>().CurrentState);
            AthleteAppearance looks = AppManager.DatabaseManager.AthleteAppearanceDatabase[athlete.Definition.Id];
            foreach (var toggle in model.GetComponentsInChildren<AthleteModelVisibleToggle>(true))
            {
                Assert.Equal(looks.ObjectVisibilities[toggle.Index], toggle.gameObject.activeSelf);
            }
            var block = new MaterialPropertyBlock();
            model.transform.Find("Body").GetComponent<SkinnedMeshRenderer>().GetPropertyBlock(block);
            Assert.Equal(colors.SkinTints[looks.Textures[0]].Tints[looks.Colors[0]], block.GetColor(AthleteModel.ModelHelpers.SkinTintProp));
        }
    }
    #endregion Job 3: the athlete factory

    #region Job 4: the team rating
    [Fact]
    public void TheTeamRatingFollowsItsAthletesAndPlaysAndChangesWhenTheQuarterbackIsSwapped()
    {
        var app = App.OnTitle();
        CFUser user = AppManager.User;
        var stats = (UiTeamStatsPopupManager)app.Host.Add(typeof(UiTeamStatsPopupManager));
        TestScene.Frames(1);
        float before = user.TeamRating;
        Assert.True(before > 0f);
        Assert.EndsWith(" " + before.ToString("F1"), stats.GlobalTeamRating.text);

        // A recruited quarterback, put in the team from the card selection popup
        AthleteInstance recruit = RecruitService.SyncAthlete(new Dictionary<string, object> { { "id", 11L }, { "level", 1L }, { "evo_level", 0L }, { "num_dupes", 1L } });
        var teamCard = (UiAthleteCardPopulator)app.Host.Add(typeof(UiAthleteCardPopulator));
        teamCard.AthleteInstance = user.Team.GetAthlete(AthletePosition.QB);
        var recruitCard = (UiAthleteCardPopulator)app.Host.Add(typeof(UiAthleteCardPopulator));
        recruitCard.AthleteInstance = recruit;
        var popup = (SelectCardPopupManager)app.Host.Add(typeof(SelectCardPopupManager));
        new GameObject("Canvas").transform.SetParent(popup.transform, false);
        TestScene.Frames(1);
        popup.LaunchPopup(teamCard);
        popup.SetNewCard(recruitCard);
        Assert.Same(recruit, user.Team.GetAthlete(AthletePosition.QB));
        Assert.Same(recruit, teamCard.AthleteInstance);

        UnityEngine.Object.Destroy(stats.gameObject);
        stats = (UiTeamStatsPopupManager)app.Host.Add(typeof(UiTeamStatsPopupManager));
        TestScene.Frames(1);
        Assert.NotEqual(before, user.TeamRating);
        Assert.EndsWith(" " + user.TeamRating.ToString("F1"), stats.GlobalTeamRating.text);
    }
    #endregion Job 4: the team rating

    #region Job 5: the records
    [Fact]
    public void AMatchResultAddsToTheMonthsAndAllTimeRecordsAndANewMonthStartsAgain()
    {
        var app = App.OnTitle();
        CFUser user = AppManager.User;
        // The records start empty here (the server keeps those of the other tests' matches)
        user.AllTimeStats.Deserialize("{}");
        user.MonthlyStats.Deserialize("{}");
        user.NufStep = -1;
        PlayMatch(21, 14, 120);
        PlayMatch(3, 10, 40);
        Assert.Equal(1, user.MonthlyStats.GetValue(StatsSpecialField.MatchesWon));
        Assert.Equal(1, user.MonthlyStats.GetValue(StatsSpecialField.MatchesLost));
        Assert.Equal(24, user.AllTimeStats.GetValue(StatsSpecialField.PointsScored));

        // Last month's record starts again; the all time one goes on
        user.MonthlyStats.StoreValue(StatsSpecialField.CurrentMonth, DateTime.UtcNow.Year * 12 + DateTime.UtcNow.Month - 1);
        PlayMatch(28, 0, 200);
        Assert.Equal(1, user.MonthlyStats.GetValue(StatsSpecialField.MatchesWon));
        Assert.Equal(0, user.MonthlyStats.GetValue(StatsSpecialField.MatchesLost));
        Assert.Equal(2, user.AllTimeStats.GetValue(StatsSpecialField.MatchesWon));

        // The records screen: this month, then all time
        var records = (UiUserRecordsPopulator)app.Host.Add(typeof(UiUserRecordsPopulator));
        records.OverallStats.RowTemplate = app.Host.Add(typeof(UiStatisticRowPopulator)).gameObject;
        records.OffenseStats.RowTemplate = app.Host.Add(typeof(UiStatisticRowPopulator)).gameObject;
        TestScene.Frames(1);
        var wins = records.OverallStats.Content.GetComponentsInChildren<UiStatisticRowPopulator>().First(r => r.RecordName.Key == "StatsRecord_WinRecord");
        Assert.Equal("1/1", wins.MonthlyValue.text);
        Assert.Equal("2/3", wins.OverallValue.text);
        var yards = records.OffenseStats.Content.GetComponentsInChildren<UiStatisticRowPopulator>().First(r => r.RecordName.Key == "StatsRecord_TotalYardsGained");
        Assert.Equal("200.0", yards.MonthlyValue.text);
        Assert.Equal("120.0", yards.OverallValue.text);
    }

    [Fact]
    public void TutorialAndFriendlyMatchesLeaveTheRecordsAlone()
    {
        App.OnTitle();
        CFUser user = AppManager.User;
        // The records start empty here (the server keeps those of the other tests' matches)
        user.AllTimeStats.Deserialize("{}");
        user.MonthlyStats.Deserialize("{}");
        user.NufStep = 3;
        PlayMatch(21, 14, 120);
        Assert.Equal(0, user.AllTimeStats.GetValue(StatsSpecialField.MatchesWon));

        user.NufStep = -1;
        AppManager.CurrentMatchMeta.SetFriendlyOpponent(new CFOpponent());
        try
        {
            PlayMatch(21, 14, 120);
        }
        finally
        {
            AppManager.CurrentMatchMeta.Reset();
        }
        Assert.Equal(0, user.AllTimeStats.GetValue(StatsSpecialField.MatchesWon));
        Assert.Equal(0, user.MonthlyStats.GetValue(StatsSpecialField.MatchesWon));
    }

    // The end of a match (MatchFlowManager's debrief) with the yards its plays gained
    private static void PlayMatch(int userScore, int opponentScore, int passingYards)
    {
        var team = new MatchTeam();
        team.TempStatsRecord.AddValue(true, StatsRecordPlayStyle.ShortPass, StatsFieldForPlay.Yardage, passingYards);
        team.PostMatchTeamUpdate(userScore, opponentScore);
    }
    #endregion Job 5: the records

    private static Dictionary<string, object> ShippedDump(string key)
    {
        return (Dictionary<string, object>)JSON.Deserialise(Resources.Load<TextAsset>(DatabaseManager.DataFolder + key).text);
    }

    private static IDictionary<string, object> Entry(Dictionary<string, object> dump, string key, int index)
    {
        return (IDictionary<string, object>)((List<object>)dump[key])[index];
    }
}
