/*
 * Copies the four colors from a UiTeamStatsPopupManager onto four image arrays every frame while
 * enabled. ExecuteInEditMode lets this also run in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UiTeamStatsPopupColorsInjector : MonoBehaviour
{
    public Image[] ImagesIRColor;
    public Image[] ImagesORColor;
    public Image[] ImagesSPColor;
    public Image[] ImagesLPColor;
    public UiTeamStatsPopupManager manager;

    void Awake()
    {
        // Disabled on Awake, so Update and the color copy do not run until the component is
        // enabled again.
        enabled = false;
    }

	void Update () 
	{
        UpdateColors();
	}

    void UpdateColors()
    {
        for( int i = 0; i < ImagesIRColor.Length; i++ )
        {
            ImagesIRColor[i].color = manager.IRColor;
        }

        for( int i = 0; i < ImagesORColor.Length; i++ )
        {
            ImagesORColor[i].color = manager.ORColor;
        }

        for( int i = 0; i < ImagesSPColor.Length; i++ )
        {
            ImagesSPColor[i].color = manager.SPColor;
        }

        for( int i = 0; i < ImagesLPColor.Length; i++ )
        {
            ImagesLPColor[i].color = manager.LPColor;
        }
    }
}
