using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using MelriLor.FenbeLio.Services;

/// <summary>
/// The live event running now, if any. The server's limited time events carry a live event GUID
/// (and optionally the cost row the event uses); the event's look and texts are the
/// <see cref="LiveEventDescription"/> of that GUID, which ships under Resources. An event is
/// available until its end time passes.
/// </summary>
public class LiveEventsManager
{
    /// <summary>Where the live event descriptions are, one asset a GUID.</summary>
    public const string DescriptionsPath = "Data/LiveEvents/";

    private readonly List<LiveEvent> m_events = new List<LiveEvent>();
    private readonly Dictionary<string, LiveEventDescription> m_descriptions = new Dictionary<string, LiveEventDescription>();

    /// <summary>True while a live event with a known description has not ended.</summary>
    public bool EventAvailable
    {
        get { return GetCurrentLiveEvent() != null; }
    }

    /// <summary>The description of the running live event; null when none runs.</summary>
    public LiveEventDescription CurrentEvent
    {
        get
        {
            LiveEvent liveEvent = GetCurrentLiveEvent();
            return liveEvent == null ? null : liveEvent.EventDescription;
        }
    }

    /// <summary>The cost row the running live event uses; -1 when none (or the event keeps the user's).</summary>
    public int CurrentEventCostRow
    {
        get
        {
            LiveEvent liveEvent = GetCurrentLiveEvent();
            return liveEvent == null ? -1 : liveEvent.CostRow;
        }
    }

    /// <summary>
    /// Takes the server's limited time events: those that carry a live event become the live events.
    /// </summary>
    public void LoadEvents(IList<LimitedTimeEvent> limitedTimeEvents)
    {
        m_events.Clear();
        if (limitedTimeEvents == null)
        {
            return;
        }

        for (int i = 0; i < limitedTimeEvents.Count; i++)
        {
            LiveEvent liveEvent = new LiveEvent();
            if (limitedTimeEvents[i] == null || !liveEvent.ParseFenbeLioEvent(limitedTimeEvents[i]) || string.IsNullOrEmpty(liveEvent.GUID))
            {
                continue;
            }

            liveEvent.EventDescription = GetDescription(liveEvent.GUID);
            if (liveEvent.EventDescription == null)
            {
                Log.Warning("LiveEventsManager: no description for live event {0}", liveEvent.GUID);
                continue;
            }

            m_events.Add(liveEvent);
        }

        m_events.Sort((a, b) => a.EndTimestamp.CompareTo(b.EndTimestamp));
    }

    /// <summary>Seconds until the running live event ends; 0 when none runs.</summary>
    public long GetTimeRemaining()
    {
        LiveEvent liveEvent = GetCurrentLiveEvent();
        if (liveEvent == null)
        {
            return 0;
        }

        return Math.Max(0, liveEvent.EndTimestamp - CFUtilities.GetCurrentServerTime());
    }

    #region Private Methods

    // The live event that ends first among those still running
    private LiveEvent GetCurrentLiveEvent()
    {
        long now = CFUtilities.GetCurrentServerTime();
        for (int i = 0; i < m_events.Count; i++)
        {
            if (m_events[i].EndTimestamp > now)
            {
                return m_events[i];
            }
        }

        return null;
    }

    private LiveEventDescription GetDescription(string guid)
    {
        LiveEventDescription description;
        if (!m_descriptions.TryGetValue(guid, out description))
        {
            description = Resources.Load<LiveEventDescription>(DescriptionsPath + guid);
            m_descriptions[guid] = description;
        }

        return description;
    }

    #endregion
}
