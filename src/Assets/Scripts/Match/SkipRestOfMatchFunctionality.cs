using UnityEngine;

/// <summary>
/// The match's "skip rest of match" button: pressing it lets the game play the rest of the match on its own
/// (MatchFlowManager.SkipRestOfMatch) at a faster pace; pressing it again, or anything that must hand control
/// back to the user (a turnover, a new quarter, leaving the app), turns it off at once.
/// </summary>
public class SkipRestOfMatchFunctionality : MonoBehaviour
{
    private static SkipRestOfMatchFunctionality s_instance;

    public GameObject SkipActiveGraphic;
    public GameObject SkipInactiveGraphic;

    private void Awake()
    {
        s_instance = this;
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    private void Start()
    {
        RefreshVisuals();
    }

    public void ButtonPressed()
    {
        if (MatchFlowManager.Instance == null)
        {
            return;
        }

        if (MatchFlowManager.Instance.AutoPlayRestOfMatch)
        {
            InstantTurnOffSkipRestOfMatchStatic();
        }
        else
        {
            MatchFlowManager.Instance.SkipRestOfMatch();
            RefreshVisuals();
        }
    }

    /// <summary>Hands the match back to the user straight away.</summary>
    public static void InstantTurnOffSkipRestOfMatchStatic()
    {
        if (MatchFlowManager.Instance != null)
        {
            MatchFlowManager.Instance.CancelSkipRestOfMatch();
        }

        if (s_instance != null)
        {
            s_instance.RefreshVisuals();
        }
    }

    private void RefreshVisuals()
    {
        bool skipping = MatchFlowManager.Instance != null && MatchFlowManager.Instance.AutoPlayRestOfMatch;
        if (SkipActiveGraphic != null)
        {
            SkipActiveGraphic.SetActive(skipping);
        }
        if (SkipInactiveGraphic != null)
        {
            SkipInactiveGraphic.SetActive(!skipping);
        }
    }
}
