using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the weights that rarities of athletes should be.
/// Can be used for things like Gacha or ExtraTime chances
/// </summary>
public class GachaChanceData {
	public event System.Action OnChancesUpdated;

	private float[] m_freeWeights;
	private float[] m_premiumWeights;
	private float[] m_packWeights;
	private float[] m_newTalentWeights;
	
	private long m_lastRefreshTime = -1;
	private bool m_isAlt;
	private bool m_liveEventSet = false;

	public bool NeedsUpdating {
		get {
			return m_lastRefreshTime < 0 || (CFUtilities.ConvertDateTimeToEpoch(System.DateTime.UtcNow) - m_lastRefreshTime) > 120;
		}
	}
	public bool IsAlternate { get { return m_isAlt; } }
	public Color BgColor { get; private set; }
	public Color TextColor { get; private set; }
	public string EventName { get; private set; }

	public void LoadFromData(IDictionary<string, object> data) {
		List<object> vals;
		if(MelriLor.FenbeLio.Helpers.TryGetTypedValue<List<object>>(data, "free", out vals)) {
			m_freeWeights = new float[vals.Count];
			for(int i = 0; i < vals.Count; ++i) { 
				m_freeWeights[i] = System.Convert.ToSingle(vals[i]);
			}
		}

		if(MelriLor.FenbeLio.Helpers.TryGetTypedValue<List<object>>(data, "premium", out vals)) {
			m_premiumWeights = new float[vals.Count];
			for(int i = 0; i < vals.Count; ++i) { 
				m_premiumWeights[i] = System.Convert.ToSingle(vals[i]);
			}
		}

		if(MelriLor.FenbeLio.Helpers.TryGetTypedValue<List<object>>(data, "pack", out vals)) {
			m_packWeights = new float[vals.Count];
			for(int i = 0; i < vals.Count; ++i) { 
				m_packWeights[i] = System.Convert.ToSingle(vals[i]);
			}
		}
		
		if(MelriLor.FenbeLio.Helpers.TryGetTypedValue<List<object>>(data, "new", out vals)) {
			m_newTalentWeights = new float[vals.Count];
			for(int i = 0; i < vals.Count; ++i) { 
				m_newTalentWeights[i] = System.Convert.ToSingle(vals[i]);
			}
		}


		MelriLor.FenbeLio.Helpers.TryGetTypedValue<bool>(data, "is_alt", out m_isAlt);

		m_lastRefreshTime = CFUtilities.ConvertDateTimeToEpoch(System.DateTime.UtcNow);
		
		if(!m_isAlt)
			m_liveEventSet = false;
		
		UpdateLiveEvent();

		if(OnChancesUpdated != null)
			OnChancesUpdated();
	}

	public float GetWeight(RecruitmentType type, AthleteRarity rarity) {
		int rarityIndex = (int)rarity;
		
		switch(type) {
		case RecruitmentType.Free:
		case RecruitmentType.FreeSpeedUp:
			if(m_freeWeights != null && m_freeWeights.Length > rarityIndex) {
				return m_freeWeights[rarityIndex];
			}
			break;
		case RecruitmentType.Premium:
			if (AppManager.User.Wallet.NewTalentTokens > 0)
			{
				if (m_newTalentWeights != null && m_newTalentWeights.Length > rarityIndex)
				{
					return m_newTalentWeights[rarityIndex];
				}
			}
			else
			{
				if (m_premiumWeights != null && m_premiumWeights.Length > rarityIndex)
				{
					return m_premiumWeights[rarityIndex];
				}
			}
			break;
		case RecruitmentType.PremiumPack:
			if(m_packWeights != null && m_packWeights.Length > rarityIndex) {
				return m_packWeights[rarityIndex];
			}
			break;
		}

		return 0;
	}

	public void ForceRefresh() {
		m_lastRefreshTime = -1;
	}

	public void UpdateLiveEvent() {
		
		if(m_liveEventSet)
			return;
		
		if(!m_isAlt)
			return;
		
		var theEvent = AppManager.LiveEventsManager.CurrentEvent;
		
		if(theEvent != null) {
			BgColor = theEvent.BackgroundColor;
			TextColor = theEvent.TitleTextColor;
			EventName = AppManager.MultiplayerManager.LeaderboardName;
			m_liveEventSet = true;
		}
		else {
			BgColor = Color.black;
			TextColor = Color.white;
			if(string.IsNullOrEmpty(EventName))
				EventName = AppManager.MultiplayerManager.LeaderboardName;
		}
	}
}
