/*
 * Wraps a long as 64 boolean flags, indexed by bit position and convertible to and from long in
 * both directions.
 */
using System;
using UnityEngine;

[Serializable]
public struct FlagArray
{
	[SerializeField]
	private long m_value;

	public FlagArray(long array)
	{
		m_value = array;
	}

	public static implicit operator long(FlagArray flag)
	{
		return flag.m_value;
	}

	public static implicit operator FlagArray(long array)
	{
		return new FlagArray(array);
	}

	public bool this[int index]
	{
		get
		{
			// Index 3 tests mask 8. C# masks a long's shift count to six bits, so index 64 acts as
			// index 0.
			long bit = 1L << index;
			return (m_value & bit) == bit;
		}
		set
		{
			long bit = 1L << index;
			if(value)
			{
				m_value |= bit;
			}
			else
			{
				m_value &= ~bit;
			}
		}
	}

	public long Value
	{
		get
		{
			return m_value;
		}
	}

	public int Length
	{
		get
		{
			return 64;
		}
	}
}
