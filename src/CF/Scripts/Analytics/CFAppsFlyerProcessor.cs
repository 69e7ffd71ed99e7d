/*
 * Translates game analytics events into AppsFlyer events and tells the caller through shouldSend
 * whether to forward the result. New-user funnel steps become named events sent once per step,
 * using a stored flag for each step. LTE End events become numbered reward-claim events, tracked
 * by a stored claim count and the last LTE ID. IVI events are renamed. Any other event, or one
 * that fails these checks, is returned unchanged with shouldSend false.
 */
using System;
using System.Collections.Generic;
using MelriLor;
using MelriLor.Core.Storage;
using UnityEngine;

namespace MelriLor.Analytics
{			
	public class CFAppsFlyerProcessor : AppsFlyerAppEventHandler
	{
		/// <summary>
		/// Caps the number of claim events, so names run from collectRewards1 to collectRewards5.
		/// </summary>
		private const int c_numLteClaimsToTrack = 5;
		private const string c_appsFlyerRewardsClaimName = "collectRewards{0}";

		/// <summary>
		/// Only these funnel steps produce an AppsFlyer event; any other step falls through
		/// unchanged.
		/// </summary>
		private static readonly Dictionary<NufFunnelStep, string> c_nufStepToAFEvent = new Dictionary<NufFunnelStep, string>
		{
			{ NufFunnelStep.TappedThroughPrematch, "firstMatchLoad" },
			{ NufFunnelStep.FirstMatchResultsScreen, "firstMatchResults" },
			{ NufFunnelStep.SetTeamName, "setTeamName" },
			{ NufFunnelStep.SecondMatchResultsScreen, "secondMatchResultsScreen" },
			{ NufFunnelStep.FreeStatewideSearchDone, "freeStatewideSearch" },
		};

		public override AnalyticEvent ProcessAppEvent( AnalyticEvent appEvent, out bool shouldSend )
		{
			shouldSend = false;

			if ( appEvent.Name == "funnel.nuf" )
            {
                // Three checks must all pass: the attribute exists, its text parses as an int, and
                // the step cast from that int has a mapping.
                if ( appEvent.Attributes.TryGetValue( "Progression", out IConvertible progressionObj ) && 
                     int.TryParse( progressionObj.ToString(), out int nufStepInt ) && 
                     c_nufStepToAFEvent.TryGetValue( (NufFunnelStep)nufStepInt, out string afEventName ) )
                {
					// The key includes the step number, so each step gets its own once-only flag.
					string appsFlyerNufKey = $"cf:af:ev:nuf:{nufStepInt}";
                    bool alreadyProcessed = KeyValueStorage.GetValue( appsFlyerNufKey, false ).ToBoolean( null );

                    if ( !alreadyProcessed )
                    {
                        shouldSend = true;
                        // The flag is set and flushed before returning, so a repeat of the same
                        // step finds alreadyProcessed true and is passed through unsent.
                        KeyValueStorage.SetValue( appsFlyerNufKey, true );
                        KeyValueStorage.Flush();

                        return new AnalyticEvent( afEventName );
                    }
                }
            }
            else if ( appEvent.Name == "LTE End" )
            {
                if ( appEvent.Attributes.TryGetValue( "LTEID", out IConvertible lteId ) )
                {
					string appsFlyerLTEKey = "cf:af:ev:lte:id";
					string appsFlyerLTENumClaimsKey = "cf:af:ev:lte:c";

					int lteNumClaims = KeyValueStorage.GetValue( appsFlyerLTENumClaimsKey, 0 ).ToInt32( null );

					// Only the last LTE ID is stored, so this rejects an immediate repeat of an ID
					// but not an ID that returns after a different one. For example, with count 2
					// and stored ID "A", an incoming "B" sets the count to 3, stores "B" and sends
					// collectRewards3.
					if ( lteNumClaims < c_numLteClaimsToTrack && KeyValueStorage.GetValue( appsFlyerLTEKey, string.Empty ).ToString( (IFormatProvider)null ) != lteId.ToString() )
					{
						shouldSend = true;
						lteNumClaims++;

                        KeyValueStorage.SetValue( appsFlyerLTENumClaimsKey, lteNumClaims );
                        KeyValueStorage.SetValue( appsFlyerLTEKey, lteId.ToString() );
						KeyValueStorage.Flush();

						return new AnalyticEvent( string.Format( c_appsFlyerRewardsClaimName, lteNumClaims ) );
                    }
                }
            }
            else if ( appEvent.Name == "Completed IVI" || appEvent.Name == "Incomplete IVI" )
            {
                shouldSend = true;
				// IVI events are always sent, with no storage checks.
				return new AnalyticEvent( appEvent.Name == "Completed IVI" ? "completed_ivi" : "incomplete_ivi" );
            }

			// shouldSend is still false on this path.
			return appEvent;
		}
	}
}
