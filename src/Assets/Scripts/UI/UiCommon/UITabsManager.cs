using UnityEngine;
using System;

public class UITabsManager : MonoBehaviour
{
    [Serializable]
	private struct TabAndContent
    {
        public UITab tabButton;
        public GameObject[] tabContent;        
    }

    [SerializeField]
    private TabAndContent[] m_tabsAndTheirContent = null;

    [SerializeField]
    private int m_startingTab = 0;

    // Use this for initialization
    private void Start ()
    {
        ShowTab(m_startingTab);
    }

    public void ShowTab(int tabIndex)
    {
        if(tabIndex >= m_tabsAndTheirContent.Length)
        {
            return;
        }

        for (int i = 0; i < m_tabsAndTheirContent.Length; i++)
        {
            for(int j = 0; j < m_tabsAndTheirContent[i].tabContent.Length; j++)
            {
                m_tabsAndTheirContent[i].tabContent[j].SetActive(i == tabIndex);
            }

            m_tabsAndTheirContent[i].tabButton.Selected = (i == tabIndex);

        }
    }
}
