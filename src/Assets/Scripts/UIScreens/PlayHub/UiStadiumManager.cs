using UnityEngine;

/// <summary>
/// The Play Hub's tournament tab: shows on its tab whether a division tournament is on and how long it runs.
/// </summary>
public class UiStadiumManager : MonoBehaviour
{
    public UiPlayHubTabPopulator TabPopulator;

    private int m_prevTime = -1;

    private void Update()
    {
        if (TabPopulator != null && TabPopulator.TimerVisible)
        {
            PopulateTimer();
        }
    }

    public void OnEnter()
    {
        PopulateTab();
    }

    public void PopulateTab()
    {
        if (TabPopulator == null)
        {
            return;
        }

        MultiplayerManager multiplayer = AppManager.MultiplayerManager;
        TabPopulator.ExtraVisible = false;
        TabPopulator.TimerVisible = multiplayer.TournamentAvailable;
        TabPopulator.ShowNotifyFlag(multiplayer.HasResult);
        m_prevTime = -1;
        if (TabPopulator.TimerVisible)
        {
            PopulateTimer();
        }
    }

    private void PopulateTimer()
    {
        int timeRemaining = AppManager.MultiplayerManager.GetTimeRemaining();
        if (timeRemaining == m_prevTime)
        {
            return;
        }

        m_prevTime = timeRemaining;
        if (timeRemaining <= 0)
        {
            PopulateTab();
            return;
        }

        string timerString = CFUtilities.GetFormattedTimeRemaining((long)timeRemaining);
        TabPopulator.TimerText = AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("Common_Timer_EndsIn", timerString);
    }
}
