using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of a page of the QA debug screen: knows the screen that holds it and the user it edits,
/// sends its changes through the screen, and refreshes when the server answers with the user's data.
/// </summary>
public class DebugBaseMenu : MonoBehaviour
{
    protected QAScreenManager manager;

    /// <summary>The user the debug screen edits.</summary>
    protected CFUser user
    {
        get { return manager != null ? manager.TargetUser : AppManager.User; }
    }

    public virtual void Initialise(QAScreenManager manager)
    {
        this.manager = manager;
    }

    /// <summary>Called with the server's answer after the debug screen changed or read the user.</summary>
    public virtual void SyncWithServer(IDictionary<string, object> data)
    {
    }

    /// <summary>Sends changes of the user's data (keyed like the server's user data) to the server.</summary>
    protected void UpdateUser(Dictionary<string, object> changes, Action<bool> onComplete)
    {
        if (manager == null)
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
            return;
        }

        manager.UpdateUser(changes, onComplete);
    }
}
