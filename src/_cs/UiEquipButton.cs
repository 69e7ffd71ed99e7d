using UnityEngine;

/// <summary>
/// The equip toggle of a play card in the playbook editor: shows whether the play is in the playbook
/// (equipped) or not. The card's owner flips it when the user taps it.
/// </summary>
public class UiEquipButton : MonoBehaviour
{
    public GameObject EquippedGraphic;
    public GameObject UnequippedGraphic;

    private bool m_equipped;

    public bool Equipped
    {
        get { return m_equipped; }
        set
        {
            m_equipped = value;
            if (EquippedGraphic != null)
            {
                EquippedGraphic.SetVisible(m_equipped);
            }
            if (UnequippedGraphic != null)
            {
                UnequippedGraphic.SetVisible(!m_equipped);
            }
        }
    }
}
