using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The program's start, navigation, the HUD, sound, cameras and the Title screen.</summary>
public class StartTests
{
    [Fact]
    public void BootLogsInLoadsTheDataAndEndsOnTitleWithItsManagersKept()
    {
        var app = App.OnTitle();
        {
            Assert.Equal("DontDestroyOnLoad", AppManager.Instance.gameObject.scene.name);
            Assert.True(AppManager.User.ID > 0);
            Assert.True(AppManager.DatabaseManager.AthleteDatabase.Count > 0);
            Assert.NotNull(AppManager.HUD);
            Assert.NotNull(AppManager.SFXPool);

            var manager = AppManager.TransitionManager;
            app.GoTo<UiPlayHubManager>("PlayHub");
            Assert.Same(manager, AppManager.TransitionManager);
        }
    }

    [Fact]
    public void NavigationKeepsItsHistoryAndPopupStack()
    {
        var app = App.OnTitle();
        {
            var transitions = AppManager.TransitionManager;
            app.GoTo<UiShowHUD>("Campus");
            transitions.ShowPopup("StorePopup");
            App.RunUntil(() => !transitions.LoadInProgress);
            transitions.ShowPopup("SettingsPopup");
            App.RunUntil(() => !transitions.LoadInProgress);
            Assert.Equal("SettingsPopup", transitions.CurrentPopUpName);
            Assert.True(transitions.PopupStackContains("StorePopup"));

            Assert.True(transitions.BackPressed());
            App.RunUntil(() => !transitions.LoadInProgress);
            Assert.Equal("StorePopup", transitions.CurrentPopUpName);
            Assert.True(transitions.BackPressed());
            App.RunUntil(() => !transitions.LoadInProgress);
            Assert.False(transitions.IsPopupVisible);
            Assert.Equal("Campus", app.Screen);

            Assert.True(transitions.BackPressed());
            Assert.True(App.RunUntil(() => app.Screen == "Title" && !transitions.LoadInProgress));
        }
    }

    [Fact]
    public void AndroidBackButtonClosesThePopupThenGoesBack()
    {
        var app = App.OnTitle();
        {
            var transitions = AppManager.TransitionManager;
            // The back button is ignored during the tutorial (NUF)
            App.FinishTutorial();
            app.GoTo<UiAndroidBackButtonManager>("Collect");
            transitions.ShowPopup("StorePopup");
            App.RunUntil(() => !transitions.LoadInProgress);
            var backAfterAnimation = app.Host.Add(typeof(UiBackAfterAnimation));
            SceneManager.MoveGameObjectToScene(backAfterAnimation.gameObject, SceneManager.GetSceneByName("StorePopup"));

            Input.PressKey(KeyCode.Escape);
            TestScene.Frames(2);
            Assert.Contains("Exit", backAfterAnimation.GetComponent<Animator>().Triggers);
            // The popup's exit animation ends with this event
            ((UiBackAfterAnimation)backAfterAnimation).OutAnimationFinished();
            Assert.True(App.RunUntil(() => !transitions.IsPopupVisible), "the back button closed the popup");

            Input.PressKey(KeyCode.Escape);
            Assert.True(App.RunUntil(() => app.Screen == "Title"), "the back button went back a screen");
        }
    }

    [Fact]
    public void HudFollowsTheScreensRequestAndSelectsItsTab()
    {
        var app = App.OnTitle();
        {
            var show = app.GoTo<UiShowHUD>("Campus");
            show.ShowTopHUD = true;
            show.ShowNavigationHUD = true;
            show.SelectNavigationTab = UiHUDManager.ForgroundTab.Recruit;
            TestScene.Frames(2);

            Assert.True(AppManager.HUD.ShowTopHUD);
            Assert.True(AppManager.HUD.TopHUDAnimator.GetBool("ShowHUD"));
            Assert.Equal(UiHUDManager.ForgroundTab.Recruit, AppManager.HUD.CurrentNavigationTab);
            Assert.True(AppManager.HUD.NavigationTabs.Recruit.SelectedTab.gameObject.activeSelf);
            Assert.False(AppManager.HUD.NavigationTabs.Play.SelectedTab.gameObject.activeSelf);

            var hide = app.GoTo<UiShowHUD>("Match");
            TestScene.Frames(2);
            Assert.False(AppManager.HUD.ShowTopHUD);
            Assert.False(AppManager.HUD.TopHUDAnimator.GetBool("ShowHUD"));
        }
    }

    [Fact]
    public void MusicFollowsTheScreenAndEffectsPlayFromThePool()
    {
        var app = App.OnTitle();
        {
            app.Host.Add(typeof(UiTitleManager));
            TestScene.Frames(1);
            AudioSource music = AppManager.AudioManager.MusicSource;
            Assert.Equal("RS_Main-Menu_Stab_Intro", music.clip.name);
            Assert.True(music.isPlaying);
            Assert.True(App.RunUntil(() => AppManager.AudioManager.MusicSource.clip.name == "Menu_piano_bass_horns", 3f), "the ambient music follows the intro");

            AudioSource first = AppManager.SFXPool.PlaySound(SFXAudioKey.UI_Gift_Celebration);
            AudioSource second = AppManager.SFXPool.PlaySound(SFXAudioKey.UI_Athlete_Level_Up);
            Assert.Equal("UI_Gift_Celebration", first.clip.name);
            Assert.NotSame(first, second);
            Assert.True(first.isPlaying && second.isPlaying);
        }
    }

    [Fact]
    public void CamerasAndQualityAreSetAtBootForTheDevice()
    {
        var app = App.OnTitle();
        Assert.False(AppManager.QualityManager.IsLowRes);
        Assert.Equal("Android Default", QualitySettings.names[QualitySettings.GetQualityLevel()]);

        var canvas = app.Host.Add(typeof(CanvasSetup));
        TestScene.Frames(1);
        Assert.Same(AppManager.Cameras.CameraUI, canvas.GetComponent<Canvas>().worldCamera);

        SystemInfo.graphicsDeviceName = "Mali-G72";
        try
        {
            App.OnTitle();
            Assert.True(AppManager.QualityManager.IsLowRes);
            Assert.False(AppManager.QualityManager.AllowScreenshots);
            Assert.Equal("Android Low", QualitySettings.names[QualitySettings.GetQualityLevel()]);
        }
        finally
        {
            SystemInfo.graphicsDeviceName = "Player";
        }
    }

    [Fact]
    public void TitleContinuesToItsTargetAndPlayHubSwitchesTabs()
    {
        var app = App.OnTitle();
        var title = (UiTitleManager)app.Host.Add(typeof(UiTitleManager));
        TestScene.Frames(1);
        Assert.Equal("Tap to continue", title.TapToContinueText.GetComponent<UnityEngine.UI.Text>().text);

        title.ContinueButton.TargetScene = "PlayHub";
        title.ContinueButtonPressed();
        Assert.True(App.RunUntil(() => app.Screen == "PlayHub"));

        App.FinishTutorial();
        var hub = (UiPlayHubManager)app.Host.Add(typeof(UiPlayHubManager));
        TestScene.Frames(2);
        hub.ShowDailyKnockoutTab();
        Assert.Equal(AppState.PlayHubTabs.Knockout, AppManager.AppState.PlayHubTab);
        Assert.True(hub.DailyBracketUI.TabPopulator.Selected);
        Assert.False(hub.StadiumUI.TabPopulator.Selected);

        hub.ShowTournamentTab();
        Assert.Equal(AppState.PlayHubTabs.Tournament, AppManager.AppState.PlayHubTab);
        Assert.True(hub.StadiumUI.TabPopulator.Selected);
        Assert.True(hub.Animator.GetBool("TournamentTab"));

        // Back from the tournament tab goes to the knockout tab, not to another screen
        hub.OnBackButtonPressed();
        Assert.Equal(AppState.PlayHubTabs.Knockout, AppManager.AppState.PlayHubTab);
        Assert.Equal("PlayHub", app.Screen);
    }
}
