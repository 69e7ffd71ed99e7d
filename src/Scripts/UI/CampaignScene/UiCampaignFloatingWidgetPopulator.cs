/*
 * Keeps a floating copy of the bowl widget pinned while the map scrolls. Each frame it asks the
 * scroll updater which season is at the camera top, repopulates the shared populator when that
 * changes, and positions the bowl widgets of that season and the one before it. It then measures
 * the scroll past the previous season's end to choose between showing the season's own widget,
 * with the floating one pushed off-screen, or hiding it and bringing the floating one back.
 * Without scrollScript, Awake disables the component so Update never runs.
 */
using UnityEngine;
#pragma warning disable 618

public class UiCampaignFloatingWidgetPopulator : MonoBehaviour
{
    public UiCampaignBowlWidgetPopulator populator;
    public MapScrollSeasonsUpdater scrollScript;

    private UiCampaignSeasonPopulator m_currentSeason;
    private UiCampaignSeasonPopulator m_previousSeason;

    private RectTransform m_rect;

    private void Awake()
    {
        // The floating widget is always anchored to the top edge.
        populator.SetToVerticalAnchors(true);

        m_rect = GetComponent<RectTransform>();

        if (scrollScript == null)
        {
            Debug.LogError("UiCampaignFloatingWidgetPopulator:: scroll reference missing!");
            enabled = false;
        }
    }

    private void Update()
    {
        int seasonIndx = scrollScript.GetSeasonShownAtCameraTop();
        // Also repopulates when the populator's season differs from the one at the camera top,
        // e.g. after another caller populated it.
        if (m_currentSeason == null || seasonIndx != m_currentSeason.Season || populator.Season != seasonIndx )
        {
            PopulateChangeOfSeason(seasonIndx);
        }
        UpdateFloatingWidget();
    }

    private void PopulateChangeOfSeason(int season)
    {
        UpdateCurrentSeasonObjs(season);

        // Odd seasons anchor left, even seasons right
        bool bLeftWidget = (m_currentSeason.Season % 2) == 1;

        populator.SetToHorizontalAnchors(bLeftWidget, 0f);
        populator.PopulateDirectly(m_currentSeason.Season);

        if (m_previousSeason != null)
        {
            m_previousSeason.bowlMatchPopulator.bowlWidget.gameObject.SetActive(true);
            m_previousSeason.bowlMatchPopulator.bowlWidget.SetToVerticalAnchors(true);
            m_previousSeason.bowlMatchPopulator.bowlWidget.ApplyXOffset(scrollScript.CamWidthToSeasonWidthOffset);
        }

        m_currentSeason.bowlMatchPopulator.bowlWidget.gameObject.SetActive(true);
        m_currentSeason.bowlMatchPopulator.bowlWidget.SetToVerticalAnchors(false);
        m_currentSeason.bowlMatchPopulator.bowlWidget.ApplyXOffset(scrollScript.CamWidthToSeasonWidthOffset);
    }

    private void UpdateCurrentSeasonObjs(int season)
    {
        m_currentSeason = scrollScript.GetSeasonRootObj(season);
        // Season 0 has no previous season; UpdateFloatingWidget then hides the current season's
        // widget and returns early.
        m_previousSeason = (season >= 1) ? scrollScript.GetSeasonRootObj(season - 1) : null;
    }

    private const float yMargin = 131f;
    private void UpdateFloatingWidget()
    {
        if (m_previousSeason == null)
        {
            if (m_currentSeason.bowlMatchPopulator.bowlWidget.gameObject.activeInHierarchy)
            {
                m_currentSeason.bowlMatchPopulator.bowlWidget.gameObject.SetActive(false);
            }
            return;
        }

        float yBoundRef = scrollScript.GetScrollYForTopAlignedToSeasonEnd(m_previousSeason.Season);
        float yScroll = scrollScript.GetCurrentScrollY();

        // The threshold is one margin (131) when the widget is locked and two (262) when unlocked;
        // e.g. deltaY 200 hides a locked widget but keeps an unlocked one shown, with the floating
        // copy moved to x=-10000.
        float deltaY = yScroll - yBoundRef;

        if (deltaY > (m_currentSeason.bowlMatchPopulator.bowlWidget.Locked ? 1 : 2 ) * yMargin)
        {
            bool bLeftWidget = (m_currentSeason.Season % 2) == 1;
            // Re-anchoring restores the floating widget's x from -10000 to the margin on the
            // season's side.
            populator.SetToHorizontalAnchors(bLeftWidget, 0f);

            m_currentSeason.bowlMatchPopulator.bowlWidget.gameObject.SetActive(false);
        }
        else
        {
            // Need the position of the bowl to actually be off screen...
            // Rest of calculation currently uses the bowl that is on screen
            m_rect.anchoredPosition = new Vector2(-10000, m_rect.anchoredPosition.y);

            m_currentSeason.bowlMatchPopulator.bowlWidget.gameObject.SetActive(true);
        }
    }
}
