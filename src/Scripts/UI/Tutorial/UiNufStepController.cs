using System.Collections.Generic;
using CF.Online;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Base of a tutorial step on a menu screen: when activated, it leaves only its allowed buttons
/// usable on the screen and points the tutorial finger at the first of them; the step gives the
/// screen back by hiding the finger and enabling the buttons again.
/// </summary>
public class UiNufStepController : MonoBehaviour
{
    [SerializeField]
    protected GameObject[] allowedButtons;

    [SerializeField]
    protected GameObject nufFinger;

    private readonly List<Selectable> m_disabledButtons = new List<Selectable>();

    public bool IsActive { get; private set; }

    /// <summary>
    /// Starts the step: every other button of the screen is disabled and the finger shows the way.
    /// </summary>
    protected virtual void Activate()
    {
        DisableButtons();
        IsActive = true;
        ShowNufFinger();
    }

    protected void DisableButtons()
    {
        EnableButtons();

        Selectable[] selectables = transform.root.GetComponentsInChildren<Selectable>();
        for (int i = 0; i < selectables.Length; i++)
        {
            Selectable selectable = selectables[i];
            if (selectable.interactable && !IsAllowed(selectable.gameObject))
            {
                selectable.interactable = false;
                m_disabledButtons.Add(selectable);
            }
        }
    }

    /// <summary>Gives back the buttons that the step disabled.</summary>
    protected void EnableButtons()
    {
        for (int i = 0; i < m_disabledButtons.Count; i++)
        {
            if (m_disabledButtons[i] != null)
            {
                m_disabledButtons[i].interactable = true;
            }
        }

        m_disabledButtons.Clear();
        IsActive = false;
    }

    /// <summary>Ends the step: the finger goes and the screen's buttons work again.</summary>
    protected void Finish()
    {
        HideNufFinger();
        EnableButtons();
    }

    /// <summary>Calls the action when the first allowed button is pressed.</summary>
    protected void ListenToAllowedButton(UnityAction action)
    {
        if (allowedButtons == null || allowedButtons.Length == 0 || allowedButtons[0] == null)
        {
            return;
        }

        Button button = allowedButtons[0].GetComponent<Button>();
        if (button != null)
        {
            button.onClick.RemoveListener(action);
            button.onClick.AddListener(action);
        }
    }

    /// <summary>True when the player has already been through this contextual tutorial.</summary>
    protected static bool IsContextNufDone(ContextNUF contextNuf)
    {
        return AppManager.User.ContextNUF[contextNuf];
    }

    /// <summary>Marks the contextual tutorial as done, on the device and on the server.</summary>
    protected void MarkContextNufDone(ContextNUF contextNuf)
    {
        AppManager.User.ContextNUF[contextNuf] = true;
        PushContextualNufRequest request = new PushContextualNufRequest();
        AppManager.Instance.StartCoroutine(request.Run());
    }

    protected void ShowNufFinger()
    {
        if (nufFinger == null || allowedButtons == null || allowedButtons.Length == 0 || allowedButtons[0] == null)
        {
            return;
        }

        nufFinger.transform.position = allowedButtons[0].transform.position;
        nufFinger.SetActive(true);
    }

    protected void HideNufFinger()
    {
        if (nufFinger != null)
        {
            nufFinger.SetActive(false);
        }
    }

    // A button is allowed when it is, or is inside, one of the allowed objects
    private bool IsAllowed(GameObject buttonObject)
    {
        if (allowedButtons == null)
        {
            return false;
        }

        for (int i = 0; i < allowedButtons.Length; i++)
        {
            if (allowedButtons[i] != null && (buttonObject == allowedButtons[i] || buttonObject.transform.IsChildOf(allowedButtons[i].transform)))
            {
                return true;
            }
        }

        return false;
    }
}
