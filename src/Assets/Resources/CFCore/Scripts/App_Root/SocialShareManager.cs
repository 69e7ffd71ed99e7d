/*
 * Wraps GetSocial sharing: it starts the service once the network is online and registers two
 * invite plugins. Each share then sends optional image bytes through a chosen provider and logs
 * the share with the current share config. Only one of a static or a dynamic config is set at a
 * time, and the dynamic path captures a render texture after asking for storage permission.
 */
using UnityEngine;
using GetSocialSdk.Core;
using MelriLor.Core;
using System.Collections;
using Sharing;
using UnityEngine.SceneManagement;

/// <summary>
/// Social share manager.
/// </summary>
public class SocialShareManager : MonoBehaviour
{
    public GetSocial getSocial;
    private bool m_getSocialInitialised;

    private bool m_isInvite;
    private FacebookInvitePlugin m_fbInvitePlugin;

    /// <summary>
    /// Android permissions handler for writing files to the device.
    /// </summary>
    private CFPermissions m_androidPermissions;

    private StaticShareConfig m_staticShareConfig;
    /// <summary>
    /// Setting either config clears the other, so at most one is ever non-null.
    /// </summary>
    public StaticShareConfig StaticConfig
    {
        get
        {
            return m_staticShareConfig;
        }
        set
        {
            m_dynamicShareConfig = null;
            m_staticShareConfig = value;
        }
    }

    private DynamicShareConfig m_dynamicShareConfig;
    public DynamicShareConfig DynamicShareConfig
    {
        get
        {
            return m_dynamicShareConfig;
        }
        set
        {
            m_staticShareConfig = null;
            m_dynamicShareConfig = value;
        }
    }

    /// <summary>
    /// Returns the static config when set, otherwise the dynamic one, otherwise null.
    /// </summary>
    public IShareConfig GenericShareConfig
    {
        get
        {
            IShareConfig config = null;
            
            config = (IShareConfig)StaticConfig;
            if(config != null)
            {
                return config;
            }
            config = (IShareConfig)DynamicShareConfig;
            if (config != null)
            {
                return config;
            }
            return null;
        }
    }

    private void Awake()
    {
        // Retries initialisation on every network state change until one attempt succeeds.
        NetworkState.NetworkStateChanged += OnNetworkStateChanged;

        InitialiseGetSocial();

        // The permissions helper is created at runtime on this object and is used by
        // DoDynamicShare.
        m_androidPermissions = gameObject.AddComponent<CFPermissions>();
    }

    public bool IsInvite()
    {
        return m_isInvite;
    }

    private void OnNetworkStateChanged(NetworkState.Status status)
    {
        InitialiseGetSocial();
    }

    private void InitialiseGetSocial()
    {
        Log.Debug( "Started Initialising GetSocial" );
        // The flag is set only in the success callback, so an attempt made offline or one that
        // fails is repeated on the next network change.
        if ( NetworkState.CurrentState == NetworkState.Status.Online && !m_getSocialInitialised )
        {
            getSocial = GetSocial.Instance;

            m_fbInvitePlugin = new FacebookInvitePlugin();
            getSocial.RegisterPlugin( "facebook", m_fbInvitePlugin );


            FacebookMessengerInvitePlugin fbMessengerInvitePlugin = new FacebookMessengerInvitePlugin();
            getSocial.RegisterPlugin( "facebookmessenger", fbMessengerInvitePlugin );
                
            getSocial.Init( GetSocialInitSuccessful, GetSocialInitFailed );
        }
        Log.Debug( "Finished Initialising GetSocial" );
    }

    private void OnUserPerformedGetSocialAction( GetSocial.UserPerformedAction action, System.Action<bool> finalize )
    {
        // Answers every reported action with true without inspecting it.
        finalize( true );
    }
 
    private void GetSocialInitSuccessful()
    {
        m_getSocialInitialised = true;
        getSocial.SetOnUserPerformedActionListener( OnUserPerformedGetSocialAction );

        Log.Debug( "GetSocial initialization SUCCESS." );
    }

    private void GetSocialInitFailed()
    {
        Log.Debug("GetSocial initialization FAILED" );
    }

    private bool CheckGetSocialAvailable()
    {
        // The && chain short-circuits, so getSocial is only queried after initialisation has
        // succeeded.
        bool isAvailable = ( ( NetworkState.CurrentState == NetworkState.Status.Online ) &&
                           ( m_getSocialInitialised ) &&
                           ( getSocial.GetSupportedInviteProviders().Length > 0 ) );

        return isAvailable;
    }

    /// <summary>
    /// Makes the render texture the active target because ReadPixels reads from the active one,
    /// then restores the previous target. The copy is RGB24 with no mipmaps.
    /// </summary>
    Texture2D RenderTextureToTexture2D( RenderTexture renderTexture )
    {
        // Create a new Texture2D using the RenderTexture contents
        Texture2D output = new Texture2D( renderTexture.width, renderTexture.height, TextureFormat.RGB24, false );
        // Cache current RenderTexture in case we need to reset it after this call
        RenderTexture currentRenderTexture = RenderTexture.active;

        // Copy the RenderTexture contents into the Texture2D
        RenderTexture.active = renderTexture;
        output.ReadPixels( new Rect( 0, 0, renderTexture.width, renderTexture.height ), 0, 0 );
        
        // Reset the RenderTexture
        RenderTexture.active = currentRenderTexture;

        return output;
    }

    /// <summary>
    /// Error check before share.
    /// </summary>
    /// <returns><c>true</c>, if get social available was checked, <c>false</c> otherwise.</returns>
    private bool ErrorCheckGetSocialAvailable()
    {
        if ( !CheckGetSocialAvailable() )
        {
            // Shows the generic error popup with the invites-unavailable message and reports
            // failure to the caller.
            AppManager.AppState.CurrentErrorContext = ErrorContext.CreateMessageError( "ErrorPopup_InvitesNotAvailable", null, "Invites are not available", true, false );
            AppManager.TransitionManager.ShowPopup( "GenericErrorPopup" );
            return false;
        }
        return true;
    }

    public IEnumerator DoShare( Texture2D texture, string provider, string subject, string message )
    {
        if ( !ErrorCheckGetSocialAvailable() )
        {
            yield break;
        }
        byte[] bytes = null;
        // A null texture leaves bytes null, so the invite is sent without an image.
        if ( texture != null )
        {
            bytes = texture.EncodeToPNG();
        }
        GetSocial.Instance.InviteFriendsUsingProvider( provider, subject, message, bytes, null );

        // Logs the config's share type and scene, or empty strings when no config is set.
        AppManager.TrackingManager.LogSocialShare( provider, GenericShareConfig != null ? GenericShareConfig.SharingType.ToString() : string.Empty, 
            GenericShareConfig != null ? GenericShareConfig.SceneName : string.Empty );
    }

    public IEnumerator DoShare( string textureURL, string provider, string subject, string message )
    {
        if ( !ErrorCheckGetSocialAvailable() )
        {
            yield break;
        }
        textureURL = textureURL.Contains( "://" ) ? textureURL : "file://" + textureURL;
        WWW www = new WWW( textureURL );

        // Waits for the download to finish before reading its bytes.
        yield return www;

        byte[] bytes = www.bytes;
        
        GetSocial.Instance.InviteFriendsUsingProvider( provider, subject, message, bytes, null );

        AppManager.TrackingManager.LogSocialShare( provider, GenericShareConfig != null ? GenericShareConfig.SharingType.ToString() : string.Empty, 
            GenericShareConfig != null ? GenericShareConfig.SceneName : string.Empty );
    }
    public IEnumerator DoDynamicShare( RenderTexture texture, string provider, string subject, string message )
    {
        // Waits for the permission prompt and stops without sharing if permission is not granted.
        yield return StartCoroutine( m_androidPermissions.AskWriteStoragePermissions() );
        if ( !m_androidPermissions.HasPermission )
        {
            yield break;
        }
        // Capture render texture and create texture2d for taking the screenshot
        Texture2D newScreenshot = RenderTextureToTexture2D( texture );
        m_isInvite = false;

        // Waits for the share coroutine, so the screenshot is destroyed only after it has been
        // encoded.
        yield return DoShare( newScreenshot, provider, subject, message );

        Destroy( newScreenshot );
        
        // Reads DynamicShareConfig after the share, so it must have been set before this coroutine
        // started.
        AppManager.AchievementManager.UnlockDoShare( DynamicShareConfig.ShareType );
    }

}
