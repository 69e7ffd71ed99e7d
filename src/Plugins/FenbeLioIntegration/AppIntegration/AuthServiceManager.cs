using System.Collections.Generic;

namespace MelriLor.FenbeLio.AppIntegration
{
    /// <summary>
    /// Finds the handler of an auth service by its name, among the handlers that are enabled.
    /// </summary>
    public class AuthServiceManager
    {
        private static AuthServiceManager s_instance;

        private readonly List<AuthServiceHandler> m_handlers = new List<AuthServiceHandler>();

        public static AuthServiceManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new AuthServiceManager();
                }
                return s_instance;
            }
        }

        public void Register(AuthServiceHandler handler)
        {
            if (handler != null && !m_handlers.Contains(handler))
            {
                m_handlers.Add(handler);
            }
        }

        public void Unregister(AuthServiceHandler handler)
        {
            m_handlers.Remove(handler);
        }

        /// <summary>
        /// The enabled handler of the named auth service, or null.
        /// </summary>
        public AuthServiceHandler GetAuthService(string authServiceName)
        {
            m_handlers.RemoveAll(h => h == null);
            return m_handlers.Find(h => h.AuthServiceName == authServiceName);
        }
    }
}
