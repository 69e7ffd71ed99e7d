/*
 * Drives one season's bowl (playoff) widget on the campaign map. PopulateDirectly compares the
 * season with campaign progress and the user's prestige level, then shows the hidden, locked or
 * unlocked roots and one of four status layouts inside the unlocked panel. The status setters only
 * toggle child objects and set texts, so SetToUnlocked must run before them, as PopulateDirectly
 * does. The anchor methods place the widget's RectTransform at the top/bottom or left/right edge
 * with fixed margins and fetch that RectTransform on first use. m_locked, set by the root setters,
 * later decides the bottom vertical margin.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 618

public class UiCampaignBowlWidgetPopulator : MonoBehaviour
{
    [Header("Locked")]
    public GameObject LockedRoot;
    public LocaliseText BowlTitleTextLocked;
    public Text SeasonTextLocked;
    public Text RequirementText;

    [Header("Unlocked")]
    public GameObject UnLockedRoot;
    public LocaliseText BowlTitleTextUnLocked;
    public LocaliseText TypeOfRewardText;
    public LocaliseText CompleteText;
    public Text SeasonText;
    public MelriLor.UI.SmartText QualifyText;
    public MelriLor.UI.SmartText Prize;

    /// <summary>
    /// Format for the finished-season qualify text; {0} receives the trophy count and {1} the fixed
    /// target of 36.
    /// </summary>
    private const string TrophyRequiredKey = "<img=Football_gem/> {0}/{1}";
    private const string SeasonKey = "Campaign_Season";

    /// <summary>
    /// Gap from the anchored horizontal edge; ApplyXOffset and SetToHorizontalAnchors add their x
    /// offset to it.
    /// </summary>
    private const float XMargin = 127f;
    /// <summary>
    /// Gap from the anchored vertical edge; SetToVerticalAnchors subtracts or adds yOffset, except
    /// for a locked widget at the bottom, which gets 0.
    /// </summary>
    private const float YMargin = 131f;

    private RectTransform m_rect;

    private bool m_locked;
    /// <summary>
    /// -1 means nothing has been populated yet, so the first PopulateDirectly call for season 0 is
    /// not skipped by the same-season check.
    /// </summary>
    private int m_season = -1;

    public bool Locked
    {
        get { return m_locked; }
    }
    public int Season
    {
        get { return m_season; }
    }

    public void PopulateDirectly(int season)
    {
        // Whilst lerping over there are some states which cause this to be called many times per frame, this avoids that.
        if (m_season == season)
        {
            return;
        }

        // Stored before any branch, so a season whose definition is missing is remembered and not
        // retried until the season changes.
        m_season = season;

        // Seasons beyond the one in progress are hidden entirely; e.g. with progress at season 2,
        // season 3 hides while seasons 0–2 go on to the definition checks.
        if (season > AppManager.CampaignModeManager.ProgressMatchSeasonToComplete)
        {
            SetToHidden();
        }
        else
        {
            CampaignSeasonDefinition seasonDef = AppManager.DatabaseManager.CampaignSeasonDatabase[season];
            if (seasonDef == null)
            {
                MelriLor.Core.Log.Error("Missing Season Definition for season {0}", season);
                return;
            }

            // Prestige gate: a definition requiring prestige 5 shows as locked to a level-4 user,
            // with 5 printed as the requirement.
            if (seasonDef.PrestigeRequirement > AppManager.User.PrestigeLevel)
            {
                SetToLocked(seasonDef, season);
            }
            else
            {
                SetToUnlocked(seasonDef, season);
                int nTrophies = AppManager.CampaignModeManager.GetNumberOfTrophiesEarnedForSeason(season);
                // The in-progress season is measured against CupRequirement for qualification;
                // earlier seasons are measured against the fixed 36 for completion.
                if (m_season == AppManager.CampaignModeManager.ProgressMatchSeasonToComplete)
                {
                    if (nTrophies >= seasonDef.CupRequirement)
                    {
                        SetToQualifiedButHaventFinishTheMatch(seasonDef, nTrophies);
                    }
                    else
                    {
                        SetToNotQualified(seasonDef, nTrophies);
                    }
                }
                else
                {
                    // e.g. 30 trophies in a finished season shows "30/36" with the completion
                    // reward; 36 or more shows only CompleteText.
                    if (nTrophies >= 36)
                    {
                        SetToAllCompleted();
                    }
                    else
                    {
                        SetToFinishedButNotCompleted(seasonDef, nTrophies);
                    }
                }
            }
        }
    }

    /// <summary>
    /// m_locked is set true, so SetToVerticalAnchors treats a hidden widget like a locked one at
    /// the bottom (margin 0).
    /// </summary>
    public void SetToHidden()
    {
        LockedRoot.SetActive(false);
        UnLockedRoot.SetActive(false);
        m_locked = true;
    }

    public void SetToLocked(CampaignSeasonDefinition seasonDef, int season)
    {
        m_season = season;

        BowlTitleTextLocked.SetKey(seasonDef.PlayoffNameKey);
        // The season label is 1-based: season index 0 is passed as 1 to the Campaign_Season
        // translation.
        SeasonTextLocked.SetText(
            AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters(SeasonKey, season + 1));
        RequirementText.SetText(seasonDef.PrestigeRequirement.ToString());
        LockedRoot.SetActive(true);
        UnLockedRoot.SetActive(false);
        m_locked = true;
    }

    public void SetToUnlocked(CampaignSeasonDefinition seasonDef, int season)
    {
        m_season = season;

        BowlTitleTextUnLocked.SetKey(seasonDef.PlayoffNameKey);
        SeasonText.SetText(
            AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters(SeasonKey, season + 1));
        LockedRoot.SetActive(false);
        UnLockedRoot.SetActive(true);
        m_locked = false;
    }

    /// <summary>
    /// Toggles only children of the unlocked panel and relies on SetToUnlocked having already shown
    /// UnLockedRoot.
    /// </summary>
    public void SetToAllCompleted()
    {
        CompleteText.gameObject.SetActive(true);
        QualifyText.gameObject.SetActive(false);
        TypeOfRewardText.gameObject.SetActive(false);
        Prize.gameObject.SetActive(false);
    }

    public void SetToFinishedButNotCompleted(CampaignSeasonDefinition seasonDef, int nTrophies)
    {
        CompleteText.gameObject.SetActive(false);
        QualifyText.SetText(string.Format(TrophyRequiredKey, nTrophies, 36));
        QualifyText.gameObject.SetActive(true);
        TypeOfRewardText.SetKey("Campaign_CompletionReward");
        TypeOfRewardText.gameObject.SetActive(true);
        // The reward text is looked up from m_season, not from the seasonDef argument.
        Prize.SetText(AppManager.CampaignModeManager.GetSeasonRewardStrings(m_season).completionReward);
        Prize.gameObject.SetActive(true);
    }

    /// <summary>
    /// Used for the in-progress season once trophies reach CupRequirement; the prize shown is the
    /// playoff win reward.
    /// </summary>
    public void SetToQualifiedButHaventFinishTheMatch(CampaignSeasonDefinition seasonDef, int nTrophies)
    {
        CompleteText.gameObject.SetActive(false);
        QualifyText.SetText(AppManager.DatabaseManager.LanguageDatabase.Translate("Campaign_Qualified"));
        QualifyText.gameObject.SetActive(true);
        TypeOfRewardText.SetKey("Campaign_VictoryReward");
        TypeOfRewardText.gameObject.SetActive(true);
        Prize.SetText(AppManager.CampaignModeManager.GetSeasonRewardStrings(m_season).playOffWinReward);
        Prize.gameObject.SetActive(true);
    }

    public void SetToNotQualified(CampaignSeasonDefinition seasonDef, int nTrophies)
    {
        CompleteText.gameObject.SetActive(false);
        // e.g. 4 trophies against a requirement of 6 pass 4 and 6 to Campaign_TrophiesRequired.
        QualifyText.SetText(
            AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters("Campaign_TrophiesRequired",
                nTrophies, seasonDef.CupRequirement));
        QualifyText.gameObject.SetActive(true);
        TypeOfRewardText.SetKey("Campaign_VictoryReward");
        TypeOfRewardText.gameObject.SetActive(true);
        Prize.SetText(AppManager.CampaignModeManager.GetSeasonRewardStrings(m_season).playOffWinReward);
        Prize.gameObject.SetActive(true);
    }

    public void SetToVerticalAnchors(bool top, float yOffset = 0f)
    {
        int signum = top ? +1 : -1;
        int anchor = top ? 1 : 0;
        // Top: anchor y=1 and position -(131 - yOffset), so the widget sits below the top edge.
        // Bottom: anchor y=0 and position +(131 + yOffset), or 0 when locked.
        var yMarginFinal = top ? (YMargin - yOffset) : m_locked ? 0 : (YMargin + yOffset);

        if (m_rect == null)
        {
            m_rect = GetComponent<RectTransform>();
        }

        m_rect.anchorMax = new Vector2(m_rect.anchorMax.x, anchor);
        m_rect.anchorMin = new Vector2(m_rect.anchorMin.x, anchor);
        // Negating signum makes the margin always point inward from the chosen edge.
        m_rect.anchoredPosition = new Vector2(m_rect.anchoredPosition.x, -signum * yMarginFinal);
    }

    public void ApplyXOffset(float xOffset)
    {
        if (m_rect == null)
        {
            m_rect = GetComponent<RectTransform>();
        }

        // Keeps the widget on its current side: x=-127 with xOffset 20 gives -147. Mathf.Sign
        // returns 1 for 0, so an x of 0 ends up on the positive side.
        float xSign = Mathf.Sign(m_rect.anchoredPosition.x);
        m_rect.anchoredPosition = new Vector2(xSign * (XMargin + xOffset), m_rect.anchoredPosition.y);
    }

    public void SetToHorizontalAnchors(bool left, float xOffset)
    {
        int anchor = left ? 0 : 1;
        int signum = left ? +1 : -1;

        if (m_rect == null)
        {
            m_rect = GetComponent<RectTransform>();
        }

        m_rect.anchorMax = new Vector2(anchor, m_rect.anchorMax.y);
        m_rect.anchorMin = new Vector2(anchor, m_rect.anchorMin.y);
        // A left anchor (x=0) pushes right by the margin and a right anchor (x=1) pushes left;
        // xOffset widens the gap either way.
        m_rect.anchoredPosition = new Vector2(signum * (XMargin + xOffset), m_rect.anchoredPosition.y);
    }
}
