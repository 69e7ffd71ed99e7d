/*
 * Runs in the editor to deactivate the listed objects while DoHideStuff is ticked, and forces them
 * active again once play starts. Update compares the list length, the current hidden state and a
 * string of names against serialized copies. On any difference, RefreshList first shows the
 * previously cached objects, then copies the current list, and SetHidden applies the new state.
 * Only the cached copy TheHiddenThings is ever toggled, so an object removed from StuffToHide is
 * shown again before it is dropped.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TemporaryStuffHider : MonoBehaviour {

    public bool DoHideStuff;
    public GameObject[] StuffToHide;

    // not to be edited except by scripts (which this is as well)
    [HideInInspector]
    public GameObject[] TheHiddenThings;
    [HideInInspector]
    public int m_numHideables;
    [HideInInspector]
    public bool isStuffHidden;
    [HideInInspector]
    public string m_checksum;

    private bool m_forceVisibleCheck;

    void Start() {}

    void OnEnable() {}

    void Update() {

        if (StuffToHide == null) {
            return;
        }
            
        if (Application.isPlaying == true) {

            // In play mode the objects are shown once per session; the flag is cleared back in
            // edit mode, so the next play session repeats this.
            if (m_forceVisibleCheck == false) {

                SetHidden(false, true);

                m_forceVisibleCheck = true;
            }

            return;
        }

        m_forceVisibleCheck = false;

        bool hidden = (Application.isPlaying == false && DoHideStuff);

        if (m_numHideables != StuffToHide.Length ||
            isStuffHidden != DoHideStuff ||
            m_checksum != GetChecksum())
        {
            RefreshList();

            SetHidden(hidden);
        }
    }

    /// <summary>
    /// Joins the names of non-null entries with spaces, so renaming or reordering entries changes
    /// the result even when the length stays the same.
    /// </summary>
    private string GetChecksum() {

        string checkstring = string.Empty;
        for (int i = 0; i < StuffToHide.Length; i++) {

            if (StuffToHide[i] != null)
            {
                checkstring += StuffToHide[i].name + " ";
            }
        }

        return checkstring;
    }

    private void RefreshList() {
        SetHidden(false);

        m_numHideables = StuffToHide.Length;
        TheHiddenThings = new GameObject[m_numHideables];
        for (int i = 0; i < m_numHideables; ++i)
        {
            TheHiddenThings[i] = StuffToHide[i];
        }
        
        m_checksum = GetChecksum();
    }

    void SetHidden(bool isHidden) {
        SetHidden(isHidden, false);
    }

    /// <summary>
    /// forceUpdate skips the early return, so objects are set active even when isStuffHidden
    /// already holds the requested value.
    /// </summary>
    void SetHidden(bool isHidden, bool forceUpdate) {

        if (forceUpdate == false && isStuffHidden == isHidden)
        {
            return;
        }

        isStuffHidden = isHidden;

        if (TheHiddenThings == null) {
            return;
        }

        for (int i = 0; i < TheHiddenThings.Length; i++) {

            GameObject hidden = TheHiddenThings[i];
            if (hidden != null) {
                hidden.SetActive(!isStuffHidden);
            }
        }
    }
}
