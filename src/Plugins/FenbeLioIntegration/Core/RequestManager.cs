using System.Security.Cryptography;
using UnityEngine;

namespace MelriLor.FenbeLio
{
    /// <summary>
    /// The platform's connection: sends its requests through the game's signed pipeline
    /// (CF.Online.CFRequestManager: session header, nonce and request hash, time-out) to the server
    /// that a ConnectionConfig names. Update completes the requests whose answers are in.
    /// </summary>
    public class RequestManager : IRequestManager
    {
        private readonly CF.Online.CFRequestManager m_requestManager;

        public RequestManager(ConnectionConfig config, CF.Online.RequestErrorHandler errorHandler, CF.Online.NetworkLogLevel logLevel)
        {
            CF.Online.ConnectionConfig pipelineConfig = ScriptableObject.CreateInstance<CF.Online.ConnectionConfig>();
            pipelineConfig.name = config.name;
            pipelineConfig.IsProduction = config.IsProduction;
            pipelineConfig.PSecretBytes = config.PSecretBytes;
            pipelineConfig.GSecretBytes = config.GSecretBytes;
            pipelineConfig.ServerURL = config.ServerAddress;

            m_requestManager = new CF.Online.CFRequestManager(pipelineConfig,
                new HMACSHA256(config.PSecretBytes), new HMACSHA256(config.GSecretBytes),
                errorHandler, logLevel, config.RequestTimeout);
        }

        public bool IsReady
        {
            get { return m_requestManager.IsReady; }
        }

        public void SendRequest(Request request)
        {
            m_requestManager.SendRequest(request);
        }

        public void SetLanguageAcceptHeader(string content)
        {
            m_requestManager.SetLanguageAcceptHeader(content);
        }

        /// <summary>
        /// Completes the requests whose answers are in (or that timed out); called once a frame.
        /// </summary>
        public void Update()
        {
            m_requestManager.UpdateRequests();
        }
    }
}
