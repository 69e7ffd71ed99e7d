/*
 * Shows one captured log entry as a row whose visibility follows the logger singleton's
 * per-severity filters. Populate chooses between Show and Hide. Both keep the stack trace text in
 * step with the row's toggle, so a visible row with its toggle on shows its trace and a hidden one
 * clears it.
 */
using MelriLor.UI;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649
public class DebugUILogRow : UiPopulator
{
    public Toggle Toggle;
    public Text Text;
    public Text StackTrace;
    private DebugUILogger.LogData m_logData;

    public bool Shown;

    public override void Populate<T>(T content)
    {
        // Content of any other type, or null, leaves m_logData null and the row hidden.
        m_logData = content as DebugUILogger.LogData;
        if (m_logData == null)
        {
            Hide();
            return;
        }

        var logger = MelriLor.Core.Singleton<DebugUILogger>.Instance;
        // Error, Assert and Exception share the error filter, and every type not listed, such as
        // Log, falls under the debug filter.
        switch (m_logData.LogType)
        {
            case LogType.Error:
            case LogType.Assert:
            case LogType.Exception:
                if (!logger.ShowErrors)
                {
                    Hide();
                    return;
                }

                break;
            case LogType.Warning:
                if (!logger.ShowWarnings)
                {
                    Hide();
                    return;
                }

                break;
            default:
                if (!logger.ShowDebug)
                {
                    Hide();
                    return;
                }

                break;
        }

        Text.SetText(m_logData.LogMessage);
        Show();
    }

    public void ShowStackTrace(bool show)
    {
        if (m_logData != null && show)
        {
            StackTrace.SetText(m_logData.StackTrace);
        }
    }

    public void ClearStackTrace(bool show)
    {
        if (show)
        {
            StackTrace.SetText(string.Empty);
        }
    }

    public void Show()
    {
        Shown = true;
        Toggle.Show();

        // When the toggle is off, the stack trace text is left as it was.
        ShowStackTrace(Toggle.isOn);
    }

    public void Hide()
    {
        Shown = false;
        Toggle.Hide();

        ClearStackTrace(Toggle.isOn);
    }
}
