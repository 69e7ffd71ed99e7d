/*
 * Fills one achievement row from a UserAchievement. Populate casts the content and calls Refresh,
 * which sets the title. It then shows the complete, in-progress or awaiting-collection panel, or
 * none for other states. It also fills the description, progress, goal and reward texts for that
 * state. SetManager links the row to its screen manager and alternates the background colour by
 * row index. The collect button forwards the row to the manager's ClaimAchievementReward.
 * OnCollected plays a coin sound and the collect animation.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using CodeStage.AntiCheat.ObscuredTypes;
using MelriLor.UI;

public class UiAchievementPopulator : UiPopulator
{
    [SerializeField] private Graphic Background;

    [SerializeField] private LocaliseText TitleText;
    [SerializeField] private Text DescriptionText;
    [SerializeField] private GameObject CompleteParent;

    /// <summary>
    /// Widgets shown only while the achievement is in progress.
    /// </summary>
    [SerializeField] private InProgressState InProgress;
    [System.Serializable]
    private struct InProgressState
    {
        public GameObject Parent;
        public Slider ProgressBar;
        public Text ProgressText;
        public SmartText PrizeText;
    }

    /// <summary>
    /// Widgets shown only while a finished tier waits for its reward to be collected.
    /// </summary>
    [SerializeField] private AwaitingCollectionState AwaitingCollection;
    [System.Serializable]
    private struct AwaitingCollectionState
    {
        public GameObject Parent;
        public SmartText CollectText;
    }

    [SerializeField]
    private Animation CollectAnimation;

    [SerializeField]
    private Color m_bgColor;

    [SerializeField]
    private Color m_bgColorAlt;

    private UserAchievement m_achievement;
    private UiAchievementScreenManager m_manager;

    public UserAchievement Achievement
    {
        get
        {
            return m_achievement;
        }
    }

    public override void Populate<T>(T content)
    {
        // Content that is not a UserAchievement gives null here, and Refresh then hides the row.
        m_achievement = content as UserAchievement;
        Refresh();
    }

    public void Refresh()
    {
        if (m_achievement == null)
        {
            this.Hide();
            return;
        }

        TitleText.SetKey(m_achievement.Definition.Name);
        // A definition that is not enabled gets a yellow title instead of white.
        TitleText.Color = m_achievement.Definition.Enabled ? Color.white : Color.yellow;

        switch (m_achievement.CurrentState)
        {
            case AchievementTierState.AwaitingCollection:
                CompleteParent.Hide();
                InProgress.Parent.Hide();
                AwaitingCollection.Parent.Show();

                // With unique tier descriptions, the formatted description goes on its own line
                // above the formatted info.
                if (m_achievement.Definition.HasUniqueTierDescriptions)
                {
                    DescriptionText.SetText(m_achievement.FormattedDescription + '\n' + m_achievement.FormattedInfo);
                }
                else 
                {
                    DescriptionText.SetText(m_achievement.FormattedInfo);    
                }

                DescriptionText.Show();

                // Joins the translated collect label, a gold icon tag and the reward with group
                // separators, e.g. a reward of 1500 gives "… +<img=gold_small/> 1,500" in an
                // English culture.
                string collectText = string.Format("{0} +<img=gold_small/> {1:N0}", AppManager.DatabaseManager.LanguageDatabase.Translate("Tournament_PrizeCollect"), m_achievement.CurrentReward);
                AwaitingCollection.CollectText.SetText(collectText);
                break;

            case AchievementTierState.InProgress:
                CompleteParent.Hide();
                InProgress.Parent.Show();
                AwaitingCollection.Parent.Hide();

                if (m_achievement.Definition.HasUniqueTierDescriptions)
                {
                    DescriptionText.SetText(m_achievement.FormattedDescription + '\n' + m_achievement.FormattedInfo);
                }
                else
                {
                    DescriptionText.SetText(m_achievement.FormattedInfo);
                }

                DescriptionText.Show();

                InProgress.ProgressBar.value = m_achievement.CurrentProcessPercentage;

				string progressText;
				// Values above 2000 are shown in thousands with at most one decimal: 2500 gives
				// "2.5K" and 12000 gives "12K". Exactly 2000 stays "2,000".
				if (m_achievement.CurrentProgress > 2000f)
				{
                    progressText = string.Format("{0:#,##0.#}K", m_achievement.CurrentProgress * 0.001f);
				}
				else 
				{
                    progressText = string.Format("{0:N0}", m_achievement.CurrentProgress);
				}

                string goalText;
				// The goal uses the same thousands rule as the progress value.
				if (m_achievement.CurrentGoal > 2000f)
				{
                    goalText = string.Format("{0:#,##0.#}K", m_achievement.CurrentGoal * 0.001f);
				}
				else 
				{
                    goalText = string.Format("{0:N0}", m_achievement.CurrentGoal);
				}

                // E.g. progress 1500 with goal 5000 reads "1,500 / 5K".
                InProgress.ProgressText.SetText(string.Format("{0} / {1}", progressText, goalText));
                InProgress.PrizeText.SetText(string.Format("<img=gold_small/> {0:N0}", m_achievement.CurrentReward));
                break;

            // A completed achievement shows only the complete marker and hides the description.
            case AchievementTierState.Complete:
                CompleteParent.Show();
                InProgress.Parent.Hide();
                AwaitingCollection.Parent.Hide();
                DescriptionText.Hide();
                break;

            // Any other state hides every panel and the description.
            default:
                CompleteParent.Hide();
                InProgress.Parent.Hide();
                AwaitingCollection.Parent.Hide();
                DescriptionText.Hide();
                break;
        }
    }
    
    public void SetManager(UiAchievementScreenManager manager, int index)
    {
        m_manager = manager;
        // Even indices use m_bgColor and odd ones m_bgColorAlt, so adjacent rows alternate.
        Background.SetColor(index % 2 == 0 ? m_bgColor : m_bgColorAlt);
    }

    public void OnCollectButtonPressed()
    {
        // A row with no manager ignores the collect press.
        if (m_manager != null)
        {
            m_manager.ClaimAchievementReward(this);
        }
    }

    public void OnCollected()
    {
        AppManager.SFXPool.PlaySound(SFXAudioKey.UI_Generic_CoinsSlide, false, 1.0f);
        CollectAnimation.Play();
    }
}
