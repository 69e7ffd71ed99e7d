using UnityEngine;

/// <summary>
/// The row of clash result bars under the user's athlete cards: when the clashes of a play are shown, the bar
/// of each user athlete in a clash tells whether the athlete won, lost or tied it. The bars clear when the
/// next play's selection begins.
/// </summary>
public class ClashResultBars : MonoBehaviour
{
    private static ClashResultBars s_instance;

    // one of each per athlete card of the user's team, left to right
    public GameObject[] WinBars;
    public GameObject[] LoseBars;
    public GameObject[] TieBars;

    private MatchFlowManager.MatchState m_lastMatchState = MatchFlowManager.MatchState.NONE;

    private void Awake()
    {
        s_instance = this;
        ClearAll();
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    private void Update()
    {
        if (MatchFlowManager.Instance == null)
        {
            return;
        }

        MatchFlowManager.MatchState state = MatchFlowManager.Instance.CurrentMatchState;
        if (state != m_lastMatchState)
        {
            m_lastMatchState = state;
            if (state == MatchFlowManager.MatchState.ChoosePlay || state == MatchFlowManager.MatchState.ChooseConversionPlay)
            {
                ClearAll();
            }
        }
    }

    /// <summary>Shows the clash result of the user's athlete at that card index: above 0 won, below 0 lost, 0 tied.</summary>
    public static void ShowResult(int athleteIndexWithinTeam, int positiveOrNegativeOrZero)
    {
        if (s_instance != null)
        {
            s_instance.SetResult(athleteIndexWithinTeam, positiveOrNegativeOrZero);
        }
    }

    public void SetResult(int athleteIndexWithinTeam, int positiveOrNegativeOrZero)
    {
        SetBar(WinBars, athleteIndexWithinTeam, positiveOrNegativeOrZero > 0);
        SetBar(LoseBars, athleteIndexWithinTeam, positiveOrNegativeOrZero < 0);
        SetBar(TieBars, athleteIndexWithinTeam, positiveOrNegativeOrZero == 0);
    }

    public void ClearAll()
    {
        int count = Mathf.Max(Length(WinBars), Mathf.Max(Length(LoseBars), Length(TieBars)));
        for (int i = 0; i < count; i++)
        {
            SetBar(WinBars, i, false);
            SetBar(LoseBars, i, false);
            SetBar(TieBars, i, false);
        }
    }

    private static int Length(GameObject[] bars)
    {
        return bars != null ? bars.Length : 0;
    }

    private static void SetBar(GameObject[] bars, int index, bool isVisible)
    {
        if (bars != null && index >= 0 && index < bars.Length && bars[index] != null)
        {
            bars[index].SetActive(isVisible);
        }
    }
}
