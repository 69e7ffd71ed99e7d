using System.Collections.Generic;
using System.Linq;
using CF.Online;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Team management: the manage screen, decks, athletes, legends, evolutions, campus, design, name, stats.</summary>
public class TeamTests
{
    private const int QB = 1;          // Morrison, the starting quarterback
    private const int RookieQB = 11;   // a quarterback of a higher rarity, to swap in
    private const int RunningBack = 2; // Cole, the starting running back, of the lowest rarity

    #region Jobs

    [Fact]
    public void ManageScreenShowsTheTeamAndASwapIsSavedWithTheRating()
    {
        var app = Ready(new Dictionary<string, object> { { "athletes", Athletes(Athlete(QB), Athlete(RookieQB)) } });
        TeamStarts(QB);

        var manage = Manage(app, out List<UiAthleteCardPopulator> cards, out UiTeamAthletePositionPopulator[] positions);
        Assert.Equal("MORRISON", cards[0].LastNameText.text);
        var poses = manage.AthleteCardsParent.GetComponentsInChildren<UiAthleteTeamPosePopulator>();
        Assert.True(App.RunUntil(() => poses.All(p => p.AthleteObject.activeSelf)), "the team stands behind its cards");
        Assert.Equal(QB, poses[0].AthleteInstance.Definition.Id);
        Assert.Equal("2", positions[0].TotalOwnedCount.text);
        float rating = AppManager.User.TeamRating;

        manage.LaunchAthleteSelectionPopup(positions[0]);
        var selection = Selection(app, out List<UiAthleteCardPopulator> listed);
        selection.SwapAthlete(listed.First(c => c.AthleteInstance != null && c.AthleteInstance.Definition.Id == RookieQB));
        Assert.Equal(RookieQB, AppManager.User.Team.GetAthlete(AthletePosition.QB).Definition.Id);
        Assert.True(AppManager.User.TeamRating > rating, "the better quarterback raises the rating");

        // Leaving team management saves the team
        ChangeScene(app, "PlayHub");
        App.OnTitle();
        Assert.Equal(RookieQB, AppManager.User.Team.GetAthlete(AthletePosition.QB).Definition.Id);
        // The starting team again, for the tests that follow on this user
        TeamStarts(QB);
    }

    [Fact]
    public void APlaySwappedIntoThePlaybookIsSavedWithTheTeam()
    {
        var app = Ready();
        var manage = Manage(app, out _, out _);
        manage.EditPlayBook();
        Assert.True(App.RunUntil(() => app.Screen == "PlaySelection" && !AppManager.TransitionManager.LoadInProgress), "reached PlaySelection");
        var editor = (UiPlaySelectionManager)app.Host.Add(typeof(UiPlaySelectionManager));
        TestScene.SetField(editor.PlayListParent, "m_populator", editor);
        var cards = new List<UiPlayCard>();
        for (int i = 0; i < AppManager.User.PlayCollection.Count; i++)
        {
            cards.Add(Child<UiPlayCard>(app, TestScene.UiObject("Cell" + i, editor.PlayListParent.transform).transform));
        }
        TestScene.Frames(3);

        // Every regular play of a new team is in its playbook: taking the first out and putting it back moves it last
        long first = (long)AppManager.User.PlayBook.GetPlayIds()[0];
        UiPlayCard card = cards.First(c => c.Play != null && c.Play.Definition.Id == first);
        editor.SwapPlay(card);
        Assert.False(card.EquipButton.Equipped);
        editor.SwapPlay(card);
        editor.ClosePopup();
        // The editor's exit animation ends with this event
        editor.BackAnimation.OutAnimationFinished();
        Assert.True(App.RunUntil(() => app.Screen == "ManageScreen" && !AppManager.TransitionManager.LoadInProgress), "back on the manage screen");

        ChangeScene(app, "PlayHub");
        App.OnTitle();
        List<object> playbook = AppManager.User.PlayBook.GetPlayIds();
        Assert.Equal(PlayBook.NumRegularPlays, playbook.Count);
        Assert.Equal(first, (long)playbook[playbook.Count - 1]);
    }

    [Fact]
    public void EachDeckKeepsItsOwnTeam()
    {
        var app = Ready(new Dictionary<string, object> { { "prestige_level", 3 }, { "athletes", Athletes(Athlete(RookieQB)) } });
        var manage = Manage(app, out List<UiAthleteCardPopulator> cards, out _);
        var decks = (DeckButtonsManager)app.Host.Add(typeof(DeckButtonsManager));
        decks.TeamManagementScreen = manage;
        var buttons = new DeckSelectionButton[CFUser.NumDecks];
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i] = Child<DeckSelectionButton>(app, decks.OffenseButtonRow);
        }
        decks.OffenseButtonRow.TheButtons = buttons;
        TestScene.Frames(1);
        // Decks are open from prestige level 3
        Assert.True(decks.OffenseButtonRow.gameObject.activeSelf);

        CFUser user = AppManager.User;
        int first = user.GetCurrentDeckIndex(CFUser.DeckTypes.Offense);
        int second = (first + 1) % CFUser.NumDecks;
        AthleteInstance firstQB = user.Team.GetAthlete(AthletePosition.QB);
        buttons[second].DeckButtonPressed();
        Assert.True(buttons[second].SelectedBackground.activeSelf);
        AthleteInstance other = user.AthleteCollection.GetAthleteById(firstQB.Definition.Id == QB ? RookieQB : QB);
        user.Team.ReplaceAthlete(user.Team.GetAthlete(AthletePosition.QB), other);

        buttons[first].DeckButtonPressed();
        Assert.Same(firstQB, user.Team.GetAthlete(AthletePosition.QB));
        Assert.Equal(firstQB.Definition.Name.LastName.ToUpper(), cards[0].LastNameText.text);
        buttons[second].DeckButtonPressed();
        Assert.Same(other, user.Team.GetAthlete(AthletePosition.QB));
        Assert.EndsWith(" " + (char)('A' + second), manage.AthleteRibbonText.text);

        // The first deck and a new team's prestige again, for the tests that follow on this user
        buttons[first].DeckButtonPressed();
        Change(new Dictionary<string, object> { { "prestige_level", 0 } });
    }

    [Fact]
    public void InvalidTeamPopupLeadsToTheManageScreen()
    {
        var app = Ready();
        ChangeScene(app, "PlayHub");
        AppManager.TransitionManager.ShowPopup("InvalidTeamPopup");
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.LoadInProgress));
        var popup = (UiInvalidTeamPopupManager)app.Host.Add(typeof(UiInvalidTeamPopupManager));
        popup.GetComponent<UiChangeSceneButton>().TargetScene = "ManageScreen";
        TestScene.Frames(1);

        popup.OnManageTeamClicked();
        Assert.Contains("Exit", popup.GetComponent<Animator>().Triggers);
        // The popup's exit animation ends with this event
        popup.GetComponent<UiBackAfterAnimation>().OutAnimationFinished();
        Assert.True(App.RunUntil(() => app.Screen == "ManageScreen" && !AppManager.TransitionManager.IsPopupVisible), "reached the manage screen");
    }

    [Fact]
    public void AthleteSelectionAndDetailsOfAnAttackerAndADefender()
    {
        var app = Ready(new Dictionary<string, object>
        {
            { "wallet", new Dictionary<string, object> { { "tp", 500 } } },
            { "athletes", Athletes(Athlete(QB), Athlete(RookieQB)) }
        });
        var manage = Manage(app, out List<UiAthleteCardPopulator> cards, out UiTeamAthletePositionPopulator[] positions);
        CFUser user = AppManager.User;

        // The quarterback's details, from its card; the details popup trains it
        AthleteInstance quarterback = user.Team.GetAthlete(AthletePosition.QB);
        manage.LaunchAthleteDetailsPopup(cards[0]);
        var details = Popup<UiAthleteDetailsPopupManager>(app, "FullAthletePopup");
        Assert.Equal(quarterback.Definition.FullName.ToUpper(), details.BioPopulator.FullNameText.text);
        Assert.Equal(quarterback.Level.ToString(), details.CardPopulator.LevelText.text);
        int level = quarterback.Level;
        int points = user.Wallet.TrainingPoints;
        details.LevelUpButtonClicked();
        Assert.True(App.RunUntil(() => user.AthleteCollection.GetAthleteById(quarterback.Definition.Id).Level == level + 1), "trained");
        Assert.True(user.Wallet.TrainingPoints < points, "training costs training points");
        Assert.Equal((level + 1).ToString(), details.CardPopulator.LevelText.text);
        AppManager.TransitionManager.BackPressed();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible), "closed the popup");

        // Another card's own details button shows that card's athlete
        AthleteInstance second = cards[1].AthleteInstance;
        Assert.NotEqual(quarterback.Definition.Id, second.Definition.Id);
        cards[1].OnShowDetailPressed();
        details = Popup<UiAthleteDetailsPopupManager>(app, "FullAthletePopup");
        Assert.Equal(second.Definition.FullName.ToUpper(), details.BioPopulator.FullNameText.text);
        AppManager.TransitionManager.BackPressed();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible), "closed the popup");

        // The middle linebacker, from the defense tab: its selection, then its details from the selection
        manage.ToggleDefensiveAthletes();
        AthleteInstance linebacker = user.Team.GetAthlete(AthletePosition.MLB);
        Assert.Equal(linebacker.Definition.Name.LastName.ToUpper(), cards[0].LastNameText.text);
        Assert.Equal(AthletePosition.MLB, positions[0].AthletePosition);
        manage.LaunchAthleteSelectionPopup(positions[0]);
        var selection = Selection(app, out _);
        Assert.Equal(AthletePosition.MLB, selection.CurrentPosition);
        Assert.Equal(linebacker.Definition.Id, selection.CurrentAthleteInTeam.AthleteInstance.Definition.Id);
        Assert.Equal("AthletePosition_ML_Long_Plural", selection.PositionTextIfNoLegendBonus.Key);

        var button = (UiAthleteDetailsButton)app.Host.Add(typeof(UiAthleteDetailsButton));
        button.OnButtonPressed(selection.CurrentAthleteInTeam);
        details = Popup<UiAthleteDetailsPopupManager>(app, "FullAthletePopup");
        Assert.Equal(linebacker.Definition.FullName.ToUpper(), details.BioPopulator.FullNameText.text);
        Assert.Equal(linebacker.Definition.Name.LastName.ToUpper(), details.CardPopulator.LastNameText.text);
    }

    [Fact]
    public void ALegendIsMadeItsSequenceShownAndTheHallOfLegendsListsIt()
    {
        // Darius Cole, a running back of the lowest rarity: at level 10, his first star makes him a legend
        var app = Ready(new Dictionary<string, object>
        {
            { "wallet", new Dictionary<string, object> { { "sc", 5000 } } },
            { "athletes", Athletes(Athlete(RunningBack, level: 10, dupes: 2)) }
        });
        CFUser user = AppManager.User;
        int recruitPoints = user.Wallet.RecruitPoints;
        var manage = Manage(app, out _, out UiTeamAthletePositionPopulator[] positions);
        manage.LaunchAthleteSelectionPopup(positions[(int)AthletePosition.RB]);
        var selection = Selection(app, out _);
        UiAthleteCardPopulator card = selection.CurrentAthleteInTeam;
        Assert.Equal(RunningBack, card.AthleteInstance.Definition.Id);

        var preview = (UiLegendPopupManager)app.Host.Add(typeof(UiLegendPopupManager));
        preview.AthleteSelectionManager = selection;
        preview.LaunchPopup(card);
        Assert.Equal("+1,000 Prestige Points", preview.PrestigePointsText.text);
        preview.ClosePopup();

        selection.LevelUpButtonClicked(card);
        Assert.True(App.RunUntil(() => app.Screen == "LegendSequencePopup" && !AppManager.TransitionManager.LoadInProgress), "the legend sequence");
        Assert.True(user.AthleteCollection.GetAthleteById(RunningBack).IsLegend);
        var sequence = (UiLegendSequencePopupManager)app.Host.Add(typeof(UiLegendSequencePopupManager));
        // The scene's legend is a model of the athlete prefab
        sequence.LegendAthleteObject = Object.Instantiate(Resources.Load<GameObject>("AthleteModels/Athlete"));
        Assert.True(App.RunUntil(() => sequence.LegendPopupAnimator.Triggers.Contains("Enter")), "the legend came on");
        Assert.Equal("DARIUS", sequence.FirstName.text);
        Assert.True(user.Wallet.RecruitPoints > recruitPoints, "a legend earns recruit points");
        Assert.EndsWith("/> " + (user.Wallet.RecruitPoints - recruitPoints), sequence.RecruitPoints.text);
        sequence.OnContinuePressed();
        Assert.Contains("Tapped", sequence.LegendPopupAnimator.Triggers);
        sequence.OnOkPressed();
        Assert.True(App.RunUntil(() => app.Screen == "AthleteSelection" && !AppManager.TransitionManager.LoadInProgress), "back to the selection");

        // The hall of legends, on the campus: the running backs' wall, then their list
        ChangeScene(app, "Campus");
        var hall = (UiLegendListManager)app.Host.Add(typeof(UiLegendListManager));
        var wall = Child<UiLegendLongCardPopulator>(app, hall.HallOfLegendsRoot.transform);
        wall.Position = AthletePosition.RB;
        var legends = new[] { Child<UiAthleteCardPopulator>(app, hall.LegendListRoot.transform), Child<UiAthleteCardPopulator>(app, hall.LegendListRoot.transform) };
        TestScene.Frames(1);
        Assert.Equal("1/1", wall.NumText.text);
        hall.AthletePositionPressed(wall);
        Assert.True(hall.LegendListRoot.activeSelf);
        Assert.False(hall.HallOfLegendsRoot.activeSelf);
        Assert.Equal("RUNNING BACKS 1/1", hall.PositionHeadingText.text);
        Assert.Equal("COLE", legends[0].LastNameText.text);
        Assert.False(legends[1].gameObject.activeSelf);
        hall.BackButtonPressed();
        Assert.True(hall.HallOfLegendsRoot.activeSelf);
    }

    [Fact]
    public void AStarUpShowsTheEvolutionAndACompletedDreamShowsItsPopup()
    {
        // Morrison (two stars of rarity): at level 10, with a copy of him, his first star is an evolution
        var app = Ready(new Dictionary<string, object>
        {
            { "wallet", new Dictionary<string, object> { { "sc", 5000 } } },
            { "athletes", Athletes(Athlete(QB, level: 10, dupes: 2)) }
        });
        TeamStarts(QB);
        CFUser user = AppManager.User;
        var manage = Manage(app, out _, out UiTeamAthletePositionPopulator[] positions);
        manage.LaunchAthleteSelectionPopup(positions[0]);
        var selection = Selection(app, out _);
        selection.LevelUpButtonClicked(selection.CurrentAthleteInTeam);
        Assert.True(App.RunUntil(() => app.Screen == "StarUp" && !AppManager.TransitionManager.LoadInProgress), "the star up");

        var evo = StarUp(app);
        Assert.True(App.RunUntil(() => evo.GetComponent<Animator>().Triggers.Contains("Enter")), "the athlete came on");
        Assert.Equal(1, user.AthleteCollection.GetAthleteById(QB).EvoLevel);
        Assert.False(user.AthleteCollection.GetAthleteById(QB).IsLegend);
        Assert.True(evo.StarUpHeader.activeSelf);
        Assert.False(evo.LegendHeader.activeSelf);
        Assert.Equal("JAKE", evo.FirstName.text);
        // The star up animation shows the new star with this event
        Assert.False(evo.StarPopulator.Stars[1].gameObject.activeSelf);
        evo.OnStarUp();
        Assert.True(evo.StarPopulator.Stars[1].gameObject.activeSelf);
        evo.OkPressed();
        Assert.Contains("Exit", evo.GetComponent<Animator>().Triggers);
        // The exit animation ends with this event
        evo.OnExit();
        Assert.True(App.RunUntil(() => app.Screen == "AthleteSelection" && !AppManager.TransitionManager.LoadInProgress), "back to the selection");

        // His dream (five wins) done in a match: the progress is told to the server, and its popup follows the match
        user.AthleteCollection.UpdateBeforeMatchDreamCompletion();
        var dream = new AthleteUpdateDreamRequest();
        App.Complete(dream.Run(QB, 1f));
        Assert.True(dream.IsSuccessful);
        Assert.True(user.AthleteCollection.GetAthleteById(QB).IsDreamComplete());
        user.AthleteCollection.UpdateAfterMatchDreamCompletion();
        Assert.Equal(new[] { QB }, user.AthleteCollection.DreamCompletedAthletes.Select(a => a.Definition.Id));

        AppManager.TransitionManager.ChangeToScreen("DreamComplete");
        Assert.True(App.RunUntil(() => app.Screen == "DreamComplete" && !AppManager.TransitionManager.LoadInProgress));
        var popup = (UiDreamCompletePopupManager)app.Host.Add(typeof(UiDreamCompletePopupManager));
        popup.gameObject.AddComponent<Animator>();
        popup.EnterTrigger = "Enter";
        popup.ExitTrigger = "Exit";
        popup.DreamAthleteObject = Object.Instantiate(Resources.Load<GameObject>("AthleteModels/Athlete"));
        popup.DreamCompletion = new[] { Child<Text>(app, popup) };
        Assert.True(App.RunUntil(() => popup.GetComponent<Animator>().Triggers.Contains("Enter")), "the dream athlete came on");
        Assert.Equal("JAKE", popup.FirstName.text);
        Assert.Equal("5/5 WINS", popup.DreamCompletion[0].text.ToUpper());
        popup.OnOkPressed();
        // The mentor explains the first completed dream, once, before the popup goes on
        UiTalkingHeadsManager mentor = popup.DreamContextualNufObj.TalkingHeads;
        while (mentor.IsPlaying)
        {
            mentor.OnTapToContinue();
        }
        Assert.Contains("Exit", popup.GetComponent<Animator>().Triggers);

        // The dream is kept by the server
        App.OnTitle();
        Assert.True(AppManager.User.AthleteCollection.GetAthleteById(QB).IsDreamComplete());
    }

    [Fact]
    public void CampusUpgradesTakeTheirCostAndRaiseTheLevel()
    {
        var app = Ready(new Dictionary<string, object>
        {
            { "wallet", new Dictionary<string, object> { { "sc", 3500 } } },
            { "stadium_level", 1 }, { "training_level", 1 }, { "prestige_level", 1 }
        });
        CFUser user = AppManager.User;
        ChangeScene(app, "Campus");

        // The stadium: level 2 costs 2,000; level 3 waits for prestige 3
        var stadium = Popup<UiCampusStadiumPopupManager>(app, "CampusStadiumPopup", p => p.gameObject.AddComponent<Animator>());
        Assert.Equal("2,500", stadium.StadiumCapacity.text);
        Assert.True(stadium.UpgradeButton.activeSelf);
        stadium.OnUpgradePurchased();
        Assert.True(App.RunUntil(() => stadium.GetComponent<Animator>().Triggers.Contains("UpgradeStadium")), "the stadium was upgraded");
        Assert.Equal(2, user.CurrentStadiumUpgrade.Level);
        Assert.Equal(1500, user.Wallet.SoftCurrency);
        Assert.True(App.RunUntil(() => stadium.StadiumCapacity.text == "5,000"), "the capacity rose");
        Assert.True(stadium.DisabledButton.activeSelf);
        Assert.Equal("Requires prestige 3", stadium.DisabledCost.text);
        AppManager.TransitionManager.BackPressed();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible), "closed the popup");

        // The training ground: level 2 costs 1,000
        var training = Popup<UiCampusTrainingPopupManager>(app, "CampusTrainingPopup", p => p.gameObject.AddComponent<Animator>());
        Assert.Equal("2 training per win", training.LevelCap.text);
        Assert.Equal("Raise to 3", training.NextLevelValue.text);
        training.OnUpgradePurchased();
        Assert.True(App.RunUntil(() => training.GetComponent<Animator>().Triggers.Contains("UpgradeTraining")), "the training ground was upgraded");
        Assert.Equal(2, user.CurrentTrainingUpgrade.Level);
        Assert.Equal(500, user.Wallet.SoftCurrency);
        Assert.True(App.RunUntil(() => training.LevelCap.text == "3 training per win"), "the training rose");

        // What the app keeps is what the server holds
        App.OnTitle();
        Assert.Equal(2, AppManager.User.CurrentStadiumUpgrade.Level);
        Assert.Equal(2, AppManager.User.CurrentTrainingUpgrade.Level);
        Assert.Equal(500, AppManager.User.Wallet.SoftCurrency);
    }

    [Fact]
    public void ACampusUpgradeThatCannotBePaidIsRefusedByThePopupAndByTheServer()
    {
        var app = Ready(new Dictionary<string, object>
        {
            { "wallet", new Dictionary<string, object> { { "sc", 1000 } } },
            { "stadium_level", 1 }, { "training_level", 2 }, { "prestige_level", 1 }
        });
        CFUser user = AppManager.User;
        ChangeScene(app, "Campus");

        // The stadium's level 2 costs 2,000: more than the wallet holds
        var stadium = Popup<UiCampusStadiumPopupManager>(app, "CampusStadiumPopup", p => p.gameObject.AddComponent<Animator>());
        Assert.False(stadium.UpgradeButton.activeSelf);
        Assert.True(stadium.DisabledButton.activeSelf);
        Assert.EndsWith("2,000", stadium.DisabledCost.text);
        stadium.OnUpgradePurchased();
        TestScene.Frames(5);
        Assert.Empty(stadium.GetComponent<Animator>().Triggers);

        var unpaid = new CampusUpgradeRequest();
        App.Complete(unpaid.Run(CampusUpgradeType.Stadium));
        Assert.False(unpaid.IsSuccessful);
        // The training ground's level 3 needs prestige 3
        var early = new CampusUpgradeRequest();
        App.Complete(early.Run(CampusUpgradeType.Training));
        Assert.False(early.IsSuccessful);

        Assert.Equal(1, user.CurrentStadiumUpgrade.Level);
        Assert.Equal(2, user.CurrentTrainingUpgrade.Level);
        Assert.Equal(1000, user.Wallet.SoftCurrency);
    }

    [Fact]
    public void TheLockerRoomShowsTheUniformsLogosAndHelmetAndSavesTheTeamDesignOnLeaving()
    {
        var app = Ready();
        CFUser user = AppManager.User;
        ChangeScene(app, "LockerRoom");
        ColorMap map = AppManager.AthleteFactory.ColorMap;
        ColorMap.TeamColorPallete ours = map.GetTeamColors(user.TeamDesign, user.TeamColor);

        // A colour swatch and a logo of the locker room's lists, in the team's design
        var swatch = (UiUniformColorPopulator)app.Host.Add(typeof(UiUniformColorPopulator));
        swatch.Populate(user.TeamColor, ours.Primary, ours.Secondary);
        swatch.Selected = true;
        swatch.Locked = false;
        Assert.Equal(ours.Primary, swatch.Color1.color);
        Assert.Equal(ours.Secondary, swatch.Color2.color);
        Assert.True(swatch.Highlight.activeSelf);
        Assert.False(swatch.LockedNode.activeSelf);
        var logo = (UiUniformLogoPopulator)app.Host.Add(typeof(UiUniformLogoPopulator));
        logo.Populate(user.TeamLogo, Resources.Load<Texture2D>(map.TeamLogos[user.TeamLogo]), ours.Primary, ours.Secondary);
        Assert.Equal(ours.Primary, logo.Background.color);
        Assert.EndsWith(logo.Logo.texture.name, map.TeamLogos[user.TeamLogo]);

        // The user's helmet, in the team's colours and logo
        var helmet = ((UiUserHelmetPopulator)app.Host.Add(typeof(UiUserHelmetPopulator))).GetComponent<UiTeamHelmetPopulator>();
        Assert.Equal(ours.Primary, helmet.Helmet.PrimaryColor);
        Assert.Equal(ours.Secondary, helmet.Helmet.SecondaryColor);
        Assert.True(helmet.Logo.gameObject.activeSelf);
        var flag = ((UiUserAllianceLogoPopulator)app.Host.Add(typeof(UiUserAllianceLogoPopulator))).GetComponent<UiAllianceLogoPopulator>();
        Assert.Equal(AppManager.AllianceManager.ColorMap.GetFlagColor(AppManager.AllianceManager.Alliance.Color), flag.Flag.color);

        // Leaving the locker room saves the design
        var sent = new List<string>();
        app.Server.Received = (path, headers) => { lock (sent) { sent.Add(path); } };
        try
        {
            ChangeScene(app, "Campus");
            Assert.True(App.RunUntil(() => { lock (sent) { return sent.Contains("/cf/user/update_team_design"); } }), "the design was saved");
        }
        finally
        {
            app.Server.Received = null;
        }
    }

    [Fact]
    public void ANewTeamNameIsSavedAndAnEmptyOneIsRefused()
    {
        var app = Ready();
        CFUser user = AppManager.User;
        ChangeScene(app, "Campus");
        var screen = Popup<UiNameChangeManager>(app, "NameChangePopup");
        Assert.Equal(user.Name, screen.NameInputField.text);

        string name = "EAGLES " + (System.DateTime.Now.Ticks % 1000);
        screen.NameInputField.text = " eagles<> " + name.Substring(7);
        screen.ValidateNameInput(screen.NameInputField);
        Assert.Equal(" EAGLES " + name.Substring(7), screen.NameInputField.text);
        screen.ChangeName();
        Assert.True(App.RunUntil(() => screen.Animator.Triggers.Contains("Exit")), "the name was taken");
        Assert.Equal(name, user.Name);

        // A name with nothing left once checked: the confirm button hides, and the name stays
        screen.NameInputField.text = "<>";
        screen.ValidateNameInput(screen.NameInputField);
        Assert.Equal(string.Empty, screen.NameInputField.text);
        Assert.False(screen.transform.Find("m_confirmButton").gameObject.activeSelf);
        screen.ChangeName();
        TestScene.Frames(3);
        Assert.Equal(name, user.Name);

        // The server keeps the new name, as the team's name
        App.OnTitle();
        Assert.Equal(name, AppManager.User.Name);
    }

    [Fact]
    public void TheTeamStatsPopupShowsTheRatingsOfTheTeamAndItsPlays()
    {
        var app = Ready();
        Manage(app, out _, out _);
        CFUser user = AppManager.User;
        var stats = Popup<UiTeamStatsPopupManager>(app, "TeamStatsPopup", popup =>
        {
            popup.playOffensePopulators = Enumerable.Range(0, 5).Select(i => Child<UiPlayOffenseStatsPopulator>(app, popup.Offense.transform)).ToArray();
            popup.playDefensePopulators = Enumerable.Range(0, 5).Select(i => Child<UiPlayOffenseStatsPopulator>(app, popup.Defense.transform)).ToArray();
            popup.attackersAvgRatings = Enumerable.Range(0, 5).Select(i => Child<UiStatsTeamPlayerPopulator>(app, popup.Team.transform)).ToArray();
            popup.defendersAvgRatings = Enumerable.Range(0, 5).Select(i => Child<UiStatsTeamPlayerPopulator>(app, popup.Team.transform)).ToArray();
            popup.playsPopulators = Enumerable.Range(0, PlayBook.NumRegularPlays).Select(i => Child<UiPlayStatsPopulator>(app, popup.Offense.transform)).ToArray();
            // The popup opens on its offense tab
            popup.Defense.SetActive(false);
            popup.Team.SetActive(false);
            popup.Tutorial.SetActive(false);
        });

        Assert.EndsWith(" " + user.TeamRatingManager.TeamAndPlaysGlobalRating.ToString("F1"), stats.GlobalTeamRating.text);
        AthleteInstance quarterback = user.Team.GetAthlete(AthletePosition.QB);
        Assert.Equal(quarterback.Definition.Name.LastName.ToUpper(), stats.playOffensePopulators[0].NameText.text);
        Assert.Equal(quarterback.Definition.Name.LastName.ToUpper(), stats.attackersAvgRatings[0].NameText.text);
        Assert.Equal(user.Team.GetAthlete(AthletePosition.MLB).Definition.Name.LastName.ToUpper(), stats.defendersAvgRatings[0].NameText.text);
        Assert.Equal(user.PlayBook.GetPlay(0).Definition.Name.ToUpper(), stats.playsPopulators[0].PlayNameText.text);

        stats.OnDefenseTabPressed();
        Assert.True(stats.Defense.activeSelf);
        Assert.False(stats.Offense.activeSelf);
        Assert.True(stats.DefenseTab.Selected);
        stats.OnTeamTabPressed();
        Assert.True(stats.Team.activeSelf);
        // Back goes to the offense tab first, then closes
        stats.OnBackButtonPressed();
        Assert.True(stats.Offense.activeSelf);
    }

    [Fact]
    public void TheCollectScreenShowsEachRecruitedAthleteAndPlayThenGoesToRecruiting()
    {
        var app = Ready(new Dictionary<string, object> { { "wallet", new Dictionary<string, object> { { "gt1", 1 }, { "ntt", 0 } } } });
        // A scout ticket's recruit drafts an athlete and two plays
        var recruit = new RecruitRequest();
        App.Complete(recruit.Run((int)RecruitmentType.Premium));
        Assert.True(recruit.IsSuccessful);
        RecruitmentManager drafts = AppManager.RecruitmentManager;
        Assert.Single(drafts.DraftedAthletes);
        Assert.Equal(2, drafts.DraftedPlays.Count);

        ChangeScene(app, "Collect");
        var collect = (UiCollectManager)app.Host.Add(typeof(UiCollectManager));
        TestScene.Frames(1);
        Assert.Equal("ITEM 1 / 3", collect.ItemCountText.text);
        Assert.True(collect.AthleteCard.activeSelf);
        Assert.Equal(drafts.DraftedAthletes[0].Athlete.Definition.Name.LastName, collect.AthleteCardNameText.text);
        Assert.True(collect.NextButton.activeSelf);

        collect.NextOnClick();
        Assert.False(collect.AthleteCard.activeSelf);
        Assert.True(collect.PlayCard.activeSelf);
        Assert.Equal(drafts.DraftedPlays[0].Play.Definition.Name, collect.PlayCardNameText.text);
        collect.NextOnClick();
        Assert.Equal("ITEM 3 / 3", collect.ItemCountText.text);
        Assert.Equal(drafts.DraftedPlays[1].Play.Definition.Name, collect.PlayCardNameText.text);
        Assert.True(collect.CloseButton.activeSelf);
        Assert.False(collect.NextButton.activeSelf);

        collect.CloseOnClick();
        Assert.True(App.RunUntil(() => app.Screen == "RecruitScreen"), "went on to recruiting");

        // With nothing drafted, it offers its close at once
        drafts.SetDraftedTalent(null, null);
        ChangeScene(app, "Collect");
        collect = (UiCollectManager)app.Host.Add(typeof(UiCollectManager));
        TestScene.Frames(1);
        Assert.True(collect.CloseButton.activeSelf);
        Assert.False(collect.NextButton.activeSelf);
    }

    #endregion

    #region Helpers

    /// <summary>The app on its Title, the tutorial done, and the user's game changed as the QA menu does.</summary>
    private static App Ready(Dictionary<string, object> changes = null)
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        if (changes != null)
        {
            Change(changes);
        }
        return app;
    }

    /// <summary>Changes the user's game on the server, as the QA menu does.</summary>
    private static void Change(Dictionary<string, object> changes)
    {
        var request = new QADebugRequest();
        App.Complete(request.Run((long)AppManager.User.ID, false, changes));
        Assert.True(request.IsSuccessful);
    }

    private static List<object> Athletes(params Dictionary<string, object>[] athletes)
    {
        return athletes.Cast<object>().ToList();
    }

    private static Dictionary<string, object> Athlete(int id, int level = 1, int evo = 0, int dupes = 1, bool legend = false, double dream = 0.0)
    {
        return new Dictionary<string, object>
        {
            { "id", id }, { "level", level }, { "evo_level", evo }, { "num_dupes", dupes }, { "is_legend", legend }, { "dream_progress", dream }
        };
    }

    /// <summary>Puts the athlete in the team (the test user may hold another from an earlier test), saved.</summary>
    private static void TeamStarts(int athleteId)
    {
        AthleteInstance athlete = AppManager.User.AthleteCollection.GetAthleteById(athleteId);
        AppManager.User.Team.InsertAthlete(athlete);
        var request = new UpdateTeamRequest();
        App.Complete(request.Run());
        Assert.True(request.IsSuccessful);
    }

    /// <summary>A scene button changes screen, as the HUD's and the screens' buttons do.</summary>
    private static void ChangeScene(App app, string scene)
    {
        var button = (UiChangeSceneButton)app.Host.Add(typeof(UiChangeSceneButton));
        button.TargetScene = scene;
        button.ButtonPressed();
        Assert.True(App.RunUntil(() => app.Screen == scene && !AppManager.TransitionManager.LoadInProgress), "reached " + scene);
        // A scene change refreshes the user from the server
        Assert.True(App.RunUntil(() => !AppManager.OnlineServiceManager.IsRefreshing), "refreshed");
    }

    /// <summary>A component as the scene holds it, under a parent.</summary>
    private static T Child<T>(App app, Component parent) where T : Component
    {
        var child = (T)app.Host.Add(typeof(T));
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>The manage screen, with its five athlete cards and position buttons, reached from the HUD.</summary>
    private static UiTeamManagement Manage(App app, out List<UiAthleteCardPopulator> cards, out UiTeamAthletePositionPopulator[] positions)
    {
        ChangeScene(app, "ManageScreen");
        var manage = (UiTeamManagement)app.Host.Add(typeof(UiTeamManagement));
        cards = new List<UiAthleteCardPopulator>();
        positions = new UiTeamAthletePositionPopulator[5];
        for (int i = 0; i < 5; i++)
        {
            cards.Add(Child<UiAthleteCardPopulator>(app, manage.AthleteCardsParent.transform));
            positions[i] = Child<UiTeamAthletePositionPopulator>(app, manage.AthleteCardsParent.transform);
            // The athlete standing behind the card: a model of the athlete prefab
            var pose = Child<UiAthleteTeamPosePopulator>(app, manage.AthleteCardsParent.transform);
            pose.AthleteObject = Object.Instantiate(Resources.Load<GameObject>("AthleteModels/Athlete"), pose.transform);
        }
        manage.AthletePositionPopulators = positions;
        TestScene.Frames(2);
        // The screen lists the cards from the last, as they are laid out right to left
        cards.Reverse();
        return manage;
    }

    /// <summary>The star up screen, as its scene holds it: animated, with a model of the athlete and its stars.</summary>
    private static UiEvoPopupManager StarUp(App app)
    {
        var evo = (UiEvoPopupManager)app.Host.Add(typeof(UiEvoPopupManager));
        evo.gameObject.AddComponent<Animator>();
        evo.EnterTrigger = "Enter";
        evo.ExitTrigger = "Exit";
        evo.AthleteObject = Object.Instantiate(Resources.Load<GameObject>("AthleteModels/Athlete"));
        evo.StarPopulator.Stars = Enumerable.Range(0, 5).Select(i => Child<Image>(app, evo.StarPopulator)).ToArray();
        return evo;
    }

    /// <summary>A popup's component, put in the popup's scene once it is shown.</summary>
    private static T Popup<T>(App app, string popup, System.Action<T> asTheSceneHoldsIt = null) where T : Component
    {
        if (AppManager.TransitionManager.CurrentPopUpName != popup)
        {
            AppManager.TransitionManager.ShowPopup(popup);
        }
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == popup && !AppManager.TransitionManager.LoadInProgress), "showed " + popup);
        var component = (T)app.Host.Add(typeof(T));
        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(component.gameObject, UnityEngine.SceneManagement.SceneManager.GetSceneByName(popup));
        if (asTheSceneHoldsIt != null)
        {
            asTheSceneHoldsIt(component);
        }
        TestScene.Frames(1);
        return component;
    }

    /// <summary>The athlete selection screen, its list holding a card for each athlete of the position.</summary>
    private static UiAthleteSelectionManager Selection(App app, out List<UiAthleteCardPopulator> listed)
    {
        Assert.True(App.RunUntil(() => app.Screen == "AthleteSelection" && !AppManager.TransitionManager.LoadInProgress), "reached AthleteSelection");
        var selection = (UiAthleteSelectionManager)app.Host.Add(typeof(UiAthleteSelectionManager));
        TestScene.SetField(selection.AthleteListParent, "m_populator", selection);
        listed = new List<UiAthleteCardPopulator>();
        for (int i = 0; i < 4; i++)
        {
            // A cell of the list, holding a card
            var cell = TestScene.UiObject("Cell" + i, selection.AthleteListParent.transform);
            listed.Add(Child<UiAthleteCardPopulator>(app, cell.transform));
        }
        TestScene.Frames(3);
        return selection;
    }

    #endregion
}
