/*
 * On start, turns the scene-change darkinator off, gives AppManager this screen's LoadingText,
 * restarts app initialisation and records AppReload as the previous session event.
 */
using UnityEngine;

public class RetryInitialisation : MonoBehaviour
{
    #region Inherited Attributes
    [SerializeField]
    private LoadingText m_loadingText;
    #endregion

    #region MonoBehaviour
    void Start()
    {
        AppManager.TransitionManager.SetChangeSceneDarkinatorActive(false);

        // The loading text is handed over before ResetInitialisation runs.
        AppManager.Instance.LoadingText = m_loadingText;
        AppManager.Instance.ResetInitialisation();
        AppManager.TransitionManager.SetPreviousSessionEvent(SessionEvent.AppReload);
    }
    #endregion
}
