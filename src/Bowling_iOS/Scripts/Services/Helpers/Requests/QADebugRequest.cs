/*
 * A QA tool with three modes, chosen by the arguments: look up a user by team name, fetch a user
 * by FenbeLio ID with a copy flag, or apply a dictionary of changes to that user. Every mode needs
 * at least two arguments, even the name lookup, which reads only the first.
 */
using MelriLor.Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CF.Online
{
    public class QADebugRequest : ServiceRequest
    {
        public QADebugRequest()
        {
        }

        protected override IEnumerator ProcessRequest(params object[] parameters)
        {
            if (parameters.Length < 2)
            {
                Log.Debug("Not enough data passed to QADebugRequest.Run");
                IsSuccessful = false;
                yield break;
            }

            QADebugService service = AppManager.OnlineServiceManager.GetCFService<QADebugService>();
            if (service == null)
            {
                IsSuccessful = false;
                yield break;
            }

            // A string first argument selects the alias lookup. Anything else must be a boxed long
            // ID.
            if(parameters[0] is string)
            {
                //Find By Alias
                string teamName = parameters[0] as string;
                m_request = service.GetUser(teamName);
            }else
            {
                long fenbelioId = (long)parameters[0];
                // The copy flag is read in both ID modes but used only by the plain fetch. It must
                // be a boxed bool.
                bool copyUser = (bool)parameters[1];
                // A third argument switches the request to an update. If it is not a
                // Dictionary<string, object>, including when it is null, the run ends as failed.
                if (parameters.Length > 2)
                {
                    //third param is a data changes object
                    Dictionary<string, object> data = parameters[2] as Dictionary<string, object>;
                    if (data == null)
                    {
                        Log.Debug("Invalid data passed to QADebugRequest.Run - second param must be dict<string, object>");
                        IsSuccessful = false;
                        yield break;
                    }
                    m_request = service.UpdateUser(fenbelioId, data);
                }
                else
                {
                    m_request = service.GetUser(fenbelioId, copyUser);
                }
            }
            yield return m_request.Wait();
            IsSuccessful = m_request.IsSuccessful;
            yield break;
        }
    }
}
