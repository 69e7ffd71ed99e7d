/*
 * Shows NormalState or SelectedState to match Selected. A selected tab moves to the last sibling
 * slot so it draws over the others, and a deselected tab returns to the index it had. That index
 * is recorded once, on the first enable, which also applies the serialized selection.
 */
using UnityEngine;

public class UITab : UnityEngine.MonoBehaviour {

    public GameObject NormalState;
    public GameObject SelectedState;

    public bool Selected {
        get { return m_selected; }
        set {
            m_selected = value;

            if (NormalState != null) {
                NormalState.SetActive(!m_selected);
            }

            if (SelectedState != null) {
                SelectedState.SetActive(m_selected);
            }

            if (m_selected) {
                transform.SetAsLastSibling();
            } else {
                transform.SetSiblingIndex(m_childIndex);
            }
        }
    }

    [SerializeField]
    private bool m_selected = false;

    private int m_childIndex = -1;

    void OnEnable() {
        if (m_childIndex < 0) {
            m_childIndex = transform.GetSiblingIndex();
            Selected = m_selected;
        }
    }
}
