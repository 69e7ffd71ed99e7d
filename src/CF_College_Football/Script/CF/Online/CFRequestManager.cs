using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using MelriLor.FenbeLio;

namespace CF.Online
{
    /// <summary>
    /// Connects to Server, handles requests and error checking for callbacks.
    /// </summary>
    public class CFRequestManager
    {
        //Keys used in headers
        private const string c_statusHeaderKey = "STATUS";
        private const string c_acceptLanguageHeaderKey = "Accept-Language";

        //Default Connection Config for Server
        private ConnectionConfig m_connectionConfig;
            
        //Handles request errors
        private RequestErrorHandler m_errorHandler;

        //Random source used for nonce headers
        private System.Security.Cryptography.RandomNumberGenerator m_random = System.Security.Cryptography.RandomNumberGenerator.Create();

        //Used to process the response received from the server
        private Predicate<KeyValuePair<Request, WWW>> m_completionCheckAndProcessPredicate;

        //Complete requests are taken out of the list when the ProcessPossiblyCompletedResponse
        //method returns true, an action is also called on the request at this time
        private List<KeyValuePair<Request, WWW>> m_activeRequests = new List<KeyValuePair<Request, WWW>>();

        /// <summary>
        /// Hasher used for every non-GET request; CreateRequestHash picks between this and
        /// m_getHasher by request type.
        /// </summary>
        System.Security.Cryptography.HashAlgorithm m_postHasher;
        System.Security.Cryptography.HashAlgorithm m_getHasher;

        public NetworkLogLevel LogLevel{ get; set; }

        /// <summary>
        /// The completion predicate is built here once, so each UpdateRequests call reuses the same
        /// delegate. RequestTimeout is in the same units as Request.RunTime, which is compared
        /// against it.
        /// </summary>
        public CFRequestManager(ConnectionConfig config, System.Security.Cryptography.HashAlgorithm postHashingAlgo, System.Security.Cryptography.HashAlgorithm getHashingAlgo,
                                RequestErrorHandler errorHandler, NetworkLogLevel logLevel, float requestTimeout)
        {
            LogLevel = logLevel;
            m_connectionConfig = config;
            m_errorHandler = errorHandler;
            m_completionCheckAndProcessPredicate = new Predicate<KeyValuePair<Request, WWW>>(ProcessPossiblyCompletedResponse);
            RequestTimeout = requestTimeout;

            m_postHasher = postHashingAlgo;
            m_getHasher = getHashingAlgo;
        }

        /// <summary>
        /// Always reports true; no connection state is checked.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return true;
            }
        }

	    public float RequestTimeout { get; set; }

        //Need to set content-type explicitly as simply passing a string as data defaults this to text/plain.
        private static Dictionary<string, string> s_headers = new Dictionary<string, string> { { "content-type", "application/json" } };

        //Creates the request object with appropriate headers and params
        public void SendRequest(Request r)
        {
            // Must run before the copy below, because the session-id it stores in the shared
            // headers is copied into this request's headers and then read by CreateRequestHash.
            SetSessionHeaders(r);

            Dictionary<string, string> headers = new Dictionary<string, string>(s_headers);//Gets default page headers

            //A nonce header should really be set for all requests,
            //but if one already exists in the request then we need to add the new values to that instead
            if (r.RequestType == Request.Type.GET){
                // A GET carries its nonce as a header, so it is folded into the hash as a separate
                // value. A POST instead puts it in the request arguments, where it is serialised
                // into the JSON body; its headers then hold no cf-n, and the hash sees the nonce
                // only inside the body.
                headers["cf-n"] = CreateRandomNonce(32);
            } else {
                r.SetArgument("cf-n", CreateRandomNonce(32));
            }

            Dictionary<string, object> requestDataDictionary = BuildRequestDataDict(r);
            
            string dataAsString = string.Empty;
            // Request.URL is appended to the configured server URL without a separator being
            // added, so one of them must supply the slash.
            string requestAddress = m_connectionConfig.ServerURL + r.URL; //URL parsed from ConnectionConfig in Request

            WWW request = null;
            string queryString = string.Empty;

            //Using a switch here in case we wish to add other request types later on.
            switch (r.RequestType)
            {
                case Request.Type.POST:
                    dataAsString = MelriLor.Core.JSON.Serialise(requestDataDictionary, false, true);

                    // The hash covers the exact JSON string that is sent, so the body must not be
                    // re-serialised between hashing and sending.
                    headers["cf-rh"] = CreateRequestHash(dataAsString, headers, r.RequestType);

                    // The data contains unicode (playername), and we need to be sure that encoding across the network & hash functions on the server
                    // have the same encoding
                    request = new WWW(requestAddress, Encoding.UTF8.GetBytes(dataAsString), headers);
                    break;
                case Request.Type.GET:
                    // For GET the hash covers the full address with its query string, not only the
                    // parameters.
                    queryString = BuildQueryString(requestAddress, requestDataDictionary);

                    headers["cf-rh"] = CreateRequestHash(queryString, headers, r.RequestType);

                    request = new WWW(queryString, null, headers);
                    break;
                default:
                    break;
            }

            // Queued before Begin so that RunTime, which drives the timeout check, is measured for
            // a request already being polled.
            m_activeRequests.Add(new KeyValuePair<Request, WWW> (r, request));

            r.Begin();

            // A POST has JSON text, so the address and body are logged; a GET has none, so its
            // full query string is logged instead.
            if((int)LogLevel >= 1 && !string.IsNullOrEmpty(dataAsString))
            {
                MelriLor.Core.Log.Info("<color=#83b2d9>[CFServer] Request</color>: {0}, \"{1}\", JSON: {2}", r.RequestType.ToString(), requestAddress, dataAsString);
            }
            else if ((int)LogLevel > 0)
            {
                MelriLor.Core.Log.Info("<color=#83b2d9>[CFServer] Request</color>: {0}, \"{1}\"", r.RequestType.ToString(), queryString);
            }
	    
        }

        public void UpdateRequests()
        {
            // Every queued request is tested; those for which ProcessPossiblyCompletedResponse
            // returns true have already been completed and are removed here.
            m_activeRequests.RemoveAll(m_completionCheckAndProcessPredicate);
        }

        //Sets or clears the shared "session-id" header for requests that require a session.
        private void SetSessionHeaders(Request r)
        {
            // Requests that do not need a session leave the shared header untouched, so a
            // session-id set by an earlier request is still sent with them. A session request with
            // no user logs an error and also leaves the header as it was.
            if(r.RequiresSession)
            {
                if(r.User == null)
                {
                    MelriLor.Core.Log.Error("<color=#83b2d9>[CFServer]</color> A request has been created with no user, but requires session is set to True. This request will likely fail");
                    return;
                }

                if(string.IsNullOrEmpty(r.User.SessionID))
                {
                    if (s_headers.ContainsKey("session-id"))
                    {
                        s_headers.Remove("session-id");
                    }
                }
                else
                {
                    s_headers["session-id"] = r.User.SessionID;
                }
            }
        }

        /// <summary>
        /// Changes the static headers, so the language applies to every later request from any
        /// instance; a null or empty value removes the header.
        /// </summary>
        public void SetLanguageAcceptHeader(string content)
        {
            if(string.IsNullOrEmpty(content))
            {
                if(s_headers.ContainsKey(c_acceptLanguageHeaderKey))
                {
                    s_headers.Remove(c_acceptLanguageHeaderKey);
                }
            } else 
            {
                s_headers[c_acceptLanguageHeaderKey] = content;
            }
        }

        /// <summary>
        /// Reused by BuildQueryString to avoid a new builder per GET; reset to zero length on each
        /// call.
        /// </summary>
        StringBuilder m_stringBuilder;

        private string BuildQueryString (string url, Dictionary<string, object> dict)
        {
            // No parameters means the bare URL is returned with no trailing '?'.
            if (dict.Count == 0) return url;

            if (m_stringBuilder == null)
            {
                m_stringBuilder = new StringBuilder();
            }
            else m_stringBuilder.Length = 0;
            m_stringBuilder.Append(url).Append ('?');

            foreach (KeyValuePair<string, object> kvp in dict){
                // Only values are escaped; keys are written as given. For example, url "u" with
                // {a: 1, b: "x y"} builds "u?a=1&b=x%20y&" before the trim below.
                m_stringBuilder.Append (kvp.Key).Append ('=').Append (Uri.EscapeDataString(Convert.ToString(kvp.Value))).Append ('&');
            }

            // Drops the final '&' left by the loop; the loop runs at least once because the empty
            // case returned earlier.
            m_stringBuilder.Length = m_stringBuilder.Length - 1;

            return m_stringBuilder.ToString();
        }

        private Dictionary<string, object> BuildRequestDataDict(Request r)
        {
            // Copies the request's data so that serialising or building a query string works on a
            // separate dictionary.
            Dictionary<string,object> dataDictionary = new Dictionary<string, object>(r.RequestData);

            return dataDictionary;
        }

        //Once a request has completed this method is called. Checks for error messages and should perform actions on the response.
        private bool ProcessPossiblyCompletedResponse(KeyValuePair<Request, WWW> kvp)
        {
            Request request = kvp.Key;
            WWW response = kvp.Value;

            bool hasError = !string.IsNullOrEmpty(response.error);
            // An error counts as done even if isDone is false, so failed requests are completed on
            // the same poll.
            bool isDone = response.isDone || hasError;
			bool hasTimedOut = request.RunTime > RequestTimeout;

            if(isDone || hasTimedOut)
            {
                IDictionary<string, object> responseData = null;
                RequestStatus status = null;

                // The timeout status is used only when the WWW has neither finished nor failed. A
                // reply that arrives after the limit is still processed normally.
                if(!isDone && hasTimedOut)
                {
                    status = new RequestStatus(Error.TimeOut, "SERVER_TIME_OUT");
                } else if (!hasError)
                {
                    // A body that is not a JSON object becomes UnknownError, and a top-level
                    // "error" object is turned into the status. Otherwise the request succeeded.
                    responseData = MelriLor.Core.JSON.Deserialise(response.text) as IDictionary<string, object>;

                    if (responseData == null)
                    {
                        status = new RequestStatus(Error.UnknownError, "Failed deserialise WWW.error");
                    }
                    else if (responseData.ContainsKey("error"))
                    {
                        status = new RequestStatus(responseData["error"] as IDictionary<string, object>);
                    }
                    else
                    {
                        status = new RequestStatus(Error.None, string.Empty);
                    }
                }
                else if (!string.IsNullOrEmpty(response.text))
                {
                    if (response.text.Contains("<!DOCTYPE HTML"))
                    {
                        hasError = true;
                        Dictionary<string,object> errorData = new Dictionary<string, object>();
                        errorData.Add ("code",Convert.ToInt32(response.error.Substring(0,3)));
                        if (response.text.Contains("<title>"))
                        {
                            int titleStart = response.text.IndexOf ("<title>",0) + "<title>".Length;
                            int titleEnd = response.text.IndexOf ("</title>",0);
                            errorData.Add ("message","HTTP " + response.error.Substring(4) + ", " + response.text.Substring (titleStart,titleEnd-titleStart) + ". (May be caused by an unhandled server exception)");
                        }
                        else
                        {
                            errorData.Add ("message","HTTP " + response.error.Substring(4));
                        }

                        status = new RequestStatus(errorData);
                    }
                    else if (response.text.Contains("<html>"))
                    {
                        hasError = true;
                        Dictionary<string,object> errorData = new Dictionary<string, object>();
                        errorData.Add ("code",-1);
                        if (response.text.Contains("<title>"))
                        {
                            int titleStart = response.text.IndexOf ("<title>",0) + "<title>".Length;
                            int titleEnd = response.text.IndexOf ("</title>",0);
                            errorData.Add ("message","HTTP " + response.text.Substring (titleStart,titleEnd-titleStart));
                        }
                        status = new RequestStatus(errorData);
                    }
                    else
                    {
                        // A JSON error body with an "error" object supplies the status. Any other
                        // body falls back to the transport error string.
                        responseData = MelriLor.Core.JSON.Deserialise(response.text) as IDictionary<string, object>;
                        
                        if (responseData == null)
                        {
                            status = new RequestStatus(response.error);
                        }
                        else if (responseData.ContainsKey("error"))
                        {
                            status = new RequestStatus(responseData["error"] as IDictionary<string, object>);
                        }
                        else
                        {
                            status = new RequestStatus(response.error);
                        }
                    }
                } else
                {
                    status = new RequestStatus(response.error);
                }

                string serverResponseText;

                // The STATUS header may override the status only for requests that finished
                // without error.
                if (isDone && !hasError && response.responseHeaders.TryGetValue(c_statusHeaderKey, out serverResponseText))
                {
                    status.SetStatusFromHeader(serverResponseText);
                }

                if (LogLevel > NetworkLogLevel.Off)
                {
                    MelriLor.Core.Log.Info("<color=#83b2d9>[CFServer] Response</color>: \"{0} {1}\" Status: {2} - Time: {3}", request.RequestType.ToString(), response.url, status.HttpStatusCode, request.RunTime);

                    if (isDone)
                     {
                         if (hasError)
                         {
                             MelriLor.Core.Log.Error(string.Format("<color=#83b2d9>[CFServer] Request</color>: {0} Error: {1}", request.URL, status));
                         }

                         if (LogLevel == NetworkLogLevel.Full && !hasError)
                         {
                             MelriLor.Core.Log.Info(string.Format("<color=#83b2d9>[CFServer] Request</color>: {0} JSON Response: {1}", request.URL, response.text));
                         }
                     }
                     else
                     {
                         MelriLor.Core.Log.Error(string.Format("<color=#83b2d9>[CFServer] Request</color>: {0} Not Done", request.URL));
                     }

                }

                // The request receives its status and data before the error handler runs, so the
                // handler sees the final status.
                request.Complete(status, responseData);

                if (m_errorHandler != null)
                {
                    m_errorHandler.HandleErrors(request);
                }

				//Server timeout
				if(!isDone && hasTimedOut)
				{
					// Only a timed-out WWW is disposed here; completed ones are not.
					response.Dispose();
				}

                // True tells RemoveAll in UpdateRequests to drop this entry.
                return true; 
            }
            return false; //The response isn't complete yet.
        }

        /// <summary>
        /// Returns twice as many characters as bytes requested: 32 random bytes give 64 lowercase
        /// hex characters.
        /// </summary>
        private string CreateRandomNonce(int length)
        {
            Byte[] currentByte = new Byte[length];

            m_random.GetBytes(currentByte);

            String hex = String.Empty;
            for(int i = 0; i < length; ++i)
            {
                hex += String.Format("{0:X2}",currentByte[i]);
            }

            return hex.ToLower();
        }

        //Should always use cf-n (can go with an empty string in request hash data if you don't want to generate a nonce headder for every request)
        //Only add session ID if it exists
        private string CreateRequestHash(string body, Dictionary<string, string> headers, Request.Type requestType)
        {
            string nonceValue;
            // A missing nonce or session header becomes an empty string, so those parts simply
            // drop out of the hashed text.
            if(!headers.TryGetValue("cf-n", out nonceValue))
            {
                nonceValue = string.Empty;
            }

            string sessionIDValue;
            if(!headers.TryGetValue("session-id", out sessionIDValue))
            {
                sessionIDValue = string.Empty;
            }

            // The order matters for the value the server checks: body, then session ID, then
            // nonce. For a POST with no session this is just the JSON body.
            string requestHashData = body + sessionIDValue + nonceValue;

            Byte[] bytesToHash = System.Text.Encoding.UTF8.GetBytes(requestHashData);

            // Every type other than GET, including POST, uses the POST hasher.
            System.Security.Cryptography.HashAlgorithm currentHasher = requestType == CF.Online.Request.Type.GET ? m_getHasher : m_postHasher;
            Byte[] hashedValue = currentHasher.ComputeHash(bytesToHash);

            // Hex-encodes the digest in lowercase; a 32-byte digest yields 64 characters.
            String hex = String.Empty;
            for(int i = 0; i < hashedValue.Length; ++i)
            {
                hex += String.Format("{0:X2}",hashedValue[i]);
            }

            return hex.ToLower();
        }


    }
}
