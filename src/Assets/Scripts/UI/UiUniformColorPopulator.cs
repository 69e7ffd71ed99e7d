/*
 * Drives one uniform colour swatch. Populate stores its index and fills two colour images, while
 * the Selected and Locked setters keep the highlight and the lock overlay in step with their
 * flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiUniformColorPopulator : MonoBehaviour
{
    public GameObject Highlight;
    public Image Color1;
    public Image Color2;
    public GameObject LockedNode;

    private bool m_selected;
    private int m_index;
    private bool m_locked;

    public int Index { get { return m_index; } }
    public bool Selected
    {
        get { return m_selected; }
        set
        {
            m_selected = value;
            Highlight.SetVisible(m_selected);
        }
    }

    public bool Locked
    {
        get { return m_locked; }
        set
        {
            m_locked = value;
            LockedNode.SetVisible(m_locked);
        }
    }

    /// <summary>
    /// Leaves the selected and locked state untouched.
    /// </summary>
    public void Populate(int index, Color color1, Color color2)
    {
        m_index = index;
        Color1.color = color1;
        Color2.color = color2;
    }
}
