using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;

/// <summary>
/// The program as the Player starts it, on one device (its own data folder) against the server stand-in on
/// a free loopback port, shared by the tests as one phone and one server are. Launch() quits whatever runs
/// and starts the app again on the same data, as a user reopening it.
/// </summary>
public sealed class App
{
    private static App s_app;

    public readonly GameServer Server = new GameServer { Log = null };
    public readonly StringWriter Output = new StringWriter();
    public readonly Player.Host Host;
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "cf-tests-" + Guid.NewGuid().ToString("N"));

    private App()
    {
        Server.Start(0);
        Application.persistentDataPath = DataPath;
        Resources.Load<CF.Online.ConnectionConfig>("ConnectionConfig").ServerURL = Server.Url;
        Resources.Load<MelriLor.FenbeLio.ConnectionConfig>("ConnectionConfig").ServerURL = Server.Url;
        Host = new Player.Host(Output);
    }

    /// <summary>Launches the app and runs it until the boot ends on the Title screen.</summary>
    public static App OnTitle()
    {
        var log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        App app;
        bool onTitle;
        try
        {
            app = Launched();
            onTitle = RunUntil(() => app.Screen == "Title");
        }
        finally
        {
            Console.SetOut(console);
        }
        string text = log.ToString();
        Xunit.Assert.True(onTitle, "the boot ends on the Title screen; it printed:\n" + text.Substring(Math.Max(0, text.Length - 3000)));
        return app;
    }

    public static App Launched()
    {
        if (s_app == null)
        {
            s_app = new App();
        }
        if (!s_app.Server.IsRunning)
        {
            s_app.Server.Start(s_app.Server.Port);
        }
        s_app.Launch();
        return s_app;
    }

    public void Launch()
    {
        TestScene.Load("Quit");
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            if (t && t.parent == null && t.gameObject.scene.name == "DontDestroyOnLoad")
            {
                UnityEngine.Object.DestroyImmediate(t.gameObject);
            }
        }
        Host.Boot();
    }

    public string Screen { get { return AppManager.Exists ? AppManager.TransitionManager.CurrentScreenName : null; } }

    public static bool RunUntil(Func<bool> condition, float seconds = 10f)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            EngineLoop.Step();
            if (condition()) return true;
            System.Threading.Thread.Sleep(5);
        }
        return false;
    }

    /// <summary>Runs a coroutine (a request) on the app, as a screen does, until it ends.</summary>
    public static void Complete(IEnumerator routine)
    {
        bool done = false;
        AppManager.Instance.StartCoroutine(Then(routine, () => done = true));
        Xunit.Assert.True(RunUntil(() => done), "the request finished");
    }

    private static IEnumerator Then(IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }

    /// <summary>Plays the tutorial's last step, so that the whole game is open, and tells the server.</summary>
    public static void FinishTutorial()
    {
        AppManager.User.NufStep = 12;
        Complete(new CF.Online.AdvanceNufRequest().Run(true));
        Xunit.Assert.Equal(-1, AppManager.User.NufStep);
    }

    /// <summary>Joins the alliance as its join button does.</summary>
    public static void JoinAlliance(int allianceId)
    {
        var alliance = new AllianceData();
        alliance.SetId(allianceId);
        AppManager.AllianceManager.SelectedAlliance = alliance;
        var request = new CF.Online.JoinAllianceRequest();
        Complete(request.Run());
        Xunit.Assert.True(request.IsSuccessful);
    }

    /// <summary>The error popup the transition manager shows, with its screen component as the popup's scene holds it.</summary>
    public ErrorPopupManager ErrorPopup()
    {
        var transitions = AppManager.TransitionManager;
        Xunit.Assert.True(RunUntil(() => transitions.CurrentPopUpName == "GenericErrorPopup" && !transitions.LoadInProgress), "the error popup shows");
        var popup = (ErrorPopupManager)Host.Add(typeof(ErrorPopupManager));
        TestScene.Frames(1);
        return popup;
    }

    /// <summary>Carries out the Player's lines of one of its scene files (stubs/Player/Scenes, copied beside the tests), as the Player does.</summary>
    public void Run(string file)
    {
        foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, file)))
        {
            Host.Execute(line);
        }
        // The test's next step is the next other command, before which the scene's objects wake
        Host.Wake();
    }

    /// <summary>Changes screen as a scene button does, and puts in the screen's own component, as its scene would.</summary>
    public T GoTo<T>(string screen) where T : Component
    {
        AppManager.TransitionManager.ChangeToScreen(screen);
        Xunit.Assert.True(RunUntil(() => Screen == screen && !AppManager.TransitionManager.LoadInProgress), "reached " + screen);
        return (T)Host.Add(typeof(T));
    }
}
