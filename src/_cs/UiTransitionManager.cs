using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using CF.Languages;
using System.Linq;
using MelriLor.Core;
using MelriLor.CrossPromo;
using System;

public class UiTransitionManager : MonoBehaviour
{
    private const float CrossPromoDelayAfterScreenEntry = 1;

    private List<string> historyPrivate;
    private List<string> History
    {
        get
        {
            if (historyPrivate == null) {
                historyPrivate = new List<string>();
                CurrentScreenName = SceneManager.GetActiveScene().name;
                historyPrivate.Add(CurrentScreenName);
            }
            return historyPrivate;
        }
    }

    /// <summary>
    /// Gets the name of the current screen.
    /// </summary>
    /// <value>The name of the current screen.</value>
    public string CurrentScreenName { get; private set; }
    /// <summary>
    /// Gets the name of the current pop up at the top of the stack (if one exists).
    /// </summary>
    /// <value>The name of the current pop up.</value>
    public string CurrentPopUpName { get; private set; }

    /// <summary>
    /// Gets the name of the previous location for telemetry. Should only be set from ChangeScreen logic to ensure
    /// </summary>
    /// <value>The name of the previous location.</value>
    public string PreviousScreen { get; private set; }

    /// <summary>
    ///  Gets the previous game mode for telemetry.
    /// </summary>
    public string PreviousGameMode { get; private set; }

    /// <summary>
    /// Gets the previous session event for telemetry.
    /// </summary>
    /// <value>The previous session event.</value>
    public SessionEvent PreviousSessionEvent { get; private set; }

    /*  Queued Change Screen logic is a bit convoluted, but I know I tried a stack of other approaches and this is the simplest version I could get to work in the shortest amount of time
     *  - When a change screen is invoked we start a delay countdown, store up targetScene + unloadResources state
     *  - Update() handles applying the request changes and action in either order depending on the flag toggled in ChangeScreen
     *  - The delay countdown is designed to allow any async saves that want to start to have started + the flow of execution to be freshened before we execute the new scene
     */

    private int m_queuedActionCountdown = 0;
    private string m_queuedChangeScreen;  // Queued target destination on screen change
    private bool m_queuedUnloadResources; // Queued setting on screen change
    private bool m_queuedHubTransition; // Queued setting on screen change

    public bool LoadInProgress;

    GameObject m_loadingDarkinator;
    /// <summary>
    ///  Name of scene we last setup to measure loading times for, we set this value at the start of the loading action
    /// </summary>
    string m_loadTimeToMeasure; 
    float m_loadTimeStart;
    Dictionary<string, float> m_loadTimes;// Store each of the loadTimes by sceneName so we can offer logic based on how fast specific scenes load

    bool m_postMatchAllowCrossPromo;
    bool m_changingToCrossPromoEnabledScreen;
    bool m_crossPromoDeferredByTalkingHead;
    float m_unpauseCrossPromoDelay;

    private List<Scene> popUpStackPrivate;
    private List<Scene> PopUpStack
    {
        get
        {
            if (popUpStackPrivate == null) {
                popUpStackPrivate = new List<Scene>();
            }
            return popUpStackPrivate;
        }
    }

    public bool IsPopupVisible { get { return PopUpStack.Count > 0; } }

    public bool PopupStackContains(string popupName)
    {
        for (int i = 0; i < PopUpStack.Count; i++) {
            if (PopUpStack[i].name == popupName) {
                return true;
            }
        }
        return false;
    }

    // Use this for initialization
    void Start()
    {
        SetPreviousSessionEvent(SessionEvent.AppBoot);
    }

    //Handling deferred screen change requests
    void Update()
    {
        if (m_queuedActionCountdown > 0) {
            m_queuedActionCountdown--;
            if (m_queuedActionCountdown == 0) {
                if (string.IsNullOrEmpty(m_queuedChangeScreen)) {
                    StoreLoadTime();
                    SetChangeSceneDarkinatorActive(false);
				} else {
					DoQueuedChange();
                }
            }
        } else if (m_changingToCrossPromoEnabledScreen && m_unpauseCrossPromoDelay > 0) {
            if (m_crossPromoDeferredByTalkingHead || PopUpStack.Count > 0) {
                m_unpauseCrossPromoDelay = CrossPromoDelayAfterScreenEntry;// Reset the timer so crosspromo doesn't isn't deactivated because we were stuck glancing at a popup that obscured the scene, i.e. CrossTan
            } else {
                m_unpauseCrossPromoDelay -= Time.deltaTime;
                if (m_unpauseCrossPromoDelay <= 0) {
                    m_postMatchAllowCrossPromo = false;
                    MelriLor.CrossPromo.CrossPromo.Instance.SetSuppressed(false);
                }
            }
        }
    }

    public void SetPreviousSessionEvent(SessionEvent theEvent)
    {
        PreviousSessionEvent = theEvent;
    }

    #region Loading Darkinator Logic 
    float GetLoadTime(string sceneName)
    {
        if (m_loadTimes == null)
        {
            m_loadTimes = new Dictionary<string, float>();
            return -1;
        }
        float loadTime = -1;
        if (m_loadTimes.TryGetValue(sceneName, out loadTime)) {
            return loadTime;
        }
        return -1;
    }

    void StoreLoadTime()
    {
        if (!string.IsNullOrEmpty(m_loadTimeToMeasure)) {
            float loadTime = Time.realtimeSinceStartup - m_loadTimeStart;
            m_loadTimes[m_loadTimeToMeasure] = loadTime;
            m_loadTimeToMeasure = string.Empty;
        }
    }
    #endregion

    public void ClearHistory()
    {
        History.Clear();
    }

    public bool IsBackAvailable()
    {
        return History.Count > 1 || PopUpStack.Count > 0;
    }

    public bool BackPressed()
    {
        if (LoadInProgress) {
            return false;
        }
        if (PopUpStack.Count > 0)
        {
            LoadInProgress = true;
            string previousPopup = CurrentPopUpName;
            if (PopUpStack.Count > 1) {
                Scene previousPopUp = PopUpStack[PopUpStack.Count - 2];

                CurrentPopUpName = previousPopUp.name;
                StartCoroutine(ClosePopupAndLoadScene(previousPopup, previousPopUp));
            } else {
                CurrentPopUpName = string.Empty;
                StartCoroutine(ClosePopupAndLoadScene(previousPopup, SceneManager.GetSceneByName(CurrentScreenName)));// Would have liked to call close to put the camera back to our config, but we will be back on a scene where the camera has already been setup, so no change needed
            }
            return true;
        }
        else if (History.Count > 1)
        {
            string historyScreenName = History[History.Count - 2];

            StartCoroutine(NotifyAndLoadScene(historyScreenName));
            return true;
        }
        return false;
    }

    public void ShowPopup(string screenName)
    {
        Scene currentScene = SceneManager.GetActiveScene();

        if (LoadInProgress || CurrentScreenName == screenName) {
            return;
        }

        SceneManager.LoadScene(screenName, LoadSceneMode.Additive);
        Scene newScene = SceneManager.GetSceneByName(screenName);
        LoadInProgress = true;

        StartCoroutine(ChangeScene(newScene, true));
        PopUpStack.Add(newScene);
        SendSceneLostFocusMessage(currentScene);
    }

    public void TalkingHeadBecomesActive(bool isActive)
    {
        m_crossPromoDeferredByTalkingHead = isActive;
    }

    public void ChangeToScreenAfterAppLoad()
    {
        CurrentScreenName = SceneManager.GetActiveScene().name;// The boot may have run again on a newly loaded AppStart (the QA customer support login), which is the screen now
        if (string.IsNullOrEmpty(m_queuedChangeScreen)) {
            ChangeToScreen("Title");
        } else {
            ChangeToScreen("Campus");
        }
    }

    public void ChangeToScreen(string screenName, bool unloadResources = false, bool hudTabButton = false)
    {
        m_changingToCrossPromoEnabledScreen = false;
        if (screenName == "Campus" || screenName == "PlayHub")
        {
            if (m_postMatchAllowCrossPromo)
            {
                if (AppManager.User.NufStep < 0)
                {
                    m_changingToCrossPromoEnabledScreen = true;
                }
            }
        }
        else if (screenName == "PostMatch")
        {
            m_postMatchAllowCrossPromo = true;
        }
        if (m_changingToCrossPromoEnabledScreen)
        {
            m_unpauseCrossPromoDelay = CrossPromoDelayAfterScreenEntry;
        }
        else
        {
            CrossPromo.Instance.SetSuppressed(true);
        }
        m_queuedActionCountdown = 2;  // Allow one update cycle to let any autosaves start, and another Update cycle for us to pull down the old screen and load the new one
		m_queuedChangeScreen = screenName;
        m_queuedUnloadResources = unloadResources;
        m_queuedHubTransition = hudTabButton;

        float loadTime = GetLoadTime(screenName);
        if (loadTime > 0 && loadTime < 0.5f) {// If we've measured the load time already and its fast, skip showing it in subsequent loops
            return;
        }
        if (screenName == "Title" || screenName == "Match" || screenName == "PostMatch") {
            Log.Debug("Skip loading darkinator for load of " + screenName);
            return; // Ignore loads logged going back to the title screen or match screen, our match manager state machine overrides the logic
        }
        m_loadTimeToMeasure = screenName;
        m_loadTimeStart = Time.realtimeSinceStartup;

        SetChangeSceneDarkinatorActive(true);
	}

    /// <summary>
    /// Specialised logic to set the darkinator transition only when loading a scene (ignores/is required by our match load sequence), fetchs a copy of the AppManager darkinator at load time and then works on that copy for the duration of the load in case a scene coincidentally requires the darkination during its loading a little later on.
    /// </summary>
    /// <param name="isActive">If set to <c>true</c> is active.</param>
    public void SetChangeSceneDarkinatorActive(bool isActive)
    {
        if (isActive) {
            m_loadingDarkinator = AppManager.Instance.LoadingDarkinator;
        }
        if (m_loadingDarkinator != null) {
            if (isActive) {
                m_loadingDarkinator.SetActive(true);
            } else {
                m_loadingDarkinator.SetActive(false);
                m_loadingDarkinator = null;
            }
        }
    }

    private void DoQueuedChange()
    {
        if (m_queuedHubTransition && AppManager.User.NufStep < 0)
        {
            if (Mathf.Abs((int)(System.DateTime.UtcNow - AppManager.AppState.LastAppLoadTime).TotalHours) > 6)
            {
                ChangeToScreenPrivate("AppReload", m_queuedUnloadResources);
                m_queuedActionCountdown = -1;// Disable the countdown, because the only scene you can go to after the AppReload scene is the Campus
                m_queuedHubTransition = false;
                return;
            }
        }
        ChangeToScreenPrivate(m_queuedChangeScreen, m_queuedUnloadResources);
        m_queuedChangeScreen = string.Empty;
        m_queuedActionCountdown = 1;// Setup another change into the screen - screens are all the same, ensure we get this path Start() or other logic for consistency
        m_queuedHubTransition = false;
    }

    private void ChangeToScreenPrivate(string screenName, bool unloadResources = false)
    {
	    if (LoadInProgress || CurrentScreenName == screenName) {
		    return;
	    }
		
		// Track the history for back actions		
        int historyIdx = History.IndexOf(screenName);
        if (historyIdx < 0) {
            History.Add(screenName);
        } else {
            History.RemoveRange(historyIdx + 1, History.Count - historyIdx - 1);// Trim the history, we've gone back some number of times and are now going somewhere else
        }

		if (unloadResources) {
			Resources.UnloadUnusedAssets();
		}

        LoadInProgress = true;
        SceneManager.LoadScene(screenName);

        Scene sceneToLoad = SceneManager.GetSceneByName(screenName);

        PreviousScreen = CurrentScreenName; // Set the telemetry target screen right here where the change occurs

        // Logic for checking in after navigation, I want each of the screens where a lot of navigation is expected to trigger a checkin
        if (CurrentScreenName == "PlayHub") {
            if (screenName == "RecruitScreen" || screenName == "AllianceJoin" || screenName == "AllianceOverview" || screenName == "RecruitScreen" || screenName == "ManageScreen") {
                AppManager.CampaignModeManager.OnNavigatingAwayFromPlayhubTab();// This requser's the campus state checks if the campus overview is being shown, where it does not instantly do the navigation
            }
        }

        StartCoroutine(ChangeScene(sceneToLoad, false));

        if (screenName == "RecruitScreen") {
            AppManager.OffersManager.OnUiRecruitmentManagerStarts();// The recruit screen's manager looks for the one-chance offer as it starts
        }

        // On target scene change update our music to be conducive to the situation
        if (screenName == "Match") {
            AppManager.AudioManager.StopMusic(true);
            AppManager.SFXPool.PlayBandPractiseSFX(false);
            AppManager.HUD.Hide();
            PreviousGameMode = AppManager.CurrentMatchMeta.MatchType.ToString();
            SetPreviousSessionEvent(SessionEvent.Match);
        } else if (screenName == "ChallengeRivals" || screenName == "Prematch" || screenName == "PostMatch") {
            if (screenName != "PostMatch") {
                AppManager.AudioManager.PlayMusic("Menu_2_Winefred", true);
            }
            AppManager.SFXPool.PlayBandPractiseSFX(false);
            AppManager.HUD.Show();
        } else if (screenName != "Title") {
            AppManager.SFXPool.PlayBandPractiseSFX(true);
        }
    }

    IEnumerator ChangeScene(Scene newScene, bool isPopUp)
    {
        while (newScene.IsValid()) {
            SceneManager.SetActiveScene(newScene);
            if (SceneManager.GetActiveScene() == newScene) {
                if (isPopUp) {
                    CurrentPopUpName = newScene.name;
                    if (newScene.name == "StorePopup") {// Z depth order it above the top frame, non intuitive list order so this function is naughty
                        AppManager.HUD.TopFramePopulator.BringTopFrameToFront();
                    }
                } else {
                    CurrentScreenName = newScene.name;
                    CurrentPopUpName = string.Empty;
                    PopUpStack.Clear();
					AppManager.HUD.TopFramePopulator.BringTopFrameToDefaultZDepth();// Message the top frame to bring it slightly forwards in Z order
                }
                AppManager.HUD.NavigationTabs.EnableFrameButtons();
                AppManager.HUD.NavigationTabs.RestoreFrameNotifications();
                LoadInProgress = false;
                yield break;
            }
            yield return null;
        }
    }

    IEnumerator ClosePopupAndLoadScene(string popup, Scene scene)
    {
        yield return StartCoroutine(AppManager.AppState.NotifySceneChangePending(scene.name));
        if (scene.isLoaded) {
            SceneManager.SetActiveScene(scene);
        }
        SceneManager.UnloadScene(popup);
        PopUpStack.RemoveAt(PopUpStack.Count - 1);
        SendSceneRegainedFocusMessage(scene);
		AppManager.HUD.TopFramePopulator.BringTopFrameToDefaultZDepth();
        LoadInProgress = false;
    }

    IEnumerator NotifyAndLoadScene(string scene)
    {
        yield return StartCoroutine(AppManager.AppState.NotifySceneChangePending(scene));
        ChangeToScreen(scene);
    }

    void SendSceneRegainedFocusMessage(Scene scene)
    {
        if (!scene.isLoaded) {
            return;
        }
        GameObject[] gameObjectsInScene = scene.GetRootGameObjects();
        for (int i = 0; i < gameObjectsInScene.Length; i++) {
            gameObjectsInScene[i].SendMessage("OnSceneRegainedFocus", SendMessageOptions.DontRequireReceiver);
        }
    }

    void SendSceneLostFocusMessage(Scene scene)
    {
        if (!scene.isLoaded) {
            return;
        }
        GameObject[] gameObjectsInScene = scene.GetRootGameObjects();
        for (int i = 0; i < gameObjectsInScene.Length; i++) {
            gameObjectsInScene[i].SendMessage("OnSceneLostFocus", SendMessageOptions.DontRequireReceiver);
        }
    }
}
