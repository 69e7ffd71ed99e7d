using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

/// <summary>The match, from Prematch to PostMatch.</summary>
public class MatchTests
{
    private readonly ITestOutputHelper m_output;

    public MatchTests(ITestOutputHelper output)
    {
        m_output = output;
    }

    [Fact]
    public void AWholeMatchIsPlayedFromKickoffThroughFourQuartersToPostMatchAndItsResultIsSent()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        int trainingPoints = AppManager.User.Wallet.TrainingPoints;
        // The team's dreams before the match
        var team = AppManager.User.Team.Attackers.Concat(AppManager.User.Team.Defenders).ToList();
        var before = team.ToDictionary(a => a.Definition.Id, a => a.DreamProgressProportion);
        AppManager.User.AllTimeStats.UpdateCachedRecords();
        AppManager.User.MonthlyStats.UpdateCachedRecords();
        int games = AppManager.User.AllTimeStats.CachedRecord.TotalGames;
        int monthGames = AppManager.User.MonthlyStats.CachedRecord.TotalGames;
        var flow = MatchScene.Open(app, 0);
        flow.NumMatchTimeSeconds = 240f;
        UnityEngine.Random.InitState(3);
        var quarters = new HashSet<int>();
        var possession = new HashSet<bool>();
        int mostDowns = 0;
        int scoreChanges = 0;
        int lastTotal = 0;
        bool played = MatchScene.PlayUntil(flow, () => app.Screen == "PostMatch", 150f, () =>
        {
            MatchScene.TapTheOfferedPlay();
            if (flow.CurrentMatchState == MatchFlowManager.MatchState.ChoosePlay)
            {
                quarters.Add(flow.QuarterIndex);
                possession.Add(flow.UserInPossession);
                mostDowns = Math.Max(mostDowns, flow.DownsCount);
            }
            if (flow.TeamScores != null && flow.TeamScores[0] + flow.TeamScores[1] != lastTotal)
            {
                lastTotal = flow.TeamScores[0] + flow.TeamScores[1];
                scoreChanges++;
            }
        });
        Assert.True(played, "the match ended on PostMatch; it stopped in " + flow.CurrentMatchState + "\n" + string.Join("\n", MatchDebugMenu.TraceLines));

        Assert.Equal(new[] { 0, 1, 2, 3 }, quarters.Where(q => q < 4).OrderBy(q => q));
        Assert.Equal(2, possession.Count);
        Assert.True(mostDowns >= 2, "downs were counted");
        Assert.True(scoreChanges > 0, "points were scored");
        // PostMatch has the score, and the campaign took the result and answered with the user's wallet
        var meta = AppManager.CurrentMatchMeta;
        Assert.Equal(MatchType.Campaign, meta.MatchType);
        Assert.Equal(lastTotal, meta.UserScore + meta.OpponentScore);
        Assert.True(meta.NumMoves > 0 && meta.MatchLength < 600, "the plays and the length of the match were kept");
        Assert.True(AppManager.User.Wallet.TrainingPoints > trainingPoints, "the answer paid the match's training points");

        // A win moves the dreams of wins on a step (a loss leaves them), the plays move the others; the server keeps
        // what the match made of each, and the records counted the match
        var after = team.ToDictionary(a => a.Definition.Id, a => a.DreamProgressProportion);
        foreach (AthleteInstance athlete in team.Where(a => a.GetDream().EventToTest == AthleteDreamEvent.MatchWins))
        {
            int id = athlete.Definition.Id;
            Assert.Equal(Math.Min(1f, before[id] + (meta.UserWon ? 1f / athlete.GetDream().EventAmount : 0f)), after[id], 3);
        }
        Assert.True(team.Any(a => after[a.Definition.Id] != before[a.Definition.Id]), "the match moved a dream on");
        App.OnTitle();
        Assert.Equal(games + 1, AppManager.User.AllTimeStats.CachedRecord.TotalGames);
        Assert.Equal(monthGames + 1, AppManager.User.MonthlyStats.CachedRecord.TotalGames);
        foreach (var dream in after)
        {
            Assert.Equal(dream.Value, AppManager.User.AthleteCollection.GetAthleteById(dream.Key).DreamProgressProportion, 3);
        }
    }

    [Fact]
    public void FastForwardPauseAndResumeThenForfeitEndTheMatchAsALoss()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        int trainingPoints = AppManager.User.Wallet.TrainingPoints;
        var flow = MatchScene.Open(app, 0);
        Assert.True(MatchScene.PlayUntil(flow, () => flow.CurrentMatchState == MatchFlowManager.MatchState.ChoosePlay && flow.CanCardClickBeResolved(), 20f), "the first play is offered");

        // Fast forward doubles the pace of the match; pressed again it goes back
        var fastForward = MatchScene.Get<FastForwardButton>();
        fastForward.ToggleSpeed();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(fastForward.RegularSpeed.activeSelf);
        fastForward.ToggleSpeed();
        Assert.Equal(2f, Time.timeScale);
        Assert.True(fastForward.FastForward.activeSelf);

        // The pause menu stops the match's time; closing it lets it run again
        var pause = MatchScene.Get<MatchPauseMenu>();
        pause.ShowSettings();
        Assert.True(flow.PauseTimeForPopups);
        TestScene.Frames(3);
        Assert.Equal(0f, MatchFlowManager.AnimDeltaTime);
        pause.HideSettings();
        TestScene.Frames(3);
        Assert.False(flow.PauseTimeForPopups);
        Assert.True(MatchFlowManager.AnimDeltaTime > 0f, "the match runs again");

        // Forfeit, from the pause menu and its confirmation: the match ends at once as a loss
        pause.ShowSettings();
        pause.ForfeitMatchButtonPressed();
        Assert.True(pause.ForfeitConfirm.ForfeitConfirmDeployed);
        pause.ForfeitConfirm.ConfirmForfeit();
        Assert.False(pause.SettingsDeployed);
        Assert.True(MatchScene.PlayUntil(flow, () => app.Screen == "PostMatch", 20f), "the forfeit ended the match; it stopped in " + flow.CurrentMatchState);
        Assert.False(AppManager.CurrentMatchMeta.UserWon);
        Assert.Equal(-1, AppManager.CurrentMatchMeta.UserScore);
        Assert.True(AppManager.User.Wallet.TrainingPoints > trainingPoints, "the answer paid the lost match's training points");
    }

    [Fact]
    public void TheResultGoesWithTheRequestOfItsMatchTypeAndTheAnswerMovesTheModeOn()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        var paths = new List<string>();
        app.Server.Received = (path, headers) => { lock (paths) { paths.Add(path); } };
        try
        {
            // A daily bracket match, lost: the bracket ends
            App.Complete(new CF.Online.StartDailyBracketRequest().Run());
            Assert.True(AppManager.DailyBracketManager.CanContinue);
            var flow = MatchScene.Open(app, () => AppManager.CurrentMatchMeta.SetDailyBracketOpponent(AppManager.DailyBracketManager.CurrentOpponent));
            MatchScene.Forfeit(app, flow);
            Assert.Contains("/cf/bracket/result", paths);
            Assert.False(AppManager.DailyBracketManager.CanContinue);

            // A tournament match against an opponent of the table
            CFOpponent opponent = AppManager.DatabaseManager.DailyBracketTeamDatabase.GenerateOpponent(1, -1);
            flow = MatchScene.Open(app, () => AppManager.CurrentMatchMeta.SetOpponent(new MultiplayerOpponent(opponent, 3)));
            Assert.Equal(MatchType.Tournament, AppManager.CurrentMatchMeta.MatchType);
            MatchScene.Forfeit(app, flow);
            Assert.Contains("/cf/tournament/result", paths);
            Assert.DoesNotContain("/cf/campaign/result", paths);
        }
        finally
        {
            app.Server.Received = null;
        }
    }

    [Fact]
    public void SoundsAndCalloutsPlayPerEventAndAScoringPlayShowsItsHighlight()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        var flow = MatchScene.Open(app, 0);
        UnityEngine.Random.InitState(2);
        var sounds = new HashSet<string>();
        var callouts = new HashSet<string>();
        var highlights = new List<string>();
        var calloutsOfTheHighlightedTouchdown = new HashSet<string>();
        var callout = MatchScene.Get<MatchCallout>();
        bool scored = MatchScene.PlayUntil(flow, () => highlights.Count > 0 && flow.CurrentMatchState == MatchFlowManager.MatchState.ChooseConversionPlay, 120f, () =>
        {
            MatchScene.TapTheOfferedPlay();
            foreach (var source in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.clip != null))
            {
                sounds.Add(source.clip.name);
            }
            if (callout.TextCalloutRoot.activeSelf)
            {
                callouts.Add(callout.CalloutText.text);
            }
            foreach (Transform spawned in callout.PrefabParent)
            {
                (highlights.Count > 0 ? calloutsOfTheHighlightedTouchdown : callouts).Add(spawned.name);
            }
            var sequence = HighlightManager.Instance.IsPlaying ? HighlightManager.Instance.CurrentSequence : null;
            if (sequence != null && !highlights.Contains(sequence.Name))
            {
                highlights.Add(sequence.Name);
            }
        });
        m_output.WriteLine(string.Join(", ", sounds) + "\n" + string.Join(", ", callouts) + "\n" + string.Join(", ", highlights));
        Assert.True(scored, "a touchdown was scored with its highlight");

        var language = AppManager.DatabaseManager.LanguageDatabase;
        Assert.Contains(language.Translate("Match_Callout_GameStart"), callouts);
        Assert.Contains("CalloutPrefabs0(Clone)", callouts);    // first down
        Assert.DoesNotContain("CalloutPrefabs1(Clone)", calloutsOfTheHighlightedTouchdown);    // the touchdown's callout gives way to its highlight
        Assert.Contains(MatchSoundManager.MatchSound.Kick.ToString(), sounds);
        Assert.Contains(MatchSoundManager.MatchSound.FirstDownCallout.ToString(), sounds);
        Assert.Contains(MatchSoundManager.MatchSound.StartOfHighlight.ToString(), sounds);
        Assert.True(sounds.Contains("PositiveHorns1") || sounds.Contains("PositiveHorns2"), "the horns played for the touchdown");
        Assert.Contains(highlights.Last(), new[] { "Rushing Touchdown", "Passing Touchdown" });
    }

    [Fact]
    public void AnAthletesSkillTakesEffectOnlyWhenItsConditionHolds()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        var flow = MatchScene.Open(app, 0);
        Func<bool> offered = () => PlaySelectionSubManager.Instance != null
            && PlaySelectionSubManager.Instance.CurrentSubState == PlaySelectionSubManager.PlaySelectionSubState.UserOffense_ConfirmOrChange;
        Assert.True(MatchScene.PlayUntil(flow, offered, 60f, () =>
        {
            if (!offered())
            {
                MatchScene.TapTheOfferedPlay();
            }
        }), "the user's play is offered");
        MatchAthlete athlete = Enumerable.Range(0, 11).Select(flow.TheTeams[0].GetMatchAthlete).First(a => a != null && a.HasClashOpponent);
        var skills = AppManager.DatabaseManager.SkillDatabase;
        var hotHands = new MatchAthleteSkill(athlete, skills.GetDefinitionByIndex(0));    // always, +10% short pass
        var rally = new MatchAthleteSkill(athlete, skills.GetDefinitionByIndex(1));       // once charged three times, and used
        MatchSkillManager.Instance.AddSkill(hotHands);
        MatchSkillManager.Instance.AddSkill(rally);
        int shortPass = athlete.GetClashStat(AthleteStyle.ShortPass);

        MatchSkillManager.Instance.CheckAndActivateSkills(hotHands.ConditionCheckAdjusted, 0, true);
        MatchSkillManager.Instance.CheckAndActivateSkills(rally.ConditionCheckAdjusted, 0, true);
        Assert.True(hotHands.IsCurrentlyActive);
        Assert.True(athlete.GetClashStat(AthleteStyle.ShortPass) > shortPass, "the skill raised the athlete's short pass");
        Assert.False(rally.IsCurrentlyActive);
        rally.AddCharge(2);
        Assert.False(rally.IsCurrentlyActive);
        rally.AddCharge(1);
        Assert.Equal(rally.SkillChargeThreshold, rally.SkillChargeLevel);
        Assert.True(rally.ActivateUserSkill());
        MatchSkillManager.Instance.CheckAndActivateSkills(rally.ConditionCheckAdjusted, 0, true);
        Assert.True(rally.IsCurrentlyActive, "a used skill stays in effect for its plays");
    }

    [Fact]
    public void TheMoraleBarOfTheSideThatWonThePlayFills()
    {
        var app = App.OnTitle();
        App.FinishTutorial();
        var flow = MatchScene.Open(app, 0);
        Assert.True(MatchScene.PlayUntil(flow, () => flow.TheTeams.Length == 2 && flow.TheTeams[0].GetMoraleLevel() + flow.TheTeams[1].GetMoraleLevel() > 0f, 30f, MatchScene.TapTheOfferedPlay),
            "a play was won");

        var play = flow.SelectionManager.MostRecentPlayResolution;
        bool offenceWon = play.TheResult == PlayResult.Success || play.TheResult == PlayResult.CriticalSuccess;
        int winner = offenceWon ? play.PossessionTeam : 1 - play.PossessionTeam;
        float morale = flow.TheTeams[winner].GetMoraleLevel();
        Assert.Equal(offenceWon && play.TheResult == PlayResult.CriticalSuccess || !offenceWon && play.TheResult == PlayResult.CriticalFailure
            ? AppManager.DatabaseManager.MatchParams.MoraleGainCritSucc : AppManager.DatabaseManager.MatchParams.MoraleGainSuccess, morale);
        Assert.Equal(0f, flow.TheTeams[1 - winner].GetMoraleLevel());
        var bar = flow.MatchElements.MoraleBars[winner];
        Assert.True(MatchScene.PlayUntil(flow, () => Mathf.Approximately(bar.BarFill.fillAmount, morale * 0.01f), 5f), "the bar shows the morale");
    }
}

/// <summary>
/// The Match scene, as its scene file puts it in: the match flow with its screen furniture, the NUF, sound,
/// highlights and the scene's other managers; its lists of references (cards, pips, boxes) get blank children
/// as the prefab's would.
/// </summary>
public static class MatchScene
{
    /// <summary>The scene's object of that type, active or not.</summary>
    public static T Get<T>() where T : Component
    {
        return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<T>(true)).Single();
    }

    /// <summary>Starts the campaign match of a level, goes through Prematch into the Match scene and builds it.</summary>
    public static MatchFlowManager Open(App app, int campaignLevel)
    {
        return Open(app, () => AppManager.CampaignModeManager.StartMatch(campaignLevel));
    }

    /// <summary>Picks the opponent as the mode's screen does, goes through Prematch into the Match scene and builds it.</summary>
    public static MatchFlowManager Open(App app, Action pickOpponent)
    {
        pickOpponent();
        AppManager.TransitionManager.ChangeToScreen("Prematch");
        Assert.True(App.RunUntil(() => app.Screen == "Prematch" && !AppManager.TransitionManager.LoadInProgress), "reached Prematch");
        AppManager.TransitionManager.ChangeToScreen("Match");
        Assert.True(App.RunUntil(() => app.Screen == "Match" && !AppManager.TransitionManager.LoadInProgress), "reached Match");

        app.Run("Scenes/Match.txt");
        // The sound manager's clips, one a sound in the order of MatchSound, and the drum lines' clips
        var sounds = Get<MatchSoundManager>();
        for (int i = 0; i < sounds.AllSounds.Count; i++)
        {
            sounds.AllSounds[i].TheClip.name = ((MatchSoundManager.MatchSound)i).ToString();
        }
        foreach (var set in new[] { sounds.NegativeDrums, sounds.NegativeHorns, sounds.PositiveDrums, sounds.PositiveHorns })
        {
            set.ClipsToRandomise[0].name = set.name + "1";
            set.ClipsToRandomise[1].name = set.name + "2";
        }
        var flow = Get<MatchFlowManager>();
        // A short match at the quick pace: ten minutes of match time
        MatchSettingsSingleton.Instance.UsingQuickAnimations = true;
        flow.NumMatchTimeSeconds = 600f;
        flow.NumRealTimeSeconds = 10f;
        return flow;
    }

    /// <summary>Runs the match, doing what the animations' events would do when their animations end.</summary>
    public static bool PlayUntil(MatchFlowManager flow, Func<bool> condition, float seconds, Action user = null)
    {
        bool introPlaying = false;
        return App.RunUntil(() =>
        {
            // The intro's cover and uncover clips end with the event AnimationEndsTrigger
            Animation intro = flow.MatchIntro.MyAnimation;
            if (flow.MatchIntro.IsInTransition && intro.isPlaying)
            {
                introPlaying = true;
            }
            else if (introPlaying && !intro.isPlaying)
            {
                introPlaying = false;
                flow.MatchIntro.AnimationEndsTrigger();
            }
            // A highlight moment's clip ends with the event MomentFinished
            HighlightManager highlights = HighlightManager.Instance;
            if (highlights != null && highlights.IsPlaying && highlights.CurrentMoment != null)
            {
                Animator moment = highlights.GetComponentInChildren<Animator>();
                if (moment.CurrentState == highlights.CurrentMoment.ParentAnimation && moment.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
                {
                    highlights.MomentFinished();
                }
            }
            if (user != null)
            {
                user();
            }
            return condition();
        }, seconds);
    }

    /// <summary>Forfeits from the pause menu at the user's first play, and runs the match to PostMatch.</summary>
    public static void Forfeit(App app, MatchFlowManager flow)
    {
        Assert.True(PlayUntil(flow, () => flow.CurrentMatchState == MatchFlowManager.MatchState.ChoosePlay && flow.CanCardClickBeResolved(), 20f), "a play is offered; the match is in " + flow.GetDebugStateString());
        var pause = Get<MatchPauseMenu>();
        pause.ShowSettings();
        pause.ForfeitMatchButtonPressed();
        pause.ForfeitConfirm.ConfirmForfeit();
        Assert.True(PlayUntil(flow, () => app.Screen == "PostMatch", 20f), "the forfeit ended the match; it stopped in " + flow.CurrentMatchState);
    }

    /// <summary>The user as the tests play: on defence a tap on the first defensive card offered, on offence a tap on Execute.</summary>
    public static void TapTheOfferedPlay()
    {
        var selection = PlaySelectionSubManager.Instance;
        if (selection == null || !MatchFlowManager.Instance.CanCardClickBeResolved())
        {
            return;
        }
        if (selection.CurrentSubState == PlaySelectionSubManager.PlaySelectionSubState.UserDefense_ChooseCard && selection.DefensivePlaybook.CanClickCards())
        {
            selection.DefensivePlaybook.DefensivePlayCards.First(c => c.gameObject.activeSelf).CardClicked();
        }
        else if (selection.CurrentSubState == PlaySelectionSubManager.PlaySelectionSubState.UserOffense_ConfirmOrChange)
        {
            selection.ExecuteButton.ButtonPressed();
        }
    }
}
