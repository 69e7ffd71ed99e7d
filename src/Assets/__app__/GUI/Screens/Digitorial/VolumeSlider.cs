/*
 * Wraps a Slider and colours its fill and handle: the fill's original colour when interactable, or
 * the disabled colour when not. Changing interactable through this component re-applies the
 * colours.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class VolumeSlider : MonoBehaviour
{
	#region Public Attributes

	public Color m_disabledColor;
    public Image m_fillImage;
    public Image m_handleImage;

	#endregion

	#region Private Attributes

	private Color m_enabledColor;
    private Slider m_slider;

	#endregion

	#region Properties

	public float value
    {
        get { return slider.value; }
        set { slider.value = value; }
    }

    public bool interactable
    {
        get { return slider.interactable; }
        set 
        {
            slider.interactable = value; 
            Refresh();
        }
    }

	private Slider slider
	{
		get
		{
			// The enabled colour is captured on first access. Refresh reads slider.interactable
			// before recolouring anything, so the capture always comes before the first recolour.
			if (m_slider == null)
			{
				m_slider = GetComponent<Slider>();
				m_enabledColor = m_fillImage.color;
			}
				
			return m_slider;
		}
	}

	#endregion

	#region MonoBehaviour

	private void Awake()
    {
        Refresh();
    }

	#endregion

	#region Internal Methods

	private void Refresh()
    {
        if (slider.interactable)
        {
            m_fillImage.SetColor(m_enabledColor);
            m_handleImage.SetColor(m_enabledColor);
        }
        else
        {
            m_fillImage.SetColor(m_disabledColor);
            m_handleImage.SetColor(m_disabledColor);
        }
    }

	#endregion
}
