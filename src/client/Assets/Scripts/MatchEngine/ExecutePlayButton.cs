/*
 * A "go" button that runs the selected play. SetAvailable switches between the active and inactive
 * graphics and, when becoming available, can play a ready sound. A press does something only while
 * the button is available and PlaySelectionSubManager.ExecutePlay succeeds; it then reports the
 * press and marks the button unavailable.
 */
using UnityEngine;
using Dorvilia;

public class ExecutePlayButton : MonoBehaviour
{
	private bool m_isAvailable;
	
	private UnityEngine.UI.Button m_myButtonComponent;

	public GameObject ActiveGraphic;
	public GameObject InactiveGraphic;

	// Use this for initialization
	void Start ()
	{
		VisualUpdate ();
	}

	public void SetAvailable(bool isAvailable, bool playReadySound = true)
	{
		m_isAvailable = isAvailable;
		if (isAvailable && playReadySound) {
			MatchSoundManager.PlaySound (MatchSoundManager.MatchSound.GoButtonBecomesActive, false, 0.3f, 1.0f, true);
		}
		VisualUpdate ();
	}

	void VisualUpdate()
	{
		// The Button component is fetched lazily and is used here only for the debug log.
		if (m_myButtonComponent == null) {
			m_myButtonComponent = GetComponent <UnityEngine.UI.Button> ();
			MelriLor.Core.Log.Debug("VisualUpdate - m_myButtonComponent " + m_myButtonComponent);
		}

		ActiveGraphic.SetActive (m_isAvailable);
		InactiveGraphic.SetActive (!m_isAvailable);
	}

	public void ButtonPressed()
	{
		if (m_isAvailable) {
			if (PlaySelectionSubManager.Instance.ExecutePlay ()) {
                NufManagerMatch.ButtonPressed(gameObject);
				// Further presses are ignored until SetAvailable(true) is called again.
				m_isAvailable = false;
			}
		}
    }
}
