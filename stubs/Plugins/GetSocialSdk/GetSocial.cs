// Stand-in for the GetSocial SDK (GetSocialSdk.Core: friend invites through invite providers):
// no network. Init succeeds at once. The invite providers are the plugins the game registers
// (Facebook, Facebook Messenger) that are usable on this device; an invite through one of them is
// handed to the plugin, recorded, in order, and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GetSocialSdk.Core
{
    /// <summary>An invite channel that the game adds to GetSocial.</summary>
    public interface IInvitePlugin
    {
        bool IsAvailableForDevice(GetSocial getSocial);

        void InviteFriends(GetSocial getSocial, string subject, string text, byte[] image,
            Action<string, List<string>> onComplete, Action onCancel, Action<Exception> onFailure);
    }

    public class GetSocial
    {
        /// <summary>The actions GetSocial asks the game to allow before performing them.</summary>
        public enum UserPerformedAction
        {
            SendInvite,
        }

        /// <summary>One invite sent through a provider (not an SDK type).</summary>
        public class SentInvite
        {
            public string Provider;
            public string Subject;
            public string Text;
            public int ImageSize;
            public IDictionary<string, string> ReferralData;
        }

        private static GetSocial s_instance;

        private readonly Dictionary<string, IInvitePlugin> m_plugins = new Dictionary<string, IInvitePlugin>();
        private readonly List<SentInvite> m_sentInvites = new List<SentInvite>();
        private Action<UserPerformedAction, Action<bool>> m_userPerformedActionListener;

        private GetSocial()
        {
        }

        public static GetSocial Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new GetSocial();
                }

                return s_instance;
            }
        }

        public bool IsInitialized { get; private set; }

        /// <summary>The invites sent so far (not an SDK member).</summary>
        public IList<SentInvite> SentInvites { get { return m_sentInvites.AsReadOnly(); } }

        public void Init(Action onSuccess, Action onFailure)
        {
            IsInitialized = true;
            if (onSuccess != null)
            {
                onSuccess();
            }
        }

        public void RegisterPlugin(string providerId, IInvitePlugin plugin)
        {
            if (string.IsNullOrEmpty(providerId) || plugin == null)
            {
                return;
            }

            m_plugins[providerId] = plugin;
        }

        public void SetOnUserPerformedActionListener(Action<UserPerformedAction, Action<bool>> listener)
        {
            m_userPerformedActionListener = listener;
        }

        public string[] GetSupportedInviteProviders()
        {
            if (!IsInitialized)
            {
                return new string[0];
            }

            var providers = new List<string>();
            foreach (var plugin in m_plugins)
            {
                if (plugin.Value.IsAvailableForDevice(this))
                {
                    providers.Add(plugin.Key);
                }
            }

            return providers.ToArray();
        }

        public void InviteFriendsUsingProvider(string provider, string subject, string text, byte[] image, IDictionary<string, string> referralData)
        {
            IInvitePlugin plugin;
            if (!IsInitialized || provider == null || !m_plugins.TryGetValue(provider, out plugin) || !plugin.IsAvailableForDevice(this))
            {
                Debug.LogWarning("GetSocial: invite provider " + provider + " is not supported on this device");
                return;
            }

            if (m_userPerformedActionListener != null)
            {
                bool allowed = true;
                m_userPerformedActionListener(UserPerformedAction.SendInvite, result => allowed = result);
                if (!allowed)
                {
                    return;
                }
            }

            m_sentInvites.Add(new SentInvite
            {
                Provider = provider,
                Subject = subject,
                Text = text,
                ImageSize = image == null ? 0 : image.Length,
                ReferralData = referralData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(referralData)
            });

            Debug.Log("GetSocial: invite through " + provider + ": \"" + subject + "\" \"" + text + "\" (" + (image == null ? 0 : image.Length) + " bytes of image)");
            plugin.InviteFriends(this, subject, text, image, null, null, null);
        }
    }
}
