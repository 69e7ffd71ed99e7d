using System.Collections.Generic;
using MelriLor.Core;
using UnityEngine;

/// <summary>
/// The QA log viewer: keeps the last messages the app logged (with their stack traces) and lists
/// them in its rows, filtered by kind (errors, warnings, debug) as the QA tester chooses.
/// </summary>
public class DebugUILogger : Singleton<DebugUILogger>
{
    /// <summary>One logged message.</summary>
    public class LogData
    {
        public LogType LogType;
        public string LogMessage;
        public string StackTrace;
    }

    public int MaxEntries = 200;
    public GameObject RowTemplate;
    public Transform Content;

    public bool ShowErrors = true;
    public bool ShowWarnings = true;
    public bool ShowDebug = true;

    private readonly List<LogData> m_entries = new List<LogData>();
    private readonly List<DebugUILogRow> m_rows = new List<DebugUILogRow>();
    private bool m_dirty;

    public IList<LogData> Entries
    {
        get { return m_entries.AsReadOnly(); }
    }

    protected override void Awake()
    {
        base.Awake();
        Application.logMessageReceived += OnLogMessageReceived;

        if (Content != null)
        {
            Content.GetComponentsInChildren(true, m_rows);
        }
    }

    protected override void OnDestroy()
    {
        Application.logMessageReceived -= OnLogMessageReceived;
        base.OnDestroy();
    }

    private void OnEnable()
    {
        m_dirty = true;
    }

    private void Update()
    {
        if (m_dirty)
        {
            m_dirty = false;
            Refresh();
        }
    }

    public void SetShowErrors(bool show)
    {
        ShowErrors = show;
        m_dirty = true;
    }

    public void SetShowWarnings(bool show)
    {
        ShowWarnings = show;
        m_dirty = true;
    }

    public void SetShowDebug(bool show)
    {
        ShowDebug = show;
        m_dirty = true;
    }

    public void Clear()
    {
        m_entries.Clear();
        m_dirty = true;
    }

    /// <summary>Fills the rows with the kept messages, newest first; each row hides itself when filtered out.</summary>
    public void Refresh()
    {
        if (Content == null || RowTemplate == null)
        {
            return;
        }

        var newestFirst = new List<LogData>(m_entries);
        newestFirst.Reverse();
        CFUtilities.PopulateScrollableList(newestFirst, m_rows, RowTemplate, Content, true);
    }

    private void OnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        m_entries.Add(new LogData { LogType = type, LogMessage = condition, StackTrace = stackTrace });
        if (m_entries.Count > MaxEntries)
        {
            m_entries.RemoveRange(0, m_entries.Count - MaxEntries);
        }

        m_dirty = true;
    }
}
