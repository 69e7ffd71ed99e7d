/*
 * Shows the loading-screen message for the current stage.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingText : MonoBehaviour
{
    #region Public Attributes
    public Text Text;
    public string[] StageText;
    #endregion

    #region Private Attributes

    private int m_stage = 0;

    #endregion

    #region Properties

    public int Stage 
    {
        get { return m_stage; }
        set 
        { 
            // Every value is stored, but only 1 to StageText.Length-1 changes the text. With three
            // entries, stage 2 shows the third string, and stage 0 or 3 leaves the text as it was.
            m_stage = value;

            if (m_stage > 0 && m_stage < StageText.Length)
                Text.SetText(StageText[ m_stage ]);
        }
    }

    #endregion
}
