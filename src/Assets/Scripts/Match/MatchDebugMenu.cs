using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The QA overlay of the match: keeps the latest lines of the match flow's debug trace (PushDebug works with
/// or without the overlay in the scene), shows them under the flow's current state, and can force a
/// highlight on every play for testing.
/// </summary>
public class MatchDebugMenu : MonoBehaviour
{
    private const int MaxTraceLines = 40;

    private static readonly Queue<string> s_traceLines = new Queue<string>();
    private static MatchDebugMenu s_instance;
    private static bool s_traceChanged;

    public Text DebugText;
    public bool AlwaysShowHighlight;

    public static MatchDebugMenu Instance { get { return s_instance; } }

    /// <summary>The trace lines kept, oldest first.</summary>
    public static IEnumerable<string> TraceLines { get { return s_traceLines; } }

    private void Awake()
    {
        s_instance = this;
        s_traceChanged = true;
    }

    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    private void Update()
    {
        if (DebugText == null || !DebugText.gameObject.activeInHierarchy)
        {
            return;
        }

        if (s_traceChanged || MatchFlowManager.Instance != null)
        {
            s_traceChanged = false;
            StringBuilder text = new StringBuilder();
            if (MatchFlowManager.Instance != null && MatchFlowManager.Instance.IsInitialised)
            {
                text.Append(MatchFlowManager.Instance.GetDebugStateString()).Append('\n');
            }
            foreach (string line in s_traceLines)
            {
                text.Append(line).Append('\n');
            }
            DebugText.text = text.ToString();
        }
    }

    /// <summary>Adds a line to the match flow's debug trace.</summary>
    public static void PushDebug(string message)
    {
        s_traceLines.Enqueue(Time.frameCount + ": " + message);
        while (s_traceLines.Count > MaxTraceLines)
        {
            s_traceLines.Dequeue();
        }
        s_traceChanged = true;
    }

    public bool ShouldAlwaysShowHighlight()
    {
        return AlwaysShowHighlight;
    }
}
