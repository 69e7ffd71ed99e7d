/*
 * Drives a badge that shows an alert mark, a localised New label or a number, while remembering
 * which kind it shows. SetHiddenForNUF can keep the badge hidden without clearing that kind, so it
 * reappears when released.
 */
using MelriLor;
using UnityEngine.UI;

public class UINotify : UnityEngine.MonoBehaviour {

    /// <summary>
    /// Order matters: ShowNew yields to Alert and Count, ShowAlert yields to Count, and ShowCount
    /// always replaces.
    /// </summary>
    public enum NotifyType : int {
        None,
        New,
        Alert,
        Count,
    }

    public Text Text;
    NotifyType m_currentNotify;
    bool m_nufHidden;

    public void ShowAlert() {
        if (m_currentNotify > NotifyType.Alert)
            return;

        Text.SetText("!");
        m_currentNotify = NotifyType.Alert;
        if (m_nufHidden)
            return;
        gameObject.Show();
    }

    public void ShowNew() {
        if (m_currentNotify > NotifyType.New)
            return;

        // Falls back to a fixed English label when no language database is loaded.
        if (AppManager.DatabaseManager == null || AppManager.DatabaseManager.LanguageDatabase == null) {
            Text.SetText("NEW");
        } else {
            Text.SetText(AppManager.DatabaseManager.LanguageDatabase.Translate("Common_New"));
        }
        m_currentNotify = NotifyType.New;
        if (m_nufHidden)
            return;
        gameObject.Show();
    }

    public void ShowCount(int count) {
        Text.SetText(count.ToString("N0"));
        m_currentNotify = NotifyType.Count;
        if (m_nufHidden)
            return;
        gameObject.Show();
    }

    public void Hide() {
        gameObject.Hide();
        m_currentNotify = NotifyType.None;
    }

    public void SetHiddenForNUF(bool hide) {
        m_nufHidden = hide;
        gameObject.SetVisible(!hide && m_currentNotify != NotifyType.None);
    }
}
