using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UiSwitchText : MonoBehaviour
{
    [SerializeField]
    private string m_newText = string.Empty;

    [SerializeField]
    private Color m_newColor = Color.white;

    private Text m_textRef = null;
    private bool m_isSwitched = false;
    private string m_oldText = string.Empty;
    private Color m_oldColor = Color.white;

    public void SwitchText()
    {
        if (m_textRef == null)
        {
            Init();
        }

        if (m_isSwitched)
        {
            m_textRef.color = m_oldColor;
            m_textRef.text = m_oldText;
            m_isSwitched = false;
        }
        else
        {
            m_textRef.color = m_newColor;
            m_textRef.text = m_newText;
            m_isSwitched = true;
        }
    }

    public void ResetToDefault()
    {
        m_textRef.color = m_oldColor;
        m_textRef.text = m_oldText;
        m_isSwitched = false;
    }

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        m_textRef = GetComponent<Text>();
        m_oldColor = m_textRef.color;
        m_oldText = m_textRef.text;
        m_isSwitched = false;
    }
}
