// Stand-in for the AppsFlyer Unity SDK (attribution and in-app event tracking): no network. It keeps
// the configuration it is given and records the launches and in-app events it is asked to track,
// in order, so that the game's AppsFlyer provider can be seen working.
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
    /// <summary>One in-app event that was tracked (not an SDK type).</summary>
    public class TrackedEvent
    {
        public string EventName;
        public Dictionary<string, string> EventValues;
        public string CustomerUserId;
    }

    private static readonly List<TrackedEvent> s_events = new List<TrackedEvent>();

    public static string DevKey { get; private set; }
    public static string AppId { get; private set; }
    public static string CustomerUserId { get; private set; }
    public static bool IsDebug { get; private set; }
    public static int LaunchCount { get; private set; }

    /// <summary>Every in-app event tracked so far (not an SDK member).</summary>
    public static IList<TrackedEvent> TrackedEvents { get { return s_events.AsReadOnly(); } }

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setAppID(string appId)
    {
        AppId = appId;
    }

    public static void setIsDebug(bool shouldEnable)
    {
        IsDebug = shouldEnable;
    }

    public static void setCustomerUserID(string id)
    {
        CustomerUserId = id;
    }

    public static void init(string devKey)
    {
        setAppsFlyerKey(devKey);
    }

    public static void trackAppLaunch()
    {
        if (string.IsNullOrEmpty(DevKey))
        {
            Debug.LogWarning("AppsFlyer: trackAppLaunch called before the dev key was set");
            return;
        }

        LaunchCount++;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        if (string.IsNullOrEmpty(DevKey))
        {
            Debug.LogWarning("AppsFlyer: event " + eventName + " dropped, the dev key is not set");
            return;
        }

        s_events.Add(new TrackedEvent
        {
            EventName = eventName,
            EventValues = eventValues == null ? new Dictionary<string, string>() : new Dictionary<string, string>(eventValues),
            CustomerUserId = CustomerUserId
        });

        if (IsDebug)
        {
            Debug.Log("AppsFlyer: tracked " + eventName);
        }
    }
}
