// Stand-in for Unity's Analytics (UnityEngine.Analytics: custom events and transactions, recorded
// here in memory instead of being sent), Social (the platform's sign-in and achievements: the local
// user is not signed in unless a sign-in succeeds, and on this player none does), the persistent
// listener state of UnityEvents, and the UI LayoutGroup base class (state only).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized,
        AnalyticsDisabled,
        TooManyItems,
        SizeLimitReached,
        TooManyRequests,
        InvalidData,
        UnsupportedPlatform
    }

    /// <summary>
    /// Unity Analytics: events are checked with Unity's rules (a name, at most 10 parameters) and
    /// kept in RecordedEvents in the order they were sent.
    /// </summary>
    public static partial class Analytics
    {
        /// <summary>Unity's limit on the parameters of a custom event.</summary>
        private const int MaxEventParameters = 10;

        /// <summary>One event that Analytics accepted (not a Unity type).</summary>
        public class RecordedEvent
        {
            public string Name;
            public string UserId;
            public Dictionary<string, object> Parameters;
            public float Time;
        }

        private static readonly List<RecordedEvent> s_events = new List<RecordedEvent>();

        public static bool enabled { get; set; } = true;

        /// <summary>The user id that the events are sent for.</summary>
        public static string UserId { get; private set; }

        /// <summary>Every event accepted so far (not a Unity member).</summary>
        public static IList<RecordedEvent> RecordedEvents { get { return s_events.AsReadOnly(); } }

        public static AnalyticsResult SetUserId(string userId)
        {
            if (!enabled)
            {
                return AnalyticsResult.AnalyticsDisabled;
            }

            UserId = userId;
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (!enabled)
            {
                return AnalyticsResult.AnalyticsDisabled;
            }

            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }

            if (eventData != null && eventData.Count > MaxEventParameters)
            {
                return AnalyticsResult.TooManyItems;
            }

            Record(customEventName, eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            return Transaction(productId, amount, currency, null, null);
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            if (!enabled)
            {
                return AnalyticsResult.AnalyticsDisabled;
            }

            if (string.IsNullOrEmpty(productId) || string.IsNullOrEmpty(currency))
            {
                return AnalyticsResult.InvalidData;
            }

            var data = new Dictionary<string, object>
            {
                { "productID", productId },
                { "amount", amount },
                { "currency", currency }
            };

            if (receiptPurchaseData != null)
            {
                data["receiptPurchaseData"] = receiptPurchaseData;
            }

            if (signature != null)
            {
                data["signature"] = signature;
            }

            Record("transaction", data);
            return AnalyticsResult.Ok;
        }

        private static void Record(string name, Dictionary<string, object> data)
        {
            s_events.Add(new RecordedEvent { Name = name, UserId = UserId, Parameters = data, Time = UnityEngine.Time.realtimeSinceStartup });
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    /// <summary>
    /// The platform's social services (Google Play Games on Android). No platform account exists on
    /// this player: signing in answers false, and the local user stays not authenticated.
    /// </summary>
    public static partial class Social
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string userName { get { return authenticated ? "Player" : string.Empty; } }
            public string id { get { return authenticated ? "0" : string.Empty; } }

            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social: no platform account on this device, sign-in failed");
                if (callback != null)
                {
                    callback(authenticated);
                }
            }
        }

        private static readonly LocalUser s_localUser = new LocalUser();
        private static readonly Dictionary<string, double> s_reportedProgress = new Dictionary<string, double>();

        public static ILocalUser localUser { get { return s_localUser; } }

        /// <summary>How many times the achievements UI was asked for (not a Unity member).</summary>
        public static int AchievementsUIShownCount { get; private set; }

        /// <summary>The progress reported for each achievement id (not a Unity member).</summary>
        public static IDictionary<string, double> ReportedProgress { get { return s_reportedProgress; } }

        public static void ShowAchievementsUI()
        {
            if (!s_localUser.authenticated)
            {
                Debug.Log("Social: ShowAchievementsUI needs a signed in user");
                return;
            }

            AchievementsUIShownCount++;
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool success = s_localUser.authenticated && !string.IsNullOrEmpty(achievementID);
            if (success)
            {
                s_reportedProgress[achievementID] = progress;
            }

            if (callback != null)
            {
                callback(success);
            }
        }
    }
}

namespace UnityEngine.Events
{
    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2
    }

    public abstract partial class UnityEventBase
    {
        /// <summary>Sets when a persistent (inspector) listener runs. This player has no persistent listeners.</summary>
        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            if (index < 0 || index >= GetPersistentEventCount())
            {
                throw new ArgumentOutOfRangeException("index", "No persistent listener at " + index);
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>Base of the layout groups: keeps its padding, spacing settings and alignment (state only).</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }

        public virtual float minWidth { get { return 0f; } }
        public virtual float preferredWidth { get { return 0f; } }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float minHeight { get { return 0f; } }
        public virtual float preferredHeight { get { return 0f; } }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual int layoutPriority { get { return 0; } }

        public virtual void CalculateLayoutInputHorizontal() { }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();
    }
}
