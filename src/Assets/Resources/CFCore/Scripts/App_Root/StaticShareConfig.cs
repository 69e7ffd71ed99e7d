/*
 * Scene component describing a fixed share by type, image kind and sprite. Calling DoShare records
 * the current scene, installs this component as the share manager's static config and then opens
 * the popup named by TargetScene. SocialShareManager reads SharingType and SceneName from it when
 * logging a share.
 */
using System.Collections;
using UnityEngine;
using Sharing;
using UnityEngine.SceneManagement;

/// <summary>
/// Static (logo / sprite) share config.
/// </summary>
public class StaticShareConfig : MonoBehaviour, IShareConfig
{
    public string SceneName { get; private set; }

    [SerializeField]
    public ShareType ShareType;

    [SerializeField]
    public ShareImageType ShareImageType;

    [SerializeField]
    public Sprite ShareSprite;

    [SerializeField]
    private string TargetScene;

    public ShareType SharingType
    {
        get
        {
            return ShareType;
        }
    }

    /// <summary>
    /// Do the share.
    /// </summary>
    public void DoShare()
    {
        // Captured before the scene change, so tracking reports the scene the share started from.
        SceneName = SceneManager.GetActiveScene().name;
        // This also clears any dynamic config on the manager.
        AppManager.SocialShareManager.StaticConfig = this;
        StartCoroutine( ChangeScene() );
    }

    /// <summary>
    /// Changes the scene.
    /// </summary>
    private IEnumerator ChangeScene()
    {
        // Delays by one frame, then waits for the app state's pending-change notification before
        // showing the popup named by TargetScene.
        yield return null;
        yield return StartCoroutine( AppManager.AppState.NotifySceneChangePending( TargetScene ) );
        AppManager.TransitionManager.ShowPopup( TargetScene );
    }
}
