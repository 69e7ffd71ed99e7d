using System;
using System.Collections.Generic;
using System.Linq;
using CF.Online;
using UnityEngine;
using Xunit;

/// <summary>
/// Alliances (create, search, join, members, roles, requests, settings, leaving) and their
/// chat, treasury, tournaments, leaderboard, rewards and promotion. The other teams are other devices: they
/// call the server stand-in directly, as their apps would.
/// </summary>
public class AllianceTests
{
    #region Membership

    [Fact]
    public void CreateAllianceWithNameIconLocationAndType()
    {
        var app = OnTitleOutOfAlliances();
        var creation = app.GoTo<UiAllianceCreationManager>("AllianceCreation");
        creation.ChangeSceneAllianceCreatedPopup.TargetScene = "AllianceCreatedPopup";
        TestScene.Frames(1);

        // An empty name cannot be sent: only the disabled button shows
        creation.ValidateNameChange("   ");
        Assert.False(creation.CreateButton.activeSelf);
        Assert.True(creation.DisabledButton.activeSelf);

        string name = NewName();
        creation.ValidateNameChange(name.ToLower());
        Assert.True(creation.CreateButton.activeSelf);
        creation.ValidateDescriptionChange("We play hard");
        creation.TypeNextOnClick();

        // The flag's colour and icon, from the alliance colour map
        var chooser = Popup<UiAllianceChooseIconManager>(app, "AllianceChooseIcon");
        AddColumn(chooser.ColorListParent);
        AddColumn(chooser.IconListParent);
        chooser.gameObject.AddComponent<UiBackAfterAnimation>();
        TestScene.Frames(1);
        var colors = chooser.ColorListParent.GetComponentsInChildren<UiAllianceIconSelectionPopulator>();
        Assert.Equal(AppManager.AllianceManager.ColorMap.FlagColors.Length, colors.Length);
        colors[3].OnSelected();
        chooser.IconListParent.GetComponentsInChildren<UiAllianceIconSelectionPopulator>()[5].OnSelected();
        Assert.Equal(AppManager.AllianceManager.ColorMap.GetFlagColor(3), chooser.CurrentFlag.color);
        chooser.OnChoosePressed();
        Close(chooser.GetComponent<UiBackAfterAnimation>());

        // The location: every region, one selected
        var location = Popup<UiAllianceLocationManager>(app, "AllianceLocation");
        location.PrefabTemplate = Prefab<UiAllianceLocationPopulator>(app).gameObject;
        TestScene.Frames(1);
        var regions = location.Content.GetComponentsInChildren<UiAllianceLocationPopulator>();
        Assert.Equal(AllianceManager.AllianceRegions.Count, regions.Length);
        regions[3].OnButtonPressed();
        Assert.True(regions[3].SelectedNode.activeSelf);
        Assert.False(regions[0].SelectedNode.activeSelf);
        AppManager.TransitionManager.BackPressed();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible));
        Assert.Equal("Alliances_Location_EUS", creation.SelectedRegionText.Key);

        creation.CreateAllianceOnClick();
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "AllianceCreatedPopup"), "the created popup shows");
        AllianceData alliance = AppManager.AllianceManager.Alliance;
        Assert.Equal(name, alliance.Name);
        Assert.Equal("We play hard", alliance.Description);
        Assert.Equal(AllianceType.InviteOnly, alliance.AllianceType);
        Assert.Equal("EUS", alliance.Region);
        Assert.Equal(3, alliance.Color);
        Assert.Equal(5, alliance.Icon);
        Assert.Equal(AllianceRole.Leader, AppManager.AllianceManager.UserRole);
        var created = app.Host.Add(typeof(UiAllianceCreatedPopupManager)) as UiAllianceCreatedPopupManager;
        TestScene.Frames(1);
        Assert.Equal(name, created.AllianceName.text);
    }

    [Fact]
    public void CreationTypeButtonGoesRoundTheRealTypesOnly()
    {
        var app = OnTitleOutOfAlliances();
        var creation = app.GoTo<UiAllianceCreationManager>("AllianceCreation");
        TestScene.Frames(1);
        creation.ValidateNameChange(NewName());

        // Past the last type the button comes back to the first, and the alliance is made with the type shown
        creation.TypeNextOnClick();
        creation.TypeNextOnClick();
        Assert.Equal("Alliances_Public", creation.AllianceTypeText.Key);
        App.Complete(new CreateAllianceRequest().Run());
        Assert.Equal(AllianceType.Open, AppManager.AllianceManager.Alliance.AllianceType);
    }

    [Fact]
    public void ServerRefusesAnAllianceWithoutANameOrWithATakenOne()
    {
        var app = OnTitleOutOfAlliances();
        var other = new OtherTeam(app, "RIVALS");
        string name = NewName();
        other.CreateAlliance(name, AllianceType.Open);

        AllianceManager alliances = AppManager.AllianceManager;
        alliances.ResetPendingOptions();
        alliances.PendingAllianceName = string.Empty;
        var empty = new CreateAllianceRequest();
        App.Complete(empty.Run());
        Assert.False(empty.IsSuccessful);

        alliances.PendingAllianceName = name;
        var taken = new CreateAllianceRequest();
        App.Complete(taken.Run());
        Assert.False(taken.IsSuccessful);
        Assert.False(alliances.UserInAlliance);
    }

    [Fact]
    public void SearchByNameAndOptionsSeeAProfileApplyToAnInviteOnlyAllianceAndJoinAnOpenOne()
    {
        var app = OnTitleOutOfAlliances();
        string tag = NewName();
        var openLeader = new OtherTeam(app, "OPENERS");
        openLeader.CreateAlliance(tag + "OPEN", AllianceType.Open);
        var askLeader = new OtherTeam(app, "ASKERS");
        askLeader.CreateAlliance(tag + "ASK", AllianceType.InviteOnly);

        var search = app.GoTo<UiAllianceSearchManager>("AllianceSearch");
        var rows = SearchRows(app, search, 3);
        // The screen's first search, for any alliance, ends before the user types
        TestScene.Frames(1);
        Assert.True(App.RunUntil(() => !search.SearchingNode.activeSelf), "the first search ended");
        search.OnSearchStringChanged(tag.ToLower());
        Assert.Equal(tag, search.SearchInputField.text);
        search.SearchOnClick();
        Assert.True(App.RunUntil(() => ShownAlliances(rows).Count == 2), "both alliances are found");
        Assert.False(search.NoneFoundNode.activeSelf);

        // The options: only open alliances; the search runs again when the options close
        var options = Popup<UiAllianceSearchOptionsManager>(app, "AllianceSearchOptionsPopup");
        TestScene.Frames(1);
        options.TypeNextOnClick();
        Assert.Equal("Alliances_Public", options.AllianceTypeText.Key);
        AppManager.TransitionManager.BackPressed();
        Assert.True(App.RunUntil(() => ShownAlliances(rows).SequenceEqual(new[] { tag + "OPEN" })), "only the open alliance is found");

        // All types again: the options' type goes round through "all"
        options = Popup<UiAllianceSearchOptionsManager>(app, "AllianceSearchOptionsPopup");
        TestScene.Frames(1);
        options.TypeNextOnClick();
        options.TypeNextOnClick();
        Assert.Equal("Alliances_All", options.AllianceTypeText.Key);
        AppManager.TransitionManager.BackPressed();
        Assert.True(App.RunUntil(() => ShownAlliances(rows).Count == 2), "both alliances are found again");

        // The invite-only alliance's profile, with its leader; asking to join it leaves the user out
        var askRow = rows.First(r => r.Alliance.Name == tag + "ASK");
        Assert.True(askRow.JoinButton.activeSelf);
        askRow.OnAllianceSelected();
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "AllianceProfilePopup" && !AppManager.TransitionManager.LoadInProgress));
        var profile = (UiAllianceProfileManager)app.Host.Add(typeof(UiAllianceProfileManager));
        profile.MemberTemplate = Prefab<UiAllianceMemberPopulator>(app).gameObject;
        // Hidden while its members load, the profile asks for them again when its screen regains focus
        var received = new List<string>();
        app.Server.Received = (path, query) => { lock (received) received.Add(path); };
        TestScene.Frames(1);
        profile.gameObject.SetActive(false);
        App.RunUntil(() => false, 0.5f);
        profile.gameObject.SetActive(true);
        profile.OnSceneRegainedFocus();
        Assert.True(App.RunUntil(() => received.Count(path => path == "/cf/alliance/members") == 2 && !profile.LoadingNode.activeSelf), "the members are loaded again");
        app.Server.Received = null;
        Assert.True(App.RunUntil(() => profile.Content.GetComponentsInChildren<UiAllianceMemberPopulator>().Length == 1), "the profile lists the members");
        Assert.Equal("ASKERS", profile.Content.GetComponentInChildren<UiAllianceMemberPopulator>().TeamNameText.text);
        Assert.Equal(tag + "ASK", profile.AllianceNameText.text);
        profile.OnJoinPressed();
        Assert.True(App.RunUntil(() => profile.DisabledButton.activeSelf), "the join button turns to applied");
        Assert.Equal("Alliances_Applied", profile.DisabledButtonText.Key);
        Assert.False(AppManager.AllianceManager.UserInAlliance);
        Assert.Contains(AppManager.User.ID, Applicants(askLeader));
        AppManager.TransitionManager.BackPressed();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress));

        // Joining the open one from its row
        rows.First(r => r.Alliance.Name == tag + "OPEN").OnJoinAlliancePressed();
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "AllianceJoinedPopup"), "the joined popup shows");
        Assert.Equal(tag + "OPEN", AppManager.AllianceManager.Alliance.Name);
        Assert.Equal(2, AppManager.AllianceManager.Alliance.NumMembers);
        Assert.Equal(AllianceRole.Member, AppManager.AllianceManager.UserRole);
        Assert.DoesNotContain(AppManager.User.ID, Applicants(askLeader));
    }

    [Fact]
    public void QuickJoinPutsTheUserInAnOpenAlliance()
    {
        var app = OnTitleOutOfAlliances();
        new OtherTeam(app, "QUICKS").CreateAlliance(NewName(), AllianceType.Open);

        var join = app.GoTo<UiAllianceJoinManager>("AllianceJoin");
        // The screen first asks for the user's alliance news; the service sends one call at a time
        TestScene.Frames(2);
        App.Complete(new GetUserAllianceMessageRequest().Run());
        join.QuickJoinPressed();
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "AllianceJoinedPopup"), "the joined popup shows");
        Assert.True(AppManager.AllianceManager.UserInAlliance);
        Assert.Equal(AllianceType.Open, AppManager.AllianceManager.Alliance.AllianceType);
    }

    [Fact]
    public void LeaderAcceptsAndRefusesRequestsPromotesDemotesKicksAndMakesAnotherLeader()
    {
        var app = OnTitleOutOfAlliances();
        int id = CreateOwnAlliance(AllianceType.InviteOnly);
        var firsts = new OtherTeam(app, "FIRSTS");
        var seconds = new OtherTeam(app, "SECONDS");
        var thirds = new OtherTeam(app, "THIRDS");
        firsts.Join(id);
        seconds.Join(id);
        thirds.Join(id);

        // The hub's members tab loads the applicants, which its leader sees above the members
        var overview = app.GoTo<UiAllianceOverviewManager>("AllianceOverview");
        overview.MembersScreen.ShowUsersAlliance = true;
        overview.MembersScreen.MemberTemplate = Prefab<UiAllianceMemberPopulator>(app).gameObject;
        Assert.True(App.RunUntil(() => MemberRows(overview.MembersScreen.Content).Count == 4), "the members tab lists the applicants");
        Assert.True(MemberRows(overview.MembersScreen.Content).Take(3).All(r => r.ApplicantNode.activeSelf));

        // The alliance's info: its members, each opening the player's management popup
        overview.InfoSceneChangeButton.TargetScene = "AllianceInfo";
        overview.OnInfoPressed();
        Assert.True(App.RunUntil(() => app.Screen == "AllianceInfo" && !AppManager.TransitionManager.LoadInProgress));
        var info = (UiAllianceMembersManager)app.Host.Add(typeof(UiAllianceMembersManager));
        info.MemberTemplate = Prefab<UiAllianceMemberPopulator>(app).gameObject;
        info.PlayerProfileChangeSceneButton.TargetScene = "AlliancePlayerProfilePopup";
        TestScene.Frames(1);

        var manage = ManagePlayer(app, info, "FIRSTS");
        Assert.True(manage.ManageApplicantButtons.activeSelf);
        manage.OnAcceptPressed();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress), "accepting closes the popup");
        ManagePlayer(app, info, "SECONDS").OnDeclinePressed();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress));
        ManagePlayer(app, info, "THIRDS").OnAcceptPressed();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress));
        Assert.Equal(new[] { "FIRSTS", "THIRDS", AppManager.User.Name }.OrderBy(n => n), MemberNames().OrderBy(n => n));
        Assert.Empty(AppManager.AllianceManager.Alliance.Applicants);
        Assert.Equal(id, AllianceIdOf(firsts));
        Assert.Equal(-1, AllianceIdOf(seconds));
        Assert.Equal(3, MemberRows(info.Content).Count);

        // Promoted to elder, then back to member
        manage = ManagePlayer(app, info, "FIRSTS");
        Assert.True(manage.ManageUserButtons.activeSelf);
        manage.PromotePressed();
        Assert.True(App.RunUntil(() => manage.ManageElderButtons.activeSelf), "the member is an elder");
        Assert.Equal(AllianceRole.Elder, RoleOf(firsts, id));
        manage.DemotePressed();
        Assert.True(App.RunUntil(() => manage.ManageUserButtons.activeSelf), "the elder is a member again");
        Assert.Equal(AllianceRole.Member, RoleOf(firsts, id));
        AppManager.TransitionManager.BackPressed();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress));

        // Kicked, for a reason chosen first
        ManagePlayer(app, info, "THIRDS");
        var remove = Popup<UiAllianceRemoveRequestPopupManager>(app, "AllianceRemoveRequestPopup");
        remove.SelectedButtons = new[] { new GameObject("Reason1"), new GameObject("Reason2") };
        remove.DisabledButtons = new[] { new GameObject("Chosen1"), new GameObject("Chosen2") };
        TestScene.Frames(1);
        remove.KickMemberPressed();
        TestScene.Frames(5);
        Assert.Equal(id, AllianceIdOf(thirds));
        remove.OnReasonPresses(1);
        Assert.True(remove.RemoveMemberActiveButton.activeSelf);
        remove.KickMemberPressed();
        Assert.True(App.RunUntil(() => AllianceIdOf(thirds) == -1), "the member is out");
        Assert.True(App.RunUntil(() => !MemberNames().Contains("THIRDS")));

        // The leadership handed to an elder: the user becomes an elder
        manage = ManagePlayer(app, info, "FIRSTS");
        manage.PromotePressed();
        Assert.True(App.RunUntil(() => manage.ManageElderButtons.activeSelf));
        var makeLeader = Popup<UiAllianceMakeLeaderPopupManager>(app, "AllianceMakeLeaderPopup");
        TestScene.Frames(1);
        Assert.Equal("FIRSTS", makeLeader.TeamName.text);
        makeLeader.MakeLeaderPressed();
        Assert.True(App.RunUntil(() => AppManager.AllianceManager.UserRole == AllianceRole.Elder), "the user is an elder");
        Assert.Equal(AllianceRole.Leader, RoleOf(firsts, id));
        Assert.Equal(AllianceRole.Elder, RoleOf(firsts, id, AppManager.User.ID));
    }

    [Fact]
    public void AcceptedOrKickedTheUserIsToldByTheStatusPopup()
    {
        var app = OnTitleOutOfAlliances();
        var leader = new OtherTeam(app, "DECIDERS");
        string name = NewName();
        int id = leader.CreateAlliance(name, AllianceType.InviteOnly);
        App.JoinAlliance(id);
        Assert.False(AppManager.AllianceManager.UserInAlliance);
        leader.Post("/cf/alliance/respond", new Dictionary<string, object> { { "user_id", AppManager.User.ID }, { "accept", true } });

        var status = OpenAllianceTab(app, "AllianceJoin");
        Assert.True(status.AcceptedPopup.gameObject.activeSelf);
        Assert.False(status.KickedPopup.gameObject.activeSelf);
        Assert.Equal(name, status.AcceptedPopup.AllianceName.text);
        Assert.True(App.RunUntil(() => AppManager.AllianceManager.SyncState == AllianceManager.ServerState.Nsync), "the news is claimed");
        Assert.True(AppManager.AllianceManager.UserInAlliance);
        Assert.Equal(id, AppManager.AllianceManager.Alliance.AllianceId);

        leader.Post("/cf/alliance/kick", new Dictionary<string, object> { { "user_id", AppManager.User.ID }, { "reason", 1 } });
        status = OpenAllianceTab(app, "AllianceOverview");
        Assert.True(status.KickedPopup.gameObject.activeSelf);
        Assert.Equal(name, status.KickedPopup.AllianceName.text);
        Assert.Equal("Alliances_Reason2", status.KickedPopup.RemoveReason.Key);
        Assert.False(AppManager.AllianceManager.UserInAlliance);
        Assert.True(App.RunUntil(() => AppManager.AllianceManager.SyncState == AllianceManager.ServerState.Nsync), "the news is claimed");
        App.Complete(new GetUserAllianceMessageRequest().Run());
        Assert.Null(AppManager.AllianceManager.CurrentAllianceMessage);
    }

    [Fact]
    public void LeaderChangesTheAllianceSettings()
    {
        var app = OnTitleOutOfAlliances();
        int id = CreateOwnAlliance(AllianceType.Open);
        var member = new OtherTeam(app, "WATCHERS");
        member.Join(id);

        app.GoTo<UiAllianceOverviewManager>("AllianceOverview");
        var button = (UiChangeSceneButton)app.Host.Add(typeof(UiChangeSceneButton));
        button.TargetScene = "AllianceSettings";
        button.ButtonPressed();
        Assert.True(App.RunUntil(() => app.Screen == "AllianceSettings" && !AppManager.TransitionManager.LoadInProgress));
        var settings = (UiAllianceSettingsManager)app.Host.Add(typeof(UiAllianceSettingsManager));
        TestScene.Frames(1);
        Assert.True(settings.LeaderInfo.activeSelf);
        Assert.False(settings.NormalInfo.activeSelf);

        settings.ValidateDescriptionChange("New rules");
        settings.TypeNextOnClick();
        Assert.Equal("Alliances_InviteOnly", settings.AllianceTypeText.Key);
        var location = Popup<UiAllianceLocationManager>(app, "AllianceLocation");
        location.PrefabTemplate = Prefab<UiAllianceLocationPopulator>(app).gameObject;
        TestScene.Frames(1);
        location.Content.GetComponentsInChildren<UiAllianceLocationPopulator>()[9].OnButtonPressed();
        AppManager.TransitionManager.BackPressed();
        Assert.True(App.RunUntil(() => settings.LocationText.Key == "Alliances_Location_UKI"), "the settings show the new location");

        settings.CommitChangesPressed();
        Assert.True(App.RunUntil(() => settings.BackAfterAnim.GetComponent<Animator>().Triggers.Contains("Exit")), "the settings close");
        AllianceData alliance = AppManager.AllianceManager.Alliance;
        Assert.Equal("New rules", alliance.Description);
        Assert.Equal(AllianceType.InviteOnly, alliance.AllianceType);
        Assert.Equal("UKI", alliance.Region);
        var seen = (IDictionary<string, object>)member.Post("/cf/alliance/applicants", new Dictionary<string, object>())["alliance"];
        Assert.Equal("New%20rules", seen["description"]);
        Assert.Equal(1L, Convert.ToInt64(seen["application_type"]));
        Assert.Equal("UKI", seen["region"]);
    }

    [Fact]
    public void LeavingHandsTheLeadOnAndTheLastMemberLeavingEndsTheAlliance()
    {
        var app = OnTitleOutOfAlliances();
        int id = CreateOwnAlliance(AllianceType.Open);
        string name = AppManager.AllianceManager.Alliance.Name;
        var stayers = new OtherTeam(app, "STAYERS");
        stayers.Join(id);
        LoadOwnMembers();

        // The leader of a team of two is warned, then leaves: the other member leads
        var leave = LeavePopup(app);
        Assert.True(leave.LeaderNode.activeSelf);
        Assert.False(leave.NormalNode.activeSelf);
        leave.LeaveAlliancePressed();
        Assert.True(App.RunUntil(() => leave.BackAfterAnim.GetComponent<Animator>().Triggers.Contains("Exit")), "the popup closes");
        Assert.False(AppManager.AllianceManager.UserInAlliance);
        UnityEngine.Object.FindObjectOfType<UiAllianceSettingsManager>().OnCloseAnimFinished();
        Assert.True(App.RunUntil(() => app.Screen == "AllianceJoin"), "the user is back on the join screen");
        Assert.Equal(AllianceRole.Leader, RoleOf(stayers, id));

        // Back in, the last one left: leaving ends the alliance
        App.JoinAlliance(id);
        stayers.Post("/cf/alliance/leave", new Dictionary<string, object> { { "alliance_id", id } });
        LoadOwnMembers();
        Assert.Equal(1, AppManager.AllianceManager.Alliance.NumMembers);
        leave = LeavePopup(app);
        Assert.True(leave.NormalNode.activeSelf);
        leave.LeaveAlliancePressed();
        Assert.True(App.RunUntil(() => !AppManager.AllianceManager.UserInAlliance), "the user left");
        Assert.Empty(Search(name));
    }

    [Fact]
    public void DisbandingEndsTheAllianceAndTellsItsMembers()
    {
        var app = OnTitleOutOfAlliances();
        int id = CreateOwnAlliance(AllianceType.Open);
        string name = AppManager.AllianceManager.Alliance.Name;
        var member = new OtherTeam(app, "DISBANDED");
        member.Join(id);

        var disband = new DisbandAllianceRequest();
        App.Complete(disband.Run());
        Assert.True(disband.IsSuccessful);
        Assert.False(AppManager.AllianceManager.UserInAlliance);
        Assert.Empty(Search(name));
        Assert.Equal(-1, AllianceIdOf(member));
        var news = (IDictionary<string, object>)member.Post("/cf/alliance/message", new Dictionary<string, object>())["alliance_message"];
        Assert.Equal("kicked", news["type"]);
    }

    [Fact]
    public void HubMembersTabFollowsTeamsJoiningAndLeaving()
    {
        var app = OnTitleOutOfAlliances();
        int id = CreateOwnAlliance(AllianceType.Open);
        var overview = app.GoTo<UiAllianceOverviewManager>("AllianceOverview");
        var name = (UiAllianceSceneManager)app.Host.Add(typeof(UiAllianceSceneManager));
        overview.MembersScreen.ShowUsersAlliance = true;
        overview.MembersScreen.MemberTemplate = Prefab<UiAllianceMemberPopulator>(app).gameObject;
        Assert.True(App.RunUntil(() => MemberRows(overview.MembersScreen.Content).Count == 1));
        Assert.Equal(AppManager.AllianceManager.Alliance.Name, name.AllianceNameText.text);
        Assert.Equal("Alliances_Leader", MemberRows(overview.MembersScreen.Content)[0].RoleText.Key);

        var joiner = new OtherTeam(app, "JOINERS");
        joiner.Join(id);
        overview.SendMessage("OnSceneRegainedFocus");
        Assert.True(App.RunUntil(() => MemberRows(overview.MembersScreen.Content).Count == 2), "the new member shows");
        Assert.Equal("2/20", overview.MembersScreen.NumMembersText.text);

        joiner.Post("/cf/alliance/leave", new Dictionary<string, object> { { "alliance_id", id } });
        overview.SendMessage("OnSceneRegainedFocus");
        Assert.True(App.RunUntil(() => MemberRows(overview.MembersScreen.Content).Count == 1), "the member who left is gone");
        Assert.Equal("1/20", overview.MembersScreen.NumMembersText.text);
    }

    #endregion

    #region Chat, treasury, tournaments, leaderboard, rewards, promotion

    [Fact]
    public void ChatSendsTheUsersMessagesAndShowsTheOtherMembers()
    {
        var app = OnTitleOutOfAlliances();
        var leader = new OtherTeam(app, "TALKERS");
        int id = leader.CreateAlliance(NewName(), AllianceType.Open);
        var talker = new OtherChat(leader, id);
        // The other member spoke before the user came in: the channel's history shows it
        Assert.True(App.RunUntil(() => { talker.Service(); return talker.Subscribed; }), "the other member is in the alliance's chat");
        talker.Say("Before you came", -60);
        App.JoinAlliance(id);

        app.GoTo<UiAllianceOverviewManager>("AllianceOverview");
        var chat = Chat(app);
        Assert.True(App.RunUntil(() => { talker.Service(); return AppManager.ChatManager.IsInAllianceChat && talker.Subscribed; }), "both are in the alliance's chat");
        Assert.True(App.RunUntil(() => chat.ChatLayout.GetComponentsInChildren<UiChatMessagePopulator>().Any(p => p.MessageText.text == "Before you came")), "the history shows");
        Assert.True(App.RunUntil(() => ((string)MelriLor.Core.Storage.KeyValueStorage.GetValue(ChatManager.ChatHistoryStorageKey, string.Empty)).Contains("Before you came")), "the device keeps the history");

        // Nothing is sent for an empty line
        chat.ChatInput.text = "   ";
        chat.OnClickSend();
        App.RunUntil(() => { talker.Service(); return false; }, 0.2f);
        Assert.Empty(talker.Received);

        chat.ChatInput.text = "Hello team";
        chat.OnClickSend();
        Assert.Equal(string.Empty, chat.ChatInput.text);
        Assert.True(App.RunUntil(() => { talker.Service(); return talker.Received.Any(m => m.Text == "Hello team"); }), "the other member gets the message");
        Assert.Equal(AppManager.User.ID, talker.Received.Last().UserID);

        talker.Say("Welcome aboard");
        Assert.True(App.RunUntil(() => AppManager.ChatManager.Messages.Any(m => m.Text == "Welcome aboard")), "the user gets the other member's message");
        TestScene.Frames(1);
        var lines = chat.ChatLayout.GetComponentsInChildren<UiChatMessagePopulator>().ToList();
        Assert.Equal(new[] { "Hello team", "Welcome aboard" }, lines.Skip(lines.Count - 2).Select(p => p.MessageText.text));
        Assert.Equal("TALKERS", lines.Last().TeamNameText.text);
        Assert.False(chat.NoMessages.activeSelf);
        Assert.False(AppManager.ChatManager.HasNewMessage, "the chat tab has seen its messages");

        // A dropped connection comes back into the alliance's channel; leaving on purpose stays off
        AppManager.ChatManager.OnDisconnected();
        Assert.True(App.RunUntil(() => AppManager.ChatManager.IsInAllianceChat), "back in the chat");
        talker.Say("Still here");
        Assert.True(App.RunUntil(() => AppManager.ChatManager.Messages.Any(m => m.Text == "Still here")), "the channel is joined again");
        AppManager.ChatManager.Disconnect();
        App.RunUntil(() => false, 0.5f);
        Assert.False(AppManager.ChatManager.IsConnected, "a disconnect on purpose does not connect again");
    }

    [Fact]
    public void TreasuryShowsTheWinsAndTheBoostWonFromTheServer()
    {
        var app = OnTitleOutOfAlliances();
        int id = CreateOwnAlliance(AllianceType.Open);
        // The hub's treasury panel
        var treasury = app.GoTo<UiAllianceTreasuryManager>("AllianceOverview");
        Assert.True(App.RunUntil(() => !treasury.LoadingState.activeSelf), "the current treasury event shows");
        Assert.Equal("0", treasury.NextBonusLevelText.text);
        Assert.False(treasury.BoostIcon.gameObject.activeSelf);
        Assert.True(treasury.BoostIcon.NoBoostAvailable.activeSelf);

        // Wins this event, and a boost won in the last one
        OtherTeam.Qa(app, "/cf/qa/alliance_treasury", new Dictionary<string, object>
        {
            { "alliance_id", id }, { "wins", 12 }, { "previous_wins", 6 }, { "boost", 0 }
        });
        var refresh = new RefreshAllianceTreasuryRequest();
        App.Complete(refresh.Run());
        Assert.True(refresh.IsSuccessful);
        TestScene.Frames(2);
        Assert.Equal(12, AppManager.AllianceTreasuryManager.CurrentEvent.Wins);
        Assert.Equal("2", treasury.NextBonusLevelText.text);
        Assert.Equal(20f, treasury.NextBonusBar.maxValue);
        Assert.Equal(12f, treasury.NextBonusBar.value);
        Assert.Equal("12 / 20 wins", treasury.NextBonusWinsText.text);
        Assert.NotEmpty(treasury.TimerText.GetComponent<UnityEngine.UI.Text>().text);
        AllianceBoostDefinition boost = AppManager.AllianceTreasuryManager.PreviousEvent.Boost;
        Assert.NotNull(boost);
        Assert.True(treasury.BoostIcon.gameObject.activeSelf);
        Assert.Equal(boost.GetLocalisedDescriptionForLevel(1), treasury.CurrentBonusInfoText.text);

        // The new boost is shown once, as the rewards tab opens the results popup for it, and claimed
        Assert.True(AppManager.AllianceTreasuryManager.HasNewBoost);
        var results = ResultsPopup(Popup<UiAllianceTournamentResultsPopupManager>(app, "AllianceTournamentResultsPopup"));
        TestScene.Frames(1);
        Assert.True(results.AllianceTreasuryPopup.gameObject.activeSelf);
        Assert.False(results.AllianceResultsPopup.gameObject.activeSelf);
        Assert.Equal(boost.GetLocalisedDescriptionForLevel(1), results.BoostIcon.BoostDescription.text);
        results.ClaimBoost();
        Assert.False(AppManager.AllianceTreasuryManager.HasNewBoost);
        results.OutAnimationFinished();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible), "the popup closes once nothing is left");

        // A member of an alliance with a boost won starts the app again: the boot still ends on the Title
        App.OnTitle();
        Assert.Equal(id, AppManager.AllianceManager.Alliance.AllianceId);
    }

    [Fact]
    public void AllianceTournamentRewardsTabRankingsPrizesAndTheResultClaimedWhenItEnds()
    {
        var app = OnTitleOutOfAlliances();
        var rival = new OtherTeam(app, "RIVALRY");
        string rivalName = NewName();
        rival.CreateAlliance(rivalName, AllianceType.Open);
        int id = CreateOwnAlliance(AllianceType.Open);
        string name = AppManager.AllianceManager.Alliance.Name;
        var teammate = new OtherTeam(app, "TEAMMATE");
        teammate.Join(id);
        AllianceMultiplayerManager tournaments = AppManager.AllianceMultiplayerManager;
        Assert.True(tournaments.TournamentAvailable);
        int eventId = tournaments.CurrentAllianceTournament.ID;
        // Far more points than any other test scores: the two alliances lead
        teammate.Post("/cf/tournament/result", new Dictionary<string, object> { { "event", eventId }, { "points", 9000000 }, { "won", true } });
        rival.Post("/cf/tournament/result", new Dictionary<string, object> { { "event", eventId }, { "points", 8000000 }, { "won", true } });
        // The leaderboard loaded on joining, then again
        Assert.True(App.RunUntil(() => tournaments.HasLeaderboards));
        App.Complete(tournaments.RefreshLeaderboard());

        // The hub's rewards tab: the alliance's rank, points, tier and prize, and the top three
        var overview = app.GoTo<UiAllianceOverviewManager>("AllianceOverview");
        TestScene.Frames(1);
        overview.OnRewardTabPressed();
        var rewards = (UiAllianceRewardsManager)app.Host.Add(typeof(UiAllianceRewardsManager));
        rewards.gameObject.SetActive(false);
        rewards.AllianceRewardsTab = overview.RewardsTab;
        rewards.Top3Ranks = Enumerable.Range(0, 3).Select(i => new GameObject("Rank").AddComponent<UnityEngine.UI.Text>()).ToArray();
        rewards.AllianceLogo = Enumerable.Range(0, 3).Select(i => Prefab<UiAllianceLogoPopulator>(app)).ToArray();
        rewards.PrizeTierShields = Enumerable.Range(0, 3).Select(i => new GameObject("Shield")).ToArray();
        rewards.gameObject.SetActive(true);
        TestScene.Frames(1);
        Assert.True(rewards.InTournamentState.activeSelf);
        Assert.Equal("#1", rewards.AllianceRankText.text);
        Assert.Equal("9,000,000 pts", rewards.AlliancePointsText.text);
        Assert.Equal("1", rewards.PrizeTierText.text);
        Assert.True(rewards.PrizeTierShields[0].activeSelf && !rewards.PrizeTierShields[1].activeSelf);
        Assert.Contains("gold_small/> 100", rewards.CurrentPrizeText.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(name, rewards.Top3Ranks[0].text);
        Assert.Equal(rivalName, rewards.Top3Ranks[1].text);

        // The tournament's info, from the top alliances: its rankings by score, then its prizes
        rewards.TopAlliancesButtonPressed();
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "AllianceRanksPrizes" && !AppManager.TransitionManager.LoadInProgress));
        var info = (UiAllianceTournamentsPopupManager)app.Host.Add(typeof(UiAllianceTournamentsPopupManager));
        info.RankingsContent.Top3Ranks = Enumerable.Range(0, 3).Select(i => Entry(app)).ToArray();
        var rankings = Rows<UiAllianceLeaderboardEntryPopulator>(app, info.RankingsContent.ScrollContent, info.RankingsContent, 3);
        rankings.ForEach(r => r.TierShields = Shields());
        var prizes = Rows<UiAllianceTournamentPrizePopulator>(app, info.PrizesContent.Content, info.PrizesContent, 4);
        prizes.ForEach(p => p.TierShieldSprites = Shields());
        info.RankingsContent.Populated = false;
        info.RankingsContent.Populate();
        TestScene.Frames(2);
        Assert.True(info.RankingsContent.gameObject.activeSelf);
        Assert.False(info.PrizesContent.gameObject.activeSelf);
        Assert.Equal(name, info.RankingsContent.Top3Ranks[0].AllianceNameText.text);
        Assert.True(info.RankingsContent.Top3Ranks[0].UserIndicators.All(u => u.activeSelf));
        Assert.Equal(new[] { "#1", "#2" }, rankings.Take(2).Select(r => r.RankText.text));
        Assert.Equal(new[] { "9,000,000", "8,000,000" }, rankings.Take(2).Select(r => r.PointsText.text));
        Assert.Equal(tournaments.LeaderboardName, info.RankingsContent.TournamentTitleText.Key);

        info.ShowPrizes();
        TestScene.Frames(2);
        Assert.True(info.PrizesContent.gameObject.activeSelf);
        Assert.Equal(new[] { "1", "2", "3" }, prizes.Take(3).Select(p => p.TierText.text));
        Assert.Equal("#2 - #3", prizes[1].RankText.text);
        Assert.True(prizes[0].UserIndicator.activeSelf);
        Assert.False(prizes[1].UserIndicator.activeSelf);
        AppManager.TransitionManager.BackPressed();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress));

        // The tournament ends: the rewards tab shows its result, whose prize is claimed
        EndTournament(app, tournaments.GetTimeRemaining());
        Assert.True(tournaments.ResultReady, "the ended tournament's result is ready");
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "AllianceTournamentResultsPopup" && !AppManager.TransitionManager.LoadInProgress), "the results popup shows");
        long premium = AppManager.User.Wallet.PremiumCurrency;
        var results = ResultsPopup((UiAllianceTournamentResultsPopupManager)app.Host.Add(typeof(UiAllianceTournamentResultsPopupManager)));
        results.AllianceResultsPopup.Top3Alliances = Enumerable.Range(0, 3).Select(i => Entry(app)).ToArray();
        results.AllianceResultsPopup.TierShields = Shields();
        TestScene.Frames(2);
        Assert.True(results.AllianceResultsPopup.gameObject.activeSelf);
        Assert.Equal("#1", results.AllianceResultsPopup.UserAllianceRank.text);
        Assert.Equal("1", results.AllianceResultsPopup.PrizeTierText.text);
        Assert.Equal(name, results.AllianceResultsPopup.Top3Alliances[0].AllianceNameText.text);
        results.ClaimReward();
        Assert.True(App.RunUntil(() => !tournaments.HasResult), "the reward is claimed");
        Assert.Equal(premium + 100, AppManager.User.Wallet.PremiumCurrency);
        // The result panel's exit animation ends with this event: nothing is left to show
        results.OutAnimationFinished();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible), "the popup closes once nothing is left");
    }

    [Fact]
    public void PromotingTheAllianceShowsInItsStatusAndRunsOnceAtATime()
    {
        var app = OnTitleOutOfAlliances();
        CreateOwnAlliance(AllianceType.Open);
        AllianceService alliances = AppManager.OnlineServiceManager.GetCFService<AllianceService>();
        var status = new GetAlliancePromotingStatusRequest();
        App.Complete(status.Run());
        Assert.True(status.IsSuccessful);
        Assert.False(alliances.IsPromoting);

        app.GoTo<UiAllianceSettingsManager>("AllianceSettings");
        var popup = Popup<UiAlliancePromotingPopupManager>(app, "AlliancePromotingPopup");
        TestScene.Frames(1);
        popup.OnPromoteClicked();
        Assert.True(App.RunUntil(() => popup.GetComponent<Animator>().Triggers.Contains("Exit")), "the popup closes once the alliance is promoted");
        Assert.True(alliances.IsPromoting);
        long now = AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.TimeService>().ComputedCurrentServerTimeRaw;
        Assert.InRange(alliances.PromotingEndTimestamp - now, 23 * 3600, 24 * 3600 + 60);

        // A second promotion while one runs is refused
        var again = new AlliancePromotingRequest();
        App.Complete(again.Run());
        Assert.False(again.IsSuccessful);
        status = new GetAlliancePromotingStatusRequest();
        App.Complete(status.Run());
        Assert.True(alliances.IsPromoting);
    }

    #endregion

    #region Helpers

    // The results popup as its prefab holds it: its two panels hidden, the result's panel answering to it
    private static UiAllianceTournamentResultsPopupManager ResultsPopup(UiAllianceTournamentResultsPopupManager results)
    {
        results.AllianceTreasuryPopup.gameObject.SetActive(false);
        results.AllianceResultsPopup.gameObject.SetActive(false);
        UnityEngine.Object.DestroyImmediate(results.AllianceResultsPopup.PopUpManager.gameObject);
        results.AllianceResultsPopup.PopUpManager = results;
        return results;
    }

    // Moves the server's clock past the tournament's end, and the app hears of it at its next refresh
    internal static void EndTournament(App app, int secondsLeft)
    {
        Assert.True(App.RunUntil(() => !AppManager.OnlineServiceManager.IsRefreshing));
        app.Server.AdvanceTime(TimeSpan.FromSeconds(secondsLeft + 1));
        Refresh();
    }

    // The tier shields' art: one sprite a tier
    internal static Sprite[] Shields()
    {
        return Enumerable.Range(1, 4).Select(i => Sprite.Create(Texture2D.whiteTexture, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f))).ToArray();
    }

    private static UiAllianceLeaderboardEntryPopulator Entry(App app)
    {
        var entry = Prefab<UiAllianceLeaderboardEntryPopulator>(app);
        entry.TierShields = Shields();
        return entry;
    }

    // A scrolling list's recycled rows, each holding a T, as the scene's list holds them
    internal static List<T> Rows<T>(App app, ScrollRectContentLayout list, ScrollRectContentPopulator populator, int count) where T : Component
    {
        var rows = new List<T>();
        for (int i = 0; i < count; i++)
        {
            var row = new GameObject("Row", typeof(RectTransform));
            row.transform.SetParent(list.transform, false);
            var entry = Prefab<T>(app);
            entry.transform.SetParent(row.transform, false);
            rows.Add(entry);
        }
        list.Populator = populator;
        return rows;
    }

    /// <summary>
    /// Another member's chat, on its own device: a Photon chat client of the same app in the alliance's channel.
    /// </summary>
    private sealed class OtherChat : ExitGames.Client.Photon.Chat.IChatClientListener
    {
        private readonly ExitGames.Client.Photon.Chat.ChatClient m_client;
        private readonly OtherTeam m_team;
        private readonly string m_channel;

        public readonly List<ChatMessage> Received = new List<ChatMessage>();
        public bool Subscribed;

        public OtherChat(OtherTeam team, int allianceId)
        {
            m_team = team;
            m_channel = allianceId.ToString();
            var config = MelriLor.Core.ConfigManager.Instance.GetConfig<ChatConfig>();
            m_client = new ExitGames.Client.Photon.Chat.ChatClient(this);
            m_client.Connect(config.AppID, config.AppVersion, new ExitGames.Client.Photon.Chat.AuthenticationValues(team.Id.ToString()));
        }

        public void Service()
        {
            m_client.Service();
        }

        // A message written now (or that many seconds from now), on the server's clock as every device keeps it
        public void Say(string text, long seconds = 1)
        {
            var message = ChatMessage.DeserialiseData(new Dictionary<string, object>
            {
                { "id", Guid.NewGuid().ToString("N") }, { "type", (int)AllianceMessageType.User }, { "user_id", m_team.Id },
                { "team_name", m_team.Name }, { "alliance_id", int.Parse(m_channel) }, { "text", text },
                { "timestamp", AppManager.OnlineServiceManager.GetFenbeLioService<MelriLor.FenbeLio.Services.TimeService>().ComputedCurrentServerTimeRaw + seconds }
            });
            m_client.PublishMessage(m_channel, message.Serialize());
        }

        public void OnConnected() { m_client.Subscribe(new[] { m_channel }); }
        public void OnSubscribed(string[] channels, bool[] results) { Subscribed = true; }
        public void OnGetMessages(string channelName, string[] senders, object[] messages)
        {
            Received.AddRange(messages.Select(m => ChatMessage.Deserialise(m as string)).Where(m => m != null && m.UserID != m_team.Id));
        }
        public void DebugReturn(ExitGames.Client.Photon.DebugLevel level, string message) { }
        public void OnDisconnected() { }
        public void OnChatStateChange(ExitGames.Client.Photon.Chat.ChatState state) { }
        public void OnPrivateMessage(string sender, object message, string channelName) { }
        public void OnUnsubscribed(string[] channels) { }
        public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
    }

    private static void LoadOwnMembers()
    {
        AppManager.AllianceManager.SelectedAllianceId = AppManager.AllianceManager.Alliance.AllianceId;
        App.Complete(new GetAllianceMembersRequest().Run());
    }

    private static List<string> Search(string name)
    {
        var search = new SearchAlliancesRequest();
        App.Complete(search.Run(name, (int)AllianceType.None, 0, string.Empty, string.Empty));
        Assert.True(search.IsSuccessful);
        return AppManager.OnlineServiceManager.GetCFService<AllianceService>().FoundAlliances.Select(a => a.Name).ToList();
    }

    // The settings' leave confirmation, over the settings screen
    private static UiAllianceLeavePopupManager LeavePopup(App app)
    {
        AppManager.TransitionManager.ChangeToScreen("AllianceSettings");
        Assert.True(App.RunUntil(() => app.Screen == "AllianceSettings" && !AppManager.TransitionManager.LoadInProgress));
        var settings = (UiAllianceSettingsManager)app.Host.Add(typeof(UiAllianceSettingsManager));
        settings.LeaveAllianceChangeSceneButton.TargetScene = "AllianceJoin";
        TestScene.Frames(1);
        var leave = (UiAllianceLeavePopupManager)app.Host.Add(typeof(UiAllianceLeavePopupManager));
        leave.gameObject.SetActive(false);
        settings.LeavePopup = leave.gameObject;
        settings.LeaveAlliancePressed();
        TestScene.Frames(1);
        return leave;
    }

    // The hub's chat, its two message prefabs as the scene holds them
    private static UiAllianceChatManager Chat(App app)
    {
        var chat = (UiAllianceChatManager)app.Host.Add(typeof(UiAllianceChatManager));
        chat.EvenMessagePrefab = Prefab<UiChatMessagePopulator>(app).gameObject;
        chat.OddMessagePrefab = Prefab<UiChatMessagePopulator>(app).gameObject;
        return chat;
    }

    // The alliance tab from the Campus, as the HUD's button takes it: the join screen, or the hub's chat, shows the user's news
    private static UiAllianceStatusPopupManager OpenAllianceTab(App app, string screen)
    {
        app.GoTo<UiShowHUD>("Campus");
        var button = (UiAllianceChangeSceneButton)app.Host.Add(typeof(UiAllianceChangeSceneButton));
        button.ButtonPressed();
        Assert.True(App.RunUntil(() => app.Screen == screen && !AppManager.TransitionManager.LoadInProgress), "the alliance tab shows");
        if (screen == "AllianceJoin")
        {
            app.Host.Add(typeof(UiAllianceJoinManager));
        }
        else
        {
            Chat(app);
        }
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "AllianceStatusPopup" && !AppManager.TransitionManager.LoadInProgress), "the status popup shows");
        var status = (UiAllianceStatusPopupManager)app.Host.Add(typeof(UiAllianceStatusPopupManager));
        // The popup's two panels wait hidden
        status.AcceptedPopup.gameObject.SetActive(false);
        status.KickedPopup.gameObject.SetActive(false);
        Assert.True(App.RunUntil(() => status.AcceptedPopup.gameObject.activeSelf || status.KickedPopup.gameObject.activeSelf), "a panel shows");
        TestScene.Frames(1);
        return status;
    }

    private static int CreateOwnAlliance(AllianceType type)
    {
        AllianceManager alliances = AppManager.AllianceManager;
        alliances.ResetPendingOptions();
        alliances.PendingAllianceName = NewName();
        alliances.PendingAllianceType = type;
        var request = new CreateAllianceRequest();
        App.Complete(request.Run());
        Assert.True(request.IsSuccessful);
        return alliances.Alliance.AllianceId;
    }

    private static List<UiAllianceMemberPopulator> MemberRows(GameObject list)
    {
        return list.GetComponentsInChildren<UiAllianceMemberPopulator>().ToList();
    }

    private static List<string> MemberNames()
    {
        return AppManager.AllianceManager.Alliance.AllianceMembers.Select(m => m.Name).ToList();
    }

    // Taps a team in the alliance's list: its management popup opens
    private static UiAlliancePlayerManagement ManagePlayer(App app, UiAllianceMembersManager info, string team)
    {
        info.SendMessage("OnSceneRegainedFocus");
        MemberRows(info.Content).First(r => r.Member.Name == team).OnMemberPressed();
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == "AlliancePlayerProfilePopup" && !AppManager.TransitionManager.LoadInProgress), "the player's popup shows");
        var manage = (UiAlliancePlayerManagement)app.Host.Add(typeof(UiAlliancePlayerManagement));
        TestScene.Frames(1);
        Assert.Equal(team, manage.NameText.text);
        return manage;
    }

    private static int AllianceIdOf(OtherTeam team)
    {
        var alliance = team.Post("/cf/alliance/applicants", new Dictionary<string, object>())["alliance"] as IDictionary<string, object>;
        return alliance != null ? Convert.ToInt32(alliance["id"]) : -1;
    }

    private static AllianceRole RoleOf(OtherTeam team, int allianceId, long userId = -1)
    {
        var alliance = (IDictionary<string, object>)team.Post("/cf/alliance/applicants", new Dictionary<string, object>())["alliance"];
        Assert.Equal(allianceId, Convert.ToInt32(alliance["id"]));
        var member = ((IList<object>)alliance["members"]).Cast<IDictionary<string, object>>()
            .First(m => Convert.ToInt64(m["user_id"]) == (userId < 0 ? team.Id : userId));
        return (AllianceRole)Convert.ToInt32(member["role"]);
    }

    // The search's list rows, as the scene's list holds them
    private static List<UiAllianceSearchTemplatePopulator> SearchRows(App app, UiAllianceSearchManager search, int count)
    {
        var rows = new List<UiAllianceSearchTemplatePopulator>();
        for (int i = 0; i < count; i++)
        {
            var row = new GameObject("Row", typeof(RectTransform));
            row.transform.SetParent(search.Content.transform, false);
            var populator = Prefab<UiAllianceSearchTemplatePopulator>(app);
            populator.transform.SetParent(row.transform, false);
            rows.Add(populator);
        }
        search.Content.Populator = search;
        return rows;
    }

    private static List<string> ShownAlliances(List<UiAllianceSearchTemplatePopulator> rows)
    {
        var search = UnityEngine.Object.FindObjectOfType<UiAllianceSearchManager>();
        return rows.Take(search.Content.ElementCount).Where(r => r.Alliance != null).Select(r => r.Alliance.Name).OrderBy(n => n).ToList();
    }

    private static List<long> Applicants(OtherTeam leader)
    {
        var alliance = (IDictionary<string, object>)leader.Post("/cf/alliance/applicants", new Dictionary<string, object>())["alliance"];
        var applications = (IDictionary<string, object>)alliance["applications"];
        return ((IList<object>)applications["users"]).Select(u => Convert.ToInt64(((IDictionary<string, object>)u)["user_id"])).ToList();
    }

    private static int s_names;

    // A name no other alliance has on the server, which lives as long as the test run
    internal static string NewName()
    {
        return "A" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper() + (s_names++);
    }

    /// <summary>
    /// The app on the Title screen, its tutorial done, out of any alliance, at prestige 0 and with the coins to
    /// create an alliance.
    /// </summary>
    internal static App OnTitleOutOfAlliances()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        AllianceManager alliances = AppManager.AllianceManager;
        if (alliances.UserInAlliance)
        {
            App.Complete(new LeaveAllianceRequest().Run());
        }
        if (alliances.CurrentAllianceMessage != null)
        {
            App.Complete(new ClaimUserAllianceMessageRequest().Run());
        }
        Assert.False(alliances.UserInAlliance);
        OtherTeam.Qa(app, "/cf/qa/update_user", new Dictionary<string, object>
        {
            { "user_id", AppManager.User.ID },
            { "data", new Dictionary<string, object> { { "prestige_level", 0L }, { "wallet", new Dictionary<string, object> { { "sc", 5000L } } } } }
        });
        Refresh();
        Assert.Equal(0, AppManager.User.PrestigeLevel);
        return app;
    }

    // The app's refresh of the user's state, as each change of screen starts it
    internal static void Refresh()
    {
        Assert.True(App.RunUntil(() => !AppManager.OnlineServiceManager.IsRefreshing));
        AppManager.OnlineServiceManager.RefreshServices(true);
        Assert.True(App.RunUntil(() => !AppManager.OnlineServiceManager.IsRefreshing), "the refresh ended");
    }

    internal static T Popup<T>(App app, string popup) where T : Component
    {
        AppManager.TransitionManager.ShowPopup(popup);
        Assert.True(App.RunUntil(() => AppManager.TransitionManager.CurrentPopUpName == popup && !AppManager.TransitionManager.LoadInProgress), "showed " + popup);
        return (T)app.Host.Add(typeof(T));
    }

    // The popup's exit animation ends with this event
    private static void Close(UiBackAfterAnimation popup)
    {
        popup.OutAnimationFinished();
        Assert.True(App.RunUntil(() => !AppManager.TransitionManager.IsPopupVisible && !AppManager.TransitionManager.LoadInProgress), "the popup closed");
    }

    // A list entry's prefab, its references filled; it stays outside the list, as a prefab asset does
    internal static T Prefab<T>(App app) where T : Component
    {
        return (T)app.Host.Add(typeof(T));
    }

    // A column of two choices, as the choose icon popup's lists start with
    private static void AddColumn(Transform list)
    {
        var column = new GameObject("Column", typeof(RectTransform));
        column.transform.SetParent(list, false);
        for (int i = 0; i < 2; i++)
        {
            var choice = new GameObject("Choice", typeof(RectTransform));
            choice.transform.SetParent(column.transform, false);
            var populator = choice.AddComponent<UiAllianceIconSelectionPopulator>();
            populator.FlagImage = choice.AddComponent<UnityEngine.UI.Image>();
            populator.SelectedHighlight = new GameObject("Selected");
            populator.SelectedHighlight.transform.SetParent(choice.transform, false);
        }
    }

    /// <summary>
    /// Another team on its own device: a FenbeLio login and a CF team of its own on the same server.
    /// </summary>
    internal sealed class OtherTeam
    {
        private readonly App m_app;
        private readonly string m_session;

        public readonly long Id;
        public readonly string Name;

        public OtherTeam(App app, string name)
        {
            m_app = app;
            Name = name;
            string token = Guid.NewGuid().ToString("N");
            Answer(app.Server.Handle("POST", "/user/v1/create_anonymous", MiniJSON.Json.Serialize(new Dictionary<string, object>
            {
                { "auth", new Dictionary<string, object> { { "type", "guid" }, { "id", "device-" + token }, { "token", token } } },
                { "client_version", "1.0.0" }
            })));
            var login = Answer(app.Server.Handle("POST", "/user/v1/login", MiniJSON.Json.Serialize(new Dictionary<string, object>
            {
                { "auth_type", "guid" }, { "token", token }, { "client_version", "1.0.0" }
            })));
            var user = (IDictionary<string, object>)login["user"];
            m_session = (string)user["session_id"];
            Id = Convert.ToInt64(user["id"]);
            Post("/cf/user/login", new Dictionary<string, object> { { "client_version", "1.0.0" } });
            Post("/user/v1/set_alias", new Dictionary<string, object> { { "alias", name } });
        }

        public IDictionary<string, object> Post(string path, IDictionary<string, object> args)
        {
            return Answer(m_app.Server.Handle("POST", path, MiniJSON.Json.Serialize(args), null, m_session));
        }

        // A QA call, made by a team of its own
        public static IDictionary<string, object> Qa(App app, string path, IDictionary<string, object> args)
        {
            return new OtherTeam(app, "QA").Post(path, args);
        }

        public int CreateAlliance(string name, AllianceType type)
        {
            var answer = Post("/cf/alliance/create", new Dictionary<string, object>
            {
                { "name", name }, { "description", string.Empty }, { "application_type", (int)type }, { "level_req", 0 },
                { "region", string.Empty }, { "logo", 1 }, { "colour", 2 }
            });
            return Convert.ToInt32(((IDictionary<string, object>)answer["alliance"])["id"]);
        }

        public IDictionary<string, object> Join(int allianceId)
        {
            return Post("/cf/alliance/join", new Dictionary<string, object> { { "alliance_id", allianceId } });
        }

        private static IDictionary<string, object> Answer(string json)
        {
            var answer = (IDictionary<string, object>)MiniJSON.Json.Deserialize(json);
            Assert.False(answer.ContainsKey("error"), json);
            return answer;
        }
    }

    #endregion
}
