/*
 * Each frame, shows download progress as the mean payload progress of the remote config resources,
 * skipping entries that have no payload.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using MelriLor.FenbeLio.Services;

public class LoadingPercentNotification : MonoBehaviour 
{
    public Text loadingPercentText;

    RemoteConfigService m_remoteService = null;

	void Start()
    {
        if (m_remoteService == null) m_remoteService = AppManager.OnlineServiceManager.GetFenbeLioService<RemoteConfigService>();
    }

    void LateUpdate()
    {
		float average = 0.0f;
		float total = 0.0f;

		IDictionary<string, RemoteConfigResource> resources = m_remoteService.Resources;
		foreach(KeyValuePair<string, RemoteConfigResource> r in resources)
		{
			if( null != r.Value && null != r.Value.Payload )
			{
				average += r.Value.Payload.downloadProgress;
				total = total + 1.0f;
			}
		}
		
		// With no payloads the divisor becomes 1, so the display shows 0%. Progress values of 0.5
		// and 1.0 average to 0.75, shown as 75.0%.
		average /= ( 0.0f == total ) ? 1.0f : total;
		average *= 100.0f;

		UIExtensions.SetText( loadingPercentText, string.Format( "DOWNLOADING RESOURCES... ({0:F1}%)", average ) );
	}
}
