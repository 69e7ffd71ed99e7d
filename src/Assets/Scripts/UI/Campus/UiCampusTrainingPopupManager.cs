/*
 * Drives the training-ground upgrade popup. Populate reads the user's current and next training
 * upgrades and fills the per-win level cap, the next level's raise-to text, the cost labels and
 * which upgrade button is visible. A LerpControl lets Update count the level cap label from the
 * old value to the new one over about one second after StartLerp. OnUpgradePurchased starts the
 * Upgrade coroutine only when the prestige and soft-currency requirements are met. The coroutine
 * sends the request, notifies the onboarding step when the user is at NufStep 5, fires the
 * animator trigger, starts the count-up and calls Populate(update: false).
 */
using System.Collections;
using System.Collections.Generic;
using CF.Db;
using CF.Online;
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

public class UiCampusTrainingPopupManager : MonoBehaviour
{
    public SmartText LevelCap;

    public GameObject NextLevel;

    public SmartText NextLevelValue;

    public GameObject UpgradeButton;

    public GameObject DisabledButton;

    public SmartText UpgradeCost;

    public SmartText DisabledCost;

    public UiPurchaseTrainingUpgradeContinuedNufStep PurchaseUpgradeNufStep;

    #region Properties

    /// <summary>
    /// Animation state: LerpTime counts seconds since StartLerp and is used directly as the lerp
    /// factor between PreviousValue and CurrentValue.
    /// </summary>
    private struct LerpControl
    {
        public bool DoLerp;

        public float LerpTime;

        public int PreviousValue;

        public int CurrentValue;

        public void StartLerp()
        {
            DoLerp   = true;
            LerpTime = 0f;
        }
    }

    private LerpControl m_training;

    private Animator m_animator;

    /// <summary>
    /// Localised format for the level cap label, loaded in Start just before the first Populate;
    /// Populate and Update both format with it, so it must be set before either runs.
    /// </summary>
    private string m_trainingFormat;

    #endregion

    #region Constants

    /// <summary>
    /// Training amount shown when the user has no current training upgrade.
    /// </summary>
    private const int INITIAL_BASE_TRAINING_AMOUNT = 1;

    private static readonly string s_prestigeCappedFormat = "Campus_RequirePrestige";
    private static readonly string s_maxedFormat          = "Manage_LevelUpBtn_Maxed";

    private static readonly string s_currencyFormat = "<img=silver1/> {0:N0}";

    private static readonly string s_raiseToFormat = "Campus_RaiseTo";

    #endregion

    #region Monobehaviour

    private void Start()
    {
        m_animator       = GetComponent<Animator>();
        m_trainingFormat = AppManager.DatabaseManager.LanguageDatabase.Translate("Campus_TrainingPerWin");

        Populate();
    }

    private void Update()
    {
        // Training Ground lerping
        if (m_training.DoLerp)
        {
            m_training.LerpTime += Time.deltaTime;

            // The lerp factor is clamped to 0..1 and the cast truncates; e.g. from 2 to 4 at
            // LerpTime 0.4 the value is 2.8, shown as 2.
            int currentHours = (int)Mathf.Lerp(m_training.PreviousValue, m_training.CurrentValue, m_training.LerpTime);
            LevelCap.SetText(string.Format(m_trainingFormat, currentHours));

            if (m_training.LerpTime > 1.0f)
            {
                m_training.DoLerp = false;
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// With update false, LevelCap is left on the old value so a count-up started beforehand
    /// animates it; the rest is refreshed either way.
    /// </summary>
    public void Populate(bool update = true)
    {
        CFUser              user = AppManager.User;
        LanguageDatabase lang = AppManager.DatabaseManager.LanguageDatabase;

        // Capacity
        m_training.CurrentValue = INITIAL_BASE_TRAINING_AMOUNT;
        var currentUpgrade = user.CurrentTrainingUpgrade;
        if (currentUpgrade != null)
        {
            m_training.CurrentValue = currentUpgrade.Effect;
        }

        // Apply our values now, skipping lerp
        if (update)
        {
            LevelCap.SetText(string.Format(m_trainingFormat, m_training.CurrentValue));
        }

        // Next level info
        var nextUpgrade = user.NextTrainingUpgrade;
        if (nextUpgrade != null)
        {
            // Repopulate the next level actors
            NextLevel.Show();
            // Shows the next upgrade's Effect through the Campus_RaiseTo translation format.
            NextLevelValue.SetText(lang.TranslateWithParameters(s_raiseToFormat, nextUpgrade.Effect));

            // Currency and reqs
            if (user.PrestigeLevel < nextUpgrade.PrestigeRequired)
            {
                string prestige = lang.TranslateWithParameters(s_prestigeCappedFormat, nextUpgrade.PrestigeRequired);
                UpgradeCost.SetText(prestige);
                DisabledCost.SetText(prestige);
            }
            else
            {
                string softCurrency = string.Format(s_currencyFormat, nextUpgrade.Cost);
                // A zero-cost upgrade shows the localised free text instead of a silver 0.
                if (nextUpgrade.Cost == 0)
                {
                    softCurrency = lang.Translate("Recruit_Free");
                }
                UpgradeCost.SetText(softCurrency);
                DisabledCost.SetText(softCurrency);
            }

            // Same two-part test that OnUpgradePurchased uses before sending the request.
            bool isAffordable = user.Wallet.SoftCurrency >= nextUpgrade.Cost && user.PrestigeLevel >= nextUpgrade.PrestigeRequired;

            // Set up button display
            UpgradeButton.SetVisible(isAffordable);
            DisabledButton.SetVisible(!isAffordable);
        }
        else
        {
            // hide next level info
            NextLevel.Hide();

            // Populate the disabled cost text
            string maxedCostText = lang.Translate(s_maxedFormat);
            // At max level only the disabled button shows, with the maxed text.
            DisabledCost.SetText(maxedCostText);

            // Show Disabled Button, hide normal
            DisabledButton.Show();
            UpgradeButton.Hide();
        }
    }

    #endregion

    #region External Calls

    /// <summary>
    /// Button handler; it does nothing at max level or when prestige or soft currency falls short.
    /// </summary>
    public void OnUpgradePurchased()
    {
        CFUser               user = AppManager.User;
        CampusUpgradeDefinition nextUpgrade = user.NextTrainingUpgrade;

        if (nextUpgrade == null)
        {
            return;
        }

        if (user.PrestigeLevel >= nextUpgrade.PrestigeRequired && user.Wallet.SoftCurrency >= nextUpgrade.Cost)
        {
            StartCoroutine(Upgrade());
        }
    }

    #endregion

    #region Coroutines

    private IEnumerator Upgrade()
    {
        var request = new AutoRetryRequestHandler(new CampusUpgradeRequest());

        yield return StartCoroutine(request.Run( CampusUpgradeType.Training ));
        // Onboarding hook: if the user is at NufStep 5 after the request, the onboarding step is
        // told the upgrade was bought.
        if (AppManager.User.NufStep == 5)
            PurchaseUpgradeNufStep.UpgradePurchased();

        m_animator.SetTrigger("UpgradeTraining");

        // The old value is saved before Populate replaces CurrentValue, so the label counts from
        // the previous cap to the new one.
        m_training.PreviousValue = m_training.CurrentValue;
        m_training.StartLerp();

        // Refresh
        Populate(update: false);
        AppManager.HUD.NavigationTabs.RefreshNotifications();
    }

    #endregion
}
