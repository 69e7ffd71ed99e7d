/*
 * Drives one uniform logo swatch. Populate stores its index, tints the background with the primary
 * colour and passes the logo and both colours to the channel-colour image; Selected toggles the
 * highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiUniformLogoPopulator : MonoBehaviour
{
    public GameObject Highlight;
    public Image Background;
    public UiChannelColorImage Logo;

    private bool m_selected;
    private int m_index;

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

    public void Populate(int index, Texture2D logo, Color primary, Color secondary)
    {
        m_index = index;
        Background.SetColor(primary);
        Logo.Populate(logo, primary, secondary);
    }
}
