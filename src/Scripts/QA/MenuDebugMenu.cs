/*
 * A persistent QA debug overlay that survives scene loads and hides its canvas while the Match
 * scene is loaded. It offers buttons to open the QA debug popup, reset the daily bracket, start a
 * quick match and toggle service diagnostics. Start deactivates its GameObject, but the
 * scene-loaded handler added in Awake stays subscribed.
 */
using MelriLor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelriLor.UI;
using CF.Online;
using UnityEngine.EventSystems;

public class MenuDebugMenu : MonoBehaviour
{
    public static MenuDebugMenu Instance;

    public bool DisplayServiceDiags = false;
    [Header("References")]
    public GameObject DeployedObject;
    public GameObject Canvas;
    public Button DebugMenuButton;
    public Button OnlineServiceDebugButton;
    public GameObject[] ObjectsToHideWhenFirstClicked;

    bool m_isDeployed;
    bool m_debugButtonHidden;

    [Header("Settings")] 
    public int QuickMatchOpponent = 1;

    /// <summary>
    /// These are the tints for the diagnostics button, applied in ToggleServiceDiags.
    /// </summary>
    private Color m_selectedColour = new Color(0.2f, 0.7f, 0.2f, 0.57f);
    private Color m_unselectedColour = new Color(0.0f, 0.0f, 0.0f, 0.57f);

    public bool DebugButtonHidden
    {
        get { return m_debugButtonHidden; }
    }

    void Awake()
    {
        DontDestroyOnLoad(transform.gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void Start()
    {
        gameObject.SetActive(false);
    }
    
    public void ToggleDeployed()
    {
        AppManager.TransitionManager.ShowPopup("QADebugMenu");
    }

    public void HideDebugButton()
    {
        // Each call flips the state, so the listed objects switch between hidden and shown.
        m_debugButtonHidden = !m_debugButtonHidden;

        for (int i = 0; i < ObjectsToHideWhenFirstClicked.Length; i++)
        {
            ObjectsToHideWhenFirstClicked[i].SetActive(!m_debugButtonHidden);
        }
    }

    public void ResetDailyBracket()
    {
        var resetRequest = new ResetDailyBracketRequest();

        // The reset targets the bracket that the daily bracket manager currently reports.
        int bracket = AppManager.DailyBracketManager.CurrentBracketTournament;

        StartCoroutine(resetRequest.Run(bracket, false));
    }

    public void StartQuickMatch()
    {
        // The opponent is set before the scene change so that it is in place when Match loads.
        AppManager.CurrentMatchMeta.SetDailyBracketOpponent(AppManager.DatabaseManager.DailyBracketTeamDatabase.GenerateOpponent(QuickMatchOpponent, -1));

        // The scene change uses UiChangeSceneButton by adding it to this object and pressing it in
        // code.
        var changeScene = gameObject.AddComponent<UiChangeSceneButton>();

        changeScene.TargetScene = "Match";
        changeScene.ButtonPressed();
    }

    public void ShowDebugScreen()
    {
        AppManager.TransitionManager.ShowPopup("QADebugMenu");
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
    {
        // GetSceneByName only finds loaded scenes, so the name check confirms Match was found
        // before its build index is compared with that of the scene just loaded.
        Scene matchScene = SceneManager.GetSceneByName("Match");

        if (matchScene.name == "Match" && matchScene.buildIndex == scene.buildIndex)
        {
            Canvas.SetActive(false);
        }
        else
        {
            Canvas.SetActive(true);
        }
    }

    public void ToggleServiceDiags()
    {
        DisplayServiceDiags = !DisplayServiceDiags;

        OnlineServiceDebugButton.targetGraphic.SetColor(DisplayServiceDiags ? m_selectedColour : m_unselectedColour);
    }
}
