/*
 * Places a cursor object just after the end of a text field's content by offsetting its starting
 * local position by the text's preferred width. Reposition requests are deferred to the next
 * Update.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

public class InputFieldCursor : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        m_rectLayout = AssociatedTextfield.GetComponent<RectTransform>();
        // The starting position is captured once, so each reposition is measured from it rather
        // than added up; a text width of 120 puts the cursor 120 units to its right.
        m_myPosition = transform.localPosition;
        Log.Debug("InputFieldCursor " + m_myPosition);

        if (HideOnCreation)
        {
            HideCursor();
        }
        else
        {
            m_cursorUpdatePending = true;
        }
    }

    private void Update()
    {
        if (m_cursorUpdatePending)
        {
            UpdateCursorPrivate();
            // Several requests in one frame lead to a single reposition.
            m_cursorUpdatePending = false;
        }
    }

    public void UpdateCursor()
    {
        // Activated first because an inactive object gets no Update, which would leave the request
        // pending.
        gameObject.SetActive(true);
        m_cursorUpdatePending = true;
    }

    private void UpdateCursorPrivate()
    {
        float textWidth = LayoutUtility.GetPreferredWidth(m_rectLayout);
        transform.localPosition = m_myPosition + new Vector3(textWidth, 0);

        Log.Debug("UpdateCursorPrivate " + textWidth);
    }

    public void HideCursor()
    {
        gameObject.SetActive(false);
    }

    public Text AssociatedTextfield;
    public bool HideOnCreation;

    private RectTransform m_rectLayout;
    private Vector3 m_myPosition;
    private bool m_cursorUpdatePending;
}
