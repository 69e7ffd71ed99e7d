using System;
using UnityEngine;
using UnityEngine.UI;
using MelriLor.FenbeLio.Services;
using Chronos;

/////////////////////////////////////////////////////////////////
//DailyGift (T20-1323)
//Data for daily gift. These are given to players every day at
//specified times.
/////////////////////////////////////////////////////////////////

public class DailyGift
{
	private CurrencyType m_type;
	private int m_amount;
	private int m_stringId;

	public DailyGift(CurrencyType type, int amount, int stringId)
	{
		m_type = type;
		m_amount = amount;
		m_stringId = stringId;

		Claimed = false;
	}

	#region Properties
	public CurrencyType Type
	{
		get { return m_type; }
	}

	public int Amount
	{
		get { return m_amount; }
	}

	public int StringId
	{
		get { return m_stringId; }
	}

	public bool Claimed
	{
		get;
		set;
	}
    #endregion
}
