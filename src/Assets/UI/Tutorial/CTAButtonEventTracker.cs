/*
 * Logs an impression through the serialized tracking context whenever this button's object is
 * enabled, and a conversion on each click; subclasses override the two virtual hooks to filter
 * what is logged.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CTAButtonEventTracker : MonoBehaviour {

	[SerializeField]	protected TrackingCTA.CTAContext	m_context;

	private	Button	m_button;

	void Start(){
		if(m_button == null)	m_button = GetComponent<Button>();

		m_button.onClick.AddListener(OnButtonClick);
	}

	void OnEnable() {
		if(m_button == null) m_button	= GetComponent<Button>();
		DoLogImpression();
	}

	void OnButtonClick() {
		DoLogConversion();
	}

	protected virtual void DoLogImpression() {
		// With no context assigned, nothing is logged.
		if(m_context != null) m_context.LogImpression();
	}

	protected virtual void DoLogConversion() {
		if(m_context != null) m_context.LogConversion();
	}

}
