/*
 * Creates a share render texture on first use and, when sharing, registers itself with the social
 * share manager and shows the render scene as a popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Sharing;

public class DynamicShareConfig : MonoBehaviour, IShareConfig
{
	[SerializeField] public ShareType	 	ShareType;
	[SerializeField] public ShareImageType 	ShareImageType;
	[SerializeField] private string 		RenderScene;
	public string 			SceneName { get; private set; }

	private RenderTexture 	m_renderTexture;

	public ShareType 		SharingType 	{ 	get { return ShareType;	} }

	public RenderTexture RenderTexture
	{
		get 
		{ 
			if( m_renderTexture == null )
			{
				// Low-res quality gives 800x400, otherwise 1600x800, both with a 24-bit depth
				// buffer; the texture is reused until OnDestroy releases it.
				if( AppManager.QualityManager.IsLowRes )
					m_renderTexture = new RenderTexture( 800, 400, 24 );
				else
					m_renderTexture = new RenderTexture( 1600, 800, 24 );

				m_renderTexture.name = SharingType.ToString() + "Texture";
			}
			
			return m_renderTexture; 	
		}
	}

	void OnDestroy()
	{
		if( m_renderTexture != null )
		{
			Destroy( m_renderTexture );
			m_renderTexture = null;
		}
	}
	
	public void DoShare()
	{
		SceneName = SceneManager.GetActiveScene().name;

		AppManager.SocialShareManager.DynamicShareConfig = this;
		StartCoroutine( ChangeScene() );
	}

	private IEnumerator ChangeScene()
	{
		// Waits one frame, then waits for the pending-scene notification to finish before showing
		// the render scene as a popup.
		yield return 0;
		
		yield return StartCoroutine( AppManager.AppState.NotifySceneChangePending( RenderScene ) );
		AppManager.TransitionManager.ShowPopup( RenderScene );
	}	
}
