/*
 * Fills a tournament prize list for the player's current division. It sets the division and
 * tournament titles and reads that division's tiers into m_tiers. It then tints the backgrounds
 * and title with the event colours when a live event is placed on the tournament title, or with
 * the no-event colours otherwise, and sizes the scroll content to one row per tier. The base class
 * calls PopulateChild for each row, which reads m_tiers by index, so m_tiers must be set before
 * the element count changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiTournamentInfoPrizesPopulator : ScrollRectContentPopulator
{
    public ScrollRectContentLayout Content;

    public LocaliseText DivisionTitle;
    public LocaliseText TournamentTitle;

    public GameObject EventParent;
    public Graphic[] Backgrounds;

    public Graphic BonusText;
    public Color NoEventTextColor;
    public Color NoEventBgColor;

    /// <summary>
    /// Filled by Populate from the division's partition; PopulateChild indexes into it.
    /// </summary>
    public List<TournamentTier> m_tiers;

    [System.NonSerialized]
    public bool Populated;

    private void OnEnable()
    {
        Populate();
    }

    public void Populate()
    {
        if (Populated)
        {
            return;
        }

        int division = AppManager.MultiplayerManager.CurrentDivision;

        DivisionTitle.SetKey(string.Format("Tournament_Division_{0}", division));
        TournamentTitle.SetKey(AppManager.MultiplayerManager.LeaderboardName);

        m_tiers = AppManager.MultiplayerManager.CurrentTournament.GetPartition(division).Tiers;

        if (AppManager.LiveEventsManager.EventAvailable && AppManager.LiveEventsManager.CurrentEvent.EventPlacement == LiveEventPlacement.TOURNAMENT_TITLE)
        {
            LiveEventDescription currentEvent = AppManager.LiveEventsManager.CurrentEvent;

            EventParent.Show();

            for (int j = 0; j < Backgrounds.Length; ++j)
            {
                Backgrounds[j].SetColor(currentEvent.BackgroundColor);
            }

            TournamentTitle.GetComponent<Graphic>().SetColor(currentEvent.TitleTextColor);
            BonusText.SetColor(currentEvent.TitleTextColor);
        }
        else
        {
            EventParent.Hide();

            for (int j = 0; j < Backgrounds.Length; ++j)
            {
                Backgrounds[j].SetColor(NoEventBgColor);
            }

            TournamentTitle.GetComponent<Graphic>().SetColor(NoEventTextColor);
        }

        // An unchanged count goes through Repopulate; a different count is assigned to
        // ElementCount instead.
        if (Content.ElementCount == m_tiers.Count)
        {
            Content.Repopulate();
        }
        else
        {
            Content.ElementCount = m_tiers.Count;
        }

        Populated = true;
    }

    public override void PopulateChild(GameObject child, int index)
    {
        UiTournamentPrizePopulator populator = child.GetComponentInChildren<UiTournamentPrizePopulator>();
        if (populator != null && index >= 0 && index < m_tiers.Count)
        {
            TournamentTier tier = m_tiers[index];
            // The row is marked as the player's when the tier ID equals the manager's CurrentTier.
            populator.Populate(tier, tier.ID == AppManager.MultiplayerManager.CurrentTier);
        }
    }
}
