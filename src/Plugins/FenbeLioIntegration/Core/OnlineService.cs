using System.Text;

namespace MelriLor.FenbeLio
{
    /// <summary>
    /// A FenbeLio platform service. Each service has a URL name and a version, and its calls go to
    /// "/{name}/{version}/{call}" on the server.
    /// </summary>
    public abstract class OnlineService
    {
        protected IRequestManager m_requestManager;
        protected IOnlineServiceManager m_serviceManager;

        protected OnlineService()
        {
        }

        /// <summary>
        /// The service's name in its URLs: by default the class name without "Service", in lower case with
        /// underscores ("PrivateUserStateService" is "private_user_state").
        /// </summary>
        protected virtual string ServiceURLName
        {
            get
            {
                string name = GetType().Name;
                if (name.EndsWith("Service"))
                {
                    name = name.Substring(0, name.Length - "Service".Length);
                }

                StringBuilder urlName = new StringBuilder();
                for (int i = 0; i < name.Length; ++i)
                {
                    char c = name[i];
                    if (char.IsUpper(c) && i > 0)
                    {
                        urlName.Append('_');
                    }
                    urlName.Append(char.ToLowerInvariant(c));
                }
                return urlName.ToString();
            }
        }

        protected virtual string ServiceVersionString
        {
            get { return "v1"; }
        }

        public virtual void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager)
        {
            m_requestManager = requestManager;
            m_serviceManager = serviceManager;
        }

        /// <summary>
        /// The URL of one of the service's calls, relative to the server: "/{name}/{version}/{call}".
        /// </summary>
        protected string GetServiceURL(string call)
        {
            return string.Format("/{0}/{1}/{2}", ServiceURLName, ServiceVersionString, call);
        }
    }
}
