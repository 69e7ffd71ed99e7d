using MelriLor.Core;
using UnityEngine;

public class QualityManager : MonoBehaviour
{
	private bool m_isLowRes;
	private bool m_isHighRes;
	private	bool m_allowScreenshots;

	public bool IsLowRes { get { return m_isLowRes; } }
	public bool IsHighRes { get { return m_isHighRes; } }
	public bool AllowScreenshots { get { return m_allowScreenshots; } }

	private void Start()
	{
#if UNITY_EDITOR
		UpdateQualityForEditor();
#else
		UpdateQualityForAndroid();
#endif
	}

	private void UpdateQualityForEditor()
	{
		switch (QualitySettings.GetQualityLevel())
		{
			case 0:
			case 3:
				m_isLowRes = true;
				m_allowScreenshots = false;
				break;
			case 2:
			case 5:
			case 6:
				m_isHighRes = true;
				m_allowScreenshots = true;
				break;
			default:
				m_allowScreenshots = true;
				break;
		}
	}

	private void UpdateQualityForPC()
	{
		SetQuality( "PC" );
		m_isHighRes = true;
		m_allowScreenshots = true;
	}

	private void UpdateQualityForAndroid()
	{
		string osVersion = Parameters.OsVersion;
		string graphics = SystemInfo.graphicsDeviceName;
		Log.Debug( string.Format( "OS Version: {0}\nGPU: {1}", osVersion, graphics ) );
		if( osVersion.StartsWith("2.") || osVersion.StartsWith( "3." ) )
		{
			SetQuality( "Android Low" );
			m_isLowRes = true;
			m_allowScreenshots = false;
		}
		else if( graphics.ToLowerInvariant().Contains( "mali" ) )
		{
			SetQuality( "Android Low" );
			m_isLowRes = true;
			m_allowScreenshots = false;
		}
		else
		{
			SetQuality( "Android Default" );
			m_allowScreenshots = true;
		}
	}

	private void UpdateQualityForIOS()
	{
		
	}
	
	private void SetQuality( string quality )
	{
		string[] names = QualitySettings.names;
		for( int i = 0; i < names.Length; i++ )
		{
			if( quality == names[i] )
				QualitySettings.SetQualityLevel( i, true );
		}
	}
}
