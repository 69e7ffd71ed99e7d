// Stand-in for the Android framework classes that the game's share path reaches through the Java bridge
// (AndroidJavaObject): the Unity player's current activity, android.content.Intent and android.net.Uri. There
// is no Android: an intent is kept as its action, type and extras; starting an activity prints the intent and
// records it, as the system's share sheet would receive it. Nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>com.unity3d.player.UnityPlayer: the player's activity.</summary>
    [AndroidJavaStandIn("com.unity3d.player.UnityPlayer")]
    public sealed class AndroidUnityPlayer
    {
        public static readonly AndroidActivity currentActivity = new AndroidActivity();
    }

    /// <summary>The game's activity: startActivity hands an intent to the system.</summary>
    [AndroidJavaStandIn("android.app.Activity")]
    public sealed class AndroidActivity
    {
        private static readonly List<AndroidIntent> s_started = new List<AndroidIntent>();

        /// <summary>The intents started so far, in order (not an Android member).</summary>
        public static IList<AndroidIntent> StartedIntents { get { return s_started.AsReadOnly(); } }

        public void startActivity(AndroidIntent intent)
        {
            s_started.Add(intent);
            Debug.Log("Android: startActivity " + intent);
        }
    }

    /// <summary>android.content.Intent: an action with a MIME type and extras.</summary>
    [AndroidJavaStandIn("android.content.Intent")]
    public sealed class AndroidIntent
    {
        private readonly Dictionary<string, object> m_extras = new Dictionary<string, object>();

        public AndroidIntent(string action)
        {
            Action = action;
        }

        public string Action { get; private set; }
        public string Type { get; private set; }
        public IDictionary<string, object> Extras { get { return m_extras; } }

        public AndroidIntent putExtra(string name, string value)
        {
            m_extras[name] = value;
            return this;
        }

        public AndroidIntent putExtra(string name, AndroidUri value)
        {
            m_extras[name] = value;
            return this;
        }

        public AndroidIntent putExtra(string name, AndroidIntent value)
        {
            m_extras[name] = value;
            return this;
        }

        public AndroidIntent setType(string type)
        {
            Type = type;
            return this;
        }

        /// <summary>The system's chooser for the target intent, under a title.</summary>
        public static AndroidIntent createChooser(AndroidIntent target, string title)
        {
            return new AndroidIntent("android.intent.action.CHOOSER")
                .putExtra("android.intent.extra.INTENT", target)
                .putExtra("android.intent.extra.TITLE", title);
        }

        public override string ToString()
        {
            return "Intent { act=" + Action + (Type != null ? " typ=" + Type : string.Empty) + " extras={"
                + string.Join(", ", m_extras.Select(e => e.Key + "=" + e.Value)) + "} }";
        }
    }

    /// <summary>android.net.Uri: a parsed URI.</summary>
    [AndroidJavaStandIn("android.net.Uri")]
    public sealed class AndroidUri
    {
        private AndroidUri(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public static AndroidUri parse(string text)
        {
            return new AndroidUri(text);
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
