/*
 * Drives the stadium upgrade popup. Populate reads the user's fans and the current and next
 * stadium upgrades from AppManager.User, then fills the fan count, capacity, earnings, next-level
 * text and cost labels, and picks which of the two upgrade buttons shows. Capacity and earnings
 * each keep a LerpControl, and once StartLerp has been called, Update counts the displayed number
 * from PreviousValue to CurrentValue over about one second. OnUpgradePurchased checks prestige and
 * soft currency again before it starts the Upgrade coroutine. That coroutine sends the server
 * request, saves the old values as PreviousValue, starts the capacity count-up and calls
 * Populate(update: false) so the new numbers are not written straight to the labels. Earnings only
 * count up when UpdateEarnings is called from outside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CF.Db;
using CF.Online;
using MelriLor.UI;
using UnityEngine.UI;

public class UiCampusStadiumPopupManager : MonoBehaviour
{
    public Text FansAmount;

    public Text StadiumCapacity;

    public SmartText Earnings;

    public LocaliseText NextLevel;

    public GameObject UpgradeButton;

    public GameObject DisabledButton;

    public MelriLor.UI.SmartText UpgradeCost;

    public MelriLor.UI.SmartText DisabledCost;

    /// <summary>
    /// Colour for the fan count when capacity is at least the fan count; FansExceedCapColor is used
    /// otherwise.
    /// </summary>
    public Color FansUnderCapColor;

    public Color FansExceedCapColor;

    #region Private Properties

    /// <summary>
    /// Animation state for one displayed number: PreviousValue and CurrentValue are the end points,
    /// and LerpTime counts seconds since StartLerp and is used directly as the lerp factor, so a
    /// count-up lasts about one second.
    /// </summary>
    private struct LerpControl
    {
        public bool DoLerp;

        public float LerpTime;

        public int PreviousValue;

        public int CurrentValue;

        public void StartLerp()
        {
            DoLerp = true;
            LerpTime = 0f;
        }
    }

    private LerpControl m_capacity;

    private LerpControl m_earnings;

    /// <summary>
    /// Effect of the next stadium upgrade, kept so OnNextCapacityLocalised can fill the NextLevel
    /// format again whenever its localised text is produced.
    /// </summary>
    private int m_nextCapacity;

    private Animator m_animator;

    #endregion

    #region Constants

    /// <summary>
    /// Capacity shown when the user has no current stadium upgrade.
    /// </summary>
    private const int INITIAL_BASE_CAPACITY = 1500;

    private static readonly string s_prestigeCappedFormat = "Campus_RequirePrestige";
    private static readonly string s_maxedFormat          = "Manage_LevelUpBtn_Maxed";

    /// <summary>
    /// Soft-currency label: an inline silver icon tag and then the amount with group separators,
    /// e.g. 12500 shows as 12,500 in an English culture.
    /// </summary>
    private static readonly string s_currencyFormat = "<img=silver1/> {0:N0}";

    #endregion

    #region Monobehaviour

    private void Start()
    {
        m_animator = GetComponent<Animator>();
        if (NextLevel != null)
        {
            // NextLevel's localised text is a format that needs m_nextCapacity, so each new
            // localisation is followed by filling that number in again.
            NextLevel.OnLocalise.AddListener(OnNextCapacityLocalised);
        }

        Populate();
    }

    private void Update()
    {
        // Stadium lerping
        if (m_capacity.DoLerp)
        {
            m_capacity.LerpTime += Time.deltaTime;

            // Mathf.Lerp clamps the factor to 0..1, so the value stops at CurrentValue, and the
            // cast truncates; e.g. going from 1500 to 3000 with LerpTime at 0.5 shows 2,250.
            int currentCapacity = (int)Mathf.Lerp(m_capacity.PreviousValue, m_capacity.CurrentValue, m_capacity.LerpTime);
            StadiumCapacity.SetText(currentCapacity.ToString("N0"));

            // The flag clears on the first frame where LerpTime passes 1, and that frame has
            // already drawn the final value.
            if (m_capacity.LerpTime > 1.0f)
            {
                m_capacity.DoLerp = false;
            }
        }

        // Earnings lerping
        if (m_earnings.DoLerp)
        {
            m_earnings.LerpTime += Time.deltaTime;

            int currentEarnings = (int)Mathf.Lerp(m_earnings.PreviousValue, m_earnings.CurrentValue, m_earnings.LerpTime);
            Earnings.SetText(string.Format(s_currencyFormat, currentEarnings));

            if (m_earnings.LerpTime > 1.0f)
            {
                m_earnings.DoLerp = false;
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// With update false, StadiumCapacity and Earnings are left alone so an animation started
    /// beforehand can count up to the new CurrentValue; every other label is refreshed either way.
    /// </summary>
    public void Populate(bool update = true)
    {
        CFUser user = AppManager.User;

        // Top
        FansAmount.SetText(user.Fans.ToString("N0"));

        // Capacity
        m_capacity.CurrentValue = INITIAL_BASE_CAPACITY;
        var currentUpgrade = user.CurrentStadiumUpgrade;
        if (currentUpgrade != null)
        {
            m_capacity.CurrentValue = currentUpgrade.Effect;
        }

        // Earnings
        m_earnings.CurrentValue = Mathf.Min(user.Fans, m_capacity.CurrentValue) / (AppManager.DatabaseManager.CostDatabase.GetDefinitionForUser().FansScRewardDenominator);

        // Adjust the colours
        FansAmount.SetColor(m_capacity.CurrentValue >= user.Fans ? FansUnderCapColor : FansExceedCapColor);

        // Apply our values now, skipping lerp
        if (update)
        {
            StadiumCapacity.SetText(m_capacity.CurrentValue.ToString("N0"));
            Earnings.SetText(string.Format(s_currencyFormat, m_earnings.CurrentValue));
        }

        // Next level info
        var nextUpgrade = user.NextStadiumUpgrade;
        if (nextUpgrade != null)
        {
            // Repopulate the next level actors
            m_nextCapacity = nextUpgrade.Effect;

            // Distinct NextLevel prefab because it needs localisation of its parameters
            NextLevel.Show();
            // Fills NextLevel's format with the new m_nextCapacity now instead of waiting for the
            // next OnLocalise event.
            OnNextCapacityLocalised();

            // Currency and reqs
            if (user.PrestigeLevel < nextUpgrade.PrestigeRequired)
            {
                string prestige = AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters(s_prestigeCappedFormat, nextUpgrade.PrestigeRequired);
                UpgradeCost.SetText(prestige);
                DisabledCost.SetText(prestige);
            }
            else
            {
                string softCurrency = string.Format(s_currencyFormat, nextUpgrade.Cost);
                UpgradeCost.SetText(softCurrency);
                DisabledCost.SetText(softCurrency);
            }

            // Both conditions must hold; OnUpgradePurchased repeats the same test before any
            // request is sent.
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
            string maxedCostText = AppManager.DatabaseManager.LanguageDatabase.Translate(s_maxedFormat);
            // At max level only the disabled button shows, with the maxed text; UpgradeCost keeps
            // whatever it last held.
            DisabledCost.SetText(maxedCostText);

            // Show Disabled Button, hide normal
            DisabledButton.Show();
            UpgradeButton.Hide();
        }
    }

    private void OnNextCapacityLocalised()
    {
        if (NextLevel != null)
        {
            NextLevel.OverrideText = string.Format(NextLevel.LocalisedText, m_nextCapacity);
        }
    }

    #endregion

    #region External Calls
    /// <summary>
    /// Button handler. It does nothing at max level or when the user misses either the prestige or
    /// the cost requirement, so the request is only sent under the same rule that shows the upgrade
    /// button.
    /// </summary>
    public void OnUpgradePurchased()
    {
        CFUser user = AppManager.User;
        CampusUpgradeDefinition nextUpgrade = user.NextStadiumUpgrade;

        if (nextUpgrade == null)
        {
            return;
        }

        if (user.PrestigeLevel >= nextUpgrade.PrestigeRequired && user.Wallet.SoftCurrency >= nextUpgrade.Cost)
        {
            StartCoroutine(Upgrade());
        }
    }

    public void UpdateEarnings()
    {
        // Counts earnings up from m_earnings.PreviousValue, which only Upgrade sets, so this is
        // meant to follow an upgrade.
        m_earnings.StartLerp();
    }

    #endregion

    #region Coroutines

    private IEnumerator Upgrade()
    {
        // Sends a stadium upgrade request through AutoRetryRequestHandler, and the coroutine waits
        // until it finishes.
        var request = new AutoRetryRequestHandler(new CampusUpgradeRequest());

        yield return StartCoroutine(request.Run( CampusUpgradeType.Stadium ));

        // Saved before Populate overwrites CurrentValue, so each count-up runs from the old value
        // to the new one.
        m_capacity.PreviousValue = m_capacity.CurrentValue;
        m_earnings.PreviousValue = m_earnings.CurrentValue;

        m_capacity.StartLerp();

        m_animator.SetTrigger("UpgradeStadium");

        // Refresh
        Populate(update: false);
        AppManager.HUD.NavigationTabs.RefreshNotifications();
    }

    #endregion
}
