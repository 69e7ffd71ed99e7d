/*
 * Calls DivisionTournamentService.BuyFindMatchups, waits for the service request to finish and
 * copies its success into IsSuccessful; it takes no parameters.
 */
using System.Collections;
using System.Collections.Generic;

namespace CF.Online
{
	public class BuyFindMatchupsRequest : ServiceRequest
	{
		public BuyFindMatchupsRequest() : base()
		{
		}

		protected override IEnumerator ProcessRequest(params object[] parameters)
		{
			DivisionTournamentService divisionTournamentService = AppManager.OnlineServiceManager.GetCFService<DivisionTournamentService>();
			m_request = divisionTournamentService.BuyFindMatchups();

			yield return m_request.Wait();
			IsSuccessful = m_request.IsSuccessful;
		}
	}
}
