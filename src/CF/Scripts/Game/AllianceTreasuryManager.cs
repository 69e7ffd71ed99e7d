using System;
using System.Collections;
using System.Collections.Generic;
using CF.Online;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;
using UnityEngine;

/// <summary>
/// The alliance treasury: the alliance's wins go into the current treasury event, and the level they reach
/// gives a boost for the next one. Holds the current event, the previous one (whose boost is active now),
/// and whether the user has seen that boost yet. Filled from the "alliance_boost" part of the alliance data:
/// { "current": {treasury event}, "previous": {treasury event} }.
/// </summary>
public class AllianceTreasuryManager
{
	private const string c_seenBoostKey = "treasury_seen_boost_event";

	private AllianceTreasuryEvent m_currentEvent;
	private AllianceTreasuryEvent m_previousEvent;

	// Raised when the treasury events have been loaded again
	public event Action OnEventsRefreshed;

	public AllianceTreasuryManager()
	{
		m_previousEvent = CreateEmptyEvent();
	}

	public AllianceTreasuryEvent CurrentEvent
	{
		get { return m_currentEvent; }
	}

	// Never null: an event without wins or boost when there was none
	public AllianceTreasuryEvent PreviousEvent
	{
		get { return m_previousEvent; }
	}

	public bool HasCurrentEvent
	{
		get { return m_currentEvent != null && m_currentEvent.ID >= 0; }
	}

	// The boost won in the previous event has not been shown to the user yet
	public bool HasNewBoost
	{
		get
		{
			return m_previousEvent.ID >= 0 && m_previousEvent.Boost != null && m_previousEvent.BoostLevel > 0 &&
				PlayerPrefs.GetInt(c_seenBoostKey, -1) != m_previousEvent.ID;
		}
	}

	public void UpdateSeenBoost()
	{
		if (m_previousEvent.ID >= 0)
		{
			PlayerPrefs.SetInt(c_seenBoostKey, m_previousEvent.ID);
		}
	}

	/// <summary>
	/// Seconds until the current treasury event ends, -1 when there is none.
	/// </summary>
	public int GetTimeRemaining()
	{
		if (!HasCurrentEvent)
		{
			return -1;
		}

		TimeService timeService = AppManager.OnlineServiceManager != null ? AppManager.OnlineServiceManager.GetFenbeLioService<TimeService>() : null;
		long now = timeService != null ? timeService.ComputedCurrentServerTimeRaw : DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		return (int)Math.Max(-1L, m_currentEvent.EndTimestamp - now);
	}

	public void LoadFromData(IDictionary<string, object> data)
	{
		if (data == null)
		{
			return;
		}

		IDictionary<string, object> eventData;
		if (Helpers.TryGetTypedValue(data, "current", out eventData))
		{
			m_currentEvent = new AllianceTreasuryEvent(eventData);
		}

		if (Helpers.TryGetTypedValue(data, "previous", out eventData))
		{
			m_previousEvent = new AllianceTreasuryEvent(eventData);
		}

		if (HasCurrentEvent && AppManager.AllianceManager != null && AppManager.AllianceManager.UserInAlliance)
		{
			AppManager.AllianceManager.Alliance.UpdateMemberTreasuryContributions(m_currentEvent);
		}

		if (OnEventsRefreshed != null)
		{
			OnEventsRefreshed();
		}
	}

	/// <summary>
	/// The user joined or left an alliance: the treasury is the new alliance's, loaded again.
	/// </summary>
	public void RefreshAlliance()
	{
		m_currentEvent = null;
		m_previousEvent = CreateEmptyEvent();

		if (OnEventsRefreshed != null)
		{
			OnEventsRefreshed();
		}

		if (AppManager.Instance != null && AppManager.AllianceManager.UserInAlliance)
		{
			AppManager.Instance.StartCoroutine(RefreshTreasury());
		}
	}

	private IEnumerator RefreshTreasury()
	{
		// The change of alliance comes inside an alliance answer: the alliance service is free from the next frame
		yield return null;
		yield return new RefreshAllianceTreasuryRequest().Run();
	}

	private static AllianceTreasuryEvent CreateEmptyEvent()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data["event"] = -1;
		data["wins"] = 0;
		return new AllianceTreasuryEvent(data);
	}
}
