using System;
using UnityEngine;

namespace MelriLor.FenbeLio.AppIntegration
{
    /// <summary>
    /// Gets a token for one auth service (facebook, google...) from that service's SDK, asking the player to
    /// sign in when needed. A handler registers itself with the AuthServiceManager while it is enabled.
    /// </summary>
    public abstract class AuthServiceHandler : MonoBehaviour
    {
        /// <summary>
        /// The auth service's type, as the platform names it ("facebook").
        /// </summary>
        public abstract string AuthServiceName { get; }

        /// <summary>
        /// Gets a fresh token; the callback gets whether it worked and the token.
        /// </summary>
        /// <param name="allowUserInteraction">Whether the player may be asked to sign in.</param>
        public abstract void AuthenticateUser(bool allowUserInteraction, Action<bool, string> onAuthenticated);

        protected virtual void OnEnable()
        {
            AuthServiceManager.Instance.Register(this);
        }

        protected virtual void OnDisable()
        {
            AuthServiceManager.Instance.Unregister(this);
        }
    }
}
