/*
 * Colours a dropdown's caption with DefaultColor while its first option (value 0) is selected and
 * white otherwise, looking up the Dropdown on first use.
 */
#pragma warning disable 0649
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Dropdown))]
public class SetDropdownDefaultColor : MonoBehaviour
{
    public Color DefaultColor;

    private Dropdown m_dropDown;

    public void OnValueChanged(int value)
    {
        if (m_dropDown == null)
        {
            m_dropDown = GetComponent<Dropdown>();
        }

        m_dropDown.captionText.color = value == 0 ? DefaultColor : Color.white;
    }
}
