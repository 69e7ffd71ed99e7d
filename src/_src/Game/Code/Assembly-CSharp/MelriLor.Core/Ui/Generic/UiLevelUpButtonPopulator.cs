using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level up (training) button of an athlete card, with the training points the next level costs: the
/// active button when the user can pay for it, the locked one when not; neither once the athlete is at the
/// highest level there is.
/// </summary>
public class UiLevelUpButtonPopulator : MonoBehaviour
{
    /// <summary>One of the two looks of the button: the button itself and its cost text.</summary>
    [Serializable]
    public class LevelUpButton
    {
        public Button Button;
        public Text CostText;
    }

    public LevelUpButton ActiveButton = new LevelUpButton();
    public LevelUpButton LockedButton = new LevelUpButton();

    private int m_cost;
    private bool m_canTrain;

    public int Cost { get { return m_cost; } }
    public bool CanTrain { get { return m_canTrain; } }

    public void Populate(AthleteInstance athlete)
    {
        bool atMaxLevel = athlete == null || athlete.Level >= athlete.Definition.MaxEvoLevel * 10;
        if (atMaxLevel)
        {
            m_canTrain = false;
            SetButtonVisible(ActiveButton, false);
            SetButtonVisible(LockedButton, false);
            return;
        }

        m_cost = AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().TrainingCostForLevel(athlete.Level);
        m_canTrain = AppManager.User.Wallet.TrainingPoints >= m_cost;

        SetButtonVisible(ActiveButton, m_canTrain);
        SetButtonVisible(LockedButton, !m_canTrain);
    }

    private void SetButtonVisible(LevelUpButton button, bool isVisible)
    {
        if (button == null)
        {
            return;
        }
        if (button.Button != null)
        {
            button.Button.SetVisible(isVisible);
        }
        if (button.CostText != null)
        {
            button.CostText.text = m_cost.ToString("N0");
        }
    }
}
