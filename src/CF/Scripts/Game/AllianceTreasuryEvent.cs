/*
 * Holds one alliance treasury event read from a response dictionary: its ID, wins, end time,
 * chosen boost and per-user contributions. The constructor calls LoadFromData, which can be called
 * again to refresh the object. Missing fields fall back to defaults: ID -1, wins 0, no boost and
 * an empty contribution list. Expiry is the exception, because a failed read leaves EndTimestamp
 * unchanged. BoostLevel is worked out from Wins on every read.
 */
using System.Collections.Generic;
using MelriLor;
using MelriLor.FenbeLio;

public class AllianceTreasuryEvent
{
	public struct TreasuryContribution
	{
		public int UserID;
		public int Wins;
	}

	/// <summary>
	/// Boost weight taken from the response, or -1 when absent.
	/// </summary>
	int m_selectedBoost;

	public AllianceTreasuryEvent( IDictionary<string, object> data )
	{
		LoadFromData( data );
	}

	public int 		ID { get; private set; }
	public long 	EndTimestamp { get; private set; }
	public int		Wins { get; private set; }

	public int 		BoostLevel
	{
		// Not cached, so it always reflects the current Wins.
		get { return AppManager.DatabaseManager.AllianceBoostDatabase.GetLevelForWins( Wins ); }
	}

	public List<TreasuryContribution>	Contributions { get; private set; }
	public AllianceBoostDefinition 		Boost { get; private set; }

	public void LoadFromData( IDictionary<string, object> data )
	{
		int intResult;
		if ( data.TryGetTypedValue<int>( "event", out intResult ) )
		{
			ID = intResult;
		}
		else
		{
			MelriLor.Core.Log.Debug( "Missing event in AllianceTreasury response" );
			ID = -1;
		}

		if ( data.TryGetTypedValue<int>( "wins", out intResult ) )
		{
			Wins = intResult;
		}
		else
		{
			MelriLor.Core.Log.Debug( "Missing wins in AllianceTreasury response" );
			Wins = 0;
		}

		if ( data.TryGetTypedValue<int>( "boost", out m_selectedBoost ) )
		{
			// A negative weight means no boost is selected.
			if ( m_selectedBoost >= 0 )
			{
				Boost = AppManager.DatabaseManager.AllianceBoostDatabase.GetBoostByWeight( m_selectedBoost );
			}
			else
			{
				Boost = null;
			}
		}
		else
		{
			m_selectedBoost = -1;
			Boost = null;
		}

		long lResult;
		// If this read returns false, EndTimestamp keeps its earlier value, which is 0 on the
		// first load.
		if ( data.TryGetNumericValue<long>( "expiry", 0L, out lResult ) )
		{
			EndTimestamp = lResult;
		}

		List<object> contributionsList;
		if ( data.TryGetTypedValue<List<object>>( "contributions", out contributionsList ) )
		{
			// A new list replaces any contributions from an earlier load.
			Contributions = new List<TreasuryContribution>();
			for ( int i = 0; i < contributionsList.Count; i++ )
			{
				IDictionary<string, object> listedContribution = contributionsList[i] as IDictionary<string, object>;
				TreasuryContribution cont = new TreasuryContribution();
				// An entry is added only when both reads succeed; because of the short-circuit,
				// wins is not read if user fails.
				if ( listedContribution.TryGetNumericValue<int>( "user", -1, out cont.UserID ) &&
                     listedContribution.TryGetNumericValue<int>( "wins", 0, out cont.Wins ) )
				{
					Contributions.Add( cont );
				}
			}
		}
		else
		{
			Contributions = new List<TreasuryContribution>();
		}
	}
}
