using UnityEngine;

/// <summary>
/// Handles correctly setting up the canvas to use world cameras if they
/// haven't been explicitly assigned values in the editor.
/// </summary>
[RequireComponent( typeof( Canvas ) )]
public class CanvasSetup: MonoBehaviour
{
    public bool UseSeperateCamera;

    // Use this for initialization
    private void Start()
    {
        Canvas canvas = GetComponent<Canvas>();
        if ( !UseSeperateCamera || ( canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null ) )
        {
            canvas.worldCamera = AppManager.Cameras.CameraUI;
        }
    }
}
