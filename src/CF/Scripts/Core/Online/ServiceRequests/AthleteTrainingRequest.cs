/*
 * Trains one athlete through AthleteTrainingService and copies the service request's success once
 * it finishes. The athlete id must be a boxed int in parameters[0].
 */
using System.Collections;
using System.Collections.Generic;

namespace CF.Online
{
	public class AthleteTrainingRequest : ServiceRequest
	{
		public AthleteTrainingRequest() : base()
		{
		}

		protected override IEnumerator ProcessRequest(params object[] parameters)
		{
			AthleteTrainingService athleteTrainingService = AppManager.OnlineServiceManager.GetCFService<AthleteTrainingService>();

			int athleteId = (int)parameters[0];

			m_request = athleteTrainingService.TrainAthlete(athleteId);

			yield return m_request.Wait();
			IsSuccessful = m_request.IsSuccessful;
		}
	}
}
