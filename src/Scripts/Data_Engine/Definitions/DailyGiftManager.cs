using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelriLor.FenbeLio.Services;
using Chronos;

/////////////////////////////////////////////////////////////////
//DailyGiftManager (T20-1323)
//Daily gifts that new components are able to use. Gifts are
//given after dailycheckin.
/////////////////////////////////////////////////////////////////
public class DailyGiftManager
{
	const int numGifts = 3;

	private Int64 m_dailyGiftExpiryTime;
	private List<DailyGift> m_dailyGifts = new List<DailyGift>();
	private int m_lastGiftClaimed;

	public DailyGiftManager()
	{
		m_dailyGiftExpiryTime = -1;
		m_lastGiftClaimed = -1;
		IviWatched = false;
	}

    #region Properties
	static Dictionary<string, CurrencyType> CurrencyTypeLUT = new Dictionary<string, CurrencyType>()
	{
		{ "pc", CurrencyType.Premium },
		{ "sc", CurrencyType.Soft },
		{ "tp", CurrencyType.TrainingPoints },
		{ "rp", CurrencyType.RecruitPoints },
		{ "gt1", CurrencyType.PremiumScoutTokens },
		{ "ntt", CurrencyType.NewTalentTokens },
		{ string.Empty, CurrencyType.END}
	};

	public List<DailyGift> DailyGifts
	{
		get { return m_dailyGifts; }
	}

	public bool IviWatched
	{
		get;
		set;
	}
	#endregion

	#region Methods
	public void LoadFromData(IDictionary<string, object> data)
	{
		CFUtilities.TryGetNumericValue(data, "timestamp", ref m_dailyGiftExpiryTime);
		List<object> gifts;
		if( MelriLor.FenbeLio.Helpers.TryGetTypedValue(data, "gifts", out gifts) )
		{
			//if we have the 'gifts' key we have loaded new daily gifts from the server
			m_dailyGifts.Clear();
			for( int i = 0; i < gifts.Count; ++i )
			{
				Dictionary<string,object> gift = gifts[i] as Dictionary<string, object>;
				string type = string.Empty;
				//we don't want to try and find these keys in the dictionary if they don't.
				//exist - they would of been set to the above defaults anyway.
				if( gift.ContainsKey( "type" ) )
				{
					type = (gift["type"] as string);
				}
				int amount = 0;
				if( gift.ContainsKey( "amount" ) )
				{
					amount = (int)((Int64)gift["amount"]);
				}
				int stringId = -1;
				if( gift.ContainsKey( "string_id" ) )
				{
					stringId = (int)((Int64)gift["string_id"]);
				}
				DailyGift dg = new DailyGift( CurrencyTypeLUT[type], amount, stringId );
				m_dailyGifts.Add( dg );
			}
		}

		List<object> claimedIds;
		if( MelriLor.FenbeLio.Helpers.TryGetTypedValue( data, "claimed_ids", out claimedIds) )
		{
			int lastGift = m_lastGiftClaimed;

			//copy over claimedIDs - note that we don't override with "default" if its empty
			//this isn't that hard if they haven't pulled it back then we'll have false for all 3 gifts anyway
			for( int i = 0; i < claimedIds.Count; ++i )
			{
				int claimedId = Convert.ToInt32(claimedIds[i]);
				m_dailyGifts[claimedId].Claimed = true;

				if( claimedId != lastGift )
				{
					m_lastGiftClaimed = claimedId;
				}
			}
		}
	}

	public bool ShouldRefreshGifts()
	{
		//If we don't have the correct amount of gifts, always give them unclaimed!
		if( m_dailyGifts.Count != numGifts )
		{
			return true;
		}

		//Our local timer is still giving us gifts, so don't try to refresh gifts yet
		if ( GiftTimeRemaining() > 0 )
		{
			return false;
		}

		//If any of the gifts have been claimed, give all of them unclaimed
		for( int i = 0; i < m_dailyGifts.Count; ++i )
		{
			if( m_dailyGifts[i].Claimed )
			{
				return true;
			}
		}

		return false;
	}

	public int GiftTimeRemaining()
	{
		//first check if we have any gifts created yet
		if( m_dailyGifts.Count != numGifts )
		{
			return -1;
		}

		if( !AppManager.Instance.DebugMode )
		{
			TimeService timeService = AppManager.OnlineServiceManager.GetFenbeLioService<TimeService>();
			if( timeService != null )
			{
				return (int)( m_dailyGiftExpiryTime - timeService.ComputedCurrentServerTimeRaw);
			}
		}
		else
		{
			return (int)(m_dailyGiftExpiryTime - CFUtilities.ConvertDateTimeToEpoch(DateTime.UtcNow));
		}

		return -1;
	}

	public DailyGift GetLastGiftClaimed()
	{
		if( m_lastGiftClaimed != -1 && m_lastGiftClaimed < m_dailyGifts.Count )
		{
			return m_dailyGifts[ m_lastGiftClaimed ];
		}
		return null;
	}

	public int NumPrizesClaimed()
	{
		int claimedGifts = 0;
		for( int i = 0; i < m_dailyGifts.Count; ++i )
		{
			if( m_dailyGifts[i].Claimed )
			{
				claimedGifts++;
			}
		}
		return claimedGifts;
    }
	#endregion
}
