using UnityEngine;
using UnityEngine.UI;

namespace CF.UI
{
    /// <summary>
    /// The HUD's top frame: the team's name and prestige level, and a chip for each currency in the wallet, with the
    /// store and stats buttons. A popup that animates a currency pauses the chips until it is done.
    /// </summary>
    public class UiTopFramePopulator : MonoBehaviour
    {
        private const int FrontSortingOrder = 100;

        public Text TeamNameText;
        public Text PrestigeLevelText;
        public Text PremiumCurrencyText;
        public Text SoftCurrencyText;
        public Text TrainingPointsText;
        public Text RecruitPointsText;
        public Button StoreButton;
        public Button StatsButton;
        public Canvas FrameCanvas;

        private int m_defaultSortingOrder;
        private bool m_refreshPending;

        /// <summary>
        /// While set, the currency chips keep what they show.
        /// </summary>
        public bool PauseCurrency { get; set; }

        private void Awake()
        {
            if (FrameCanvas != null)
            {
                m_defaultSortingOrder = FrameCanvas.sortingOrder;
            }
        }

        private void OnEnable()
        {
            m_refreshPending = true;
        }

        private void LateUpdate()
        {
            if (m_refreshPending)
            {
                ImmediateRefresh();
            }
        }

        /// <summary>
        /// Shows the user's values at the end of this frame.
        /// </summary>
        public void Refresh()
        {
            m_refreshPending = true;
        }

        public void ImmediateRefresh()
        {
            // Until the login fills the user, the frame waits
            CFUser user = AppManager.User;
            if (user == null || !AppManager.OnlineServiceManager.GetCFService<CF.Online.CFUserService>().IsloggedIn)
            {
                return;
            }

            m_refreshPending = false;
            TeamNameText.SetText(user.Name);
            PrestigeLevelText.SetText(user.PrestigeLevel.ToString());

            if (!PauseCurrency)
            {
                CFWallet wallet = user.Wallet;
                PremiumCurrencyText.SetText(wallet.PremiumCurrency.ToString("N0"));
                SoftCurrencyText.SetText(wallet.SoftCurrency.ToString("N0"));
                TrainingPointsText.SetText(wallet.TrainingPoints.ToString("N0"));
                RecruitPointsText.SetText(wallet.RecruitPoints.ToString("N0"));
            }
        }

        /// <summary>
        /// Drops what the chips showed in place of the wallet, and shows the wallet again.
        /// </summary>
        public void ClearOverrideWallets(bool immediate = false)
        {
            PauseCurrency = false;
            if (immediate)
            {
                ImmediateRefresh();
            }
            else
            {
                Refresh();
            }
        }

        public void EnableStore()
        {
            StoreButton.interactable = true;
        }

        public void EnableStatsButton()
        {
            StatsButton.interactable = true;
        }

        /// <summary>
        /// Draws the frame above the popup that is showing (the store).
        /// </summary>
        public void BringTopFrameToFront()
        {
            if (FrameCanvas != null)
            {
                FrameCanvas.overrideSorting = true;
                FrameCanvas.sortingOrder = FrontSortingOrder;
            }
        }

        public void BringTopFrameToDefaultZDepth()
        {
            if (FrameCanvas != null)
            {
                FrameCanvas.sortingOrder = m_defaultSortingOrder;
            }
        }
    }
}
