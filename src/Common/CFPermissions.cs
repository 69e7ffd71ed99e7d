/*
 * Records the outcome of a permission prompt. The button handlers and the settings coroutine set
 * m_hasResult, and HasPermission exposes the granted flag. AskWriteStoragePermissions grants at
 * once without prompting.
 */
using UnityEngine;
using System.Collections;
using MelriLor.Core;

public class CFPermissions : MonoBehaviour
{
	private bool m_hasResult = false;
	private bool m_hasPermission;

	public bool HasPermission { get { return m_hasPermission; } }

	public IEnumerator AskWriteStoragePermissions() {
		m_hasPermission = true;
		m_hasResult = true;
        yield break;
    }

	void OnAskPermissionPressed()
	{
		Singleton<PermissionsManager>.Instance.RequestPermissions( delegate( bool b ) {
			m_hasPermission = b;
			m_hasResult = true;
		}, new PermissionsManager.Permission[1] );
	}

	void OnGotoSettingsPressed()
	{
		StartCoroutine( GotoSettingsAndWait() );
	}

	void OnCancelPressed()
	{
		// Cancel marks the prompt as answered and leaves m_hasPermission at its current value.
		m_hasResult = true;
	}

	IEnumerator GotoSettingsAndWait()
	{
		Singleton<PermissionsManager>.Instance.SendUserToSettings();
		yield return new WaitForSeconds(0.5f);
		m_hasResult = true;		
	}
}
