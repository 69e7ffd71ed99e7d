using System;
using System.Collections;
using System.Collections.Generic;
using CF.Online;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The QA debug screen: holds its pages (<see cref="DebugBaseMenu"/>), shows one at a time, sends
/// the pages' changes of the user to the server's QA service and hands the answer back to every page
/// and to the HUD.
/// </summary>
public class QAScreenManager : MonoBehaviour
{
    public Text StatusText;
    public GameObject ServerCommsBlocker;

    private DebugBaseMenu[] m_menus;
    private bool m_requestInProgress;

    /// <summary>The user that the debug pages edit: the logged in user.</summary>
    public CFUser TargetUser
    {
        get { return AppManager.User; }
    }

    public bool RequestInProgress
    {
        get { return m_requestInProgress; }
    }

    private void Awake()
    {
        m_menus = GetComponentsInChildren<DebugBaseMenu>(true);
        for (int i = 0; i < m_menus.Length; i++)
        {
            m_menus[i].Initialise(this);
        }

        SetBlocked(false);
    }

    /// <summary>Shows the given page and hides the others.</summary>
    public void ShowMenu(DebugBaseMenu menu)
    {
        for (int i = 0; i < m_menus.Length; i++)
        {
            m_menus[i].gameObject.SetActive(m_menus[i] == menu);
        }
    }

    public void ClosePressed()
    {
        AppManager.TransitionManager.BackPressed();
    }

    /// <summary>
    /// Sends changes of the user's data to the server; the pages refresh from the answer.
    /// </summary>
    public void UpdateUser(Dictionary<string, object> changes, Action<bool> onComplete)
    {
        if (m_requestInProgress)
        {
            SetStatus("Busy: wait for the last request");
            if (onComplete != null)
            {
                onComplete(false);
            }
            return;
        }

        StartCoroutine(DoUpdateUser(changes, onComplete));
    }

    private IEnumerator DoUpdateUser(Dictionary<string, object> changes, Action<bool> onComplete)
    {
        CFUser target = TargetUser;
        if (target == null)
        {
            SetStatus("No user to update");
            if (onComplete != null)
            {
                onComplete(false);
            }
            yield break;
        }

        m_requestInProgress = true;
        SetBlocked(true);
        SetStatus("Uploading...");

        QADebugRequest request = new QADebugRequest();
        yield return StartCoroutine(request.Run((long)target.ID, false, changes));

        m_requestInProgress = false;
        SetBlocked(false);

        if (request.IsSuccessful)
        {
            SetStatus("Changes uploaded");
            QADebugService service = AppManager.OnlineServiceManager.GetCFService<QADebugService>();
            IDictionary<string, object> response = service != null ? service.LastResponse : null;
            for (int i = 0; i < m_menus.Length; i++)
            {
                m_menus[i].SyncWithServer(response ?? new Dictionary<string, object>());
            }

            // The HUD shows the user's new values
            AppManager.HUD.TopFramePopulator.Refresh();
        }
        else
        {
            SetStatus("Upload failed");
        }

        if (onComplete != null)
        {
            onComplete(request.IsSuccessful);
        }
    }

    private void SetStatus(string status)
    {
        Log.Debug("QA: {0}", status);
        if (StatusText != null)
        {
            StatusText.text = status;
        }
    }

    private void SetBlocked(bool blocked)
    {
        if (ServerCommsBlocker != null)
        {
            ServerCommsBlocker.SetActive(blocked);
        }
    }
}
