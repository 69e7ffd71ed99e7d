/*
 * A screen-dimming overlay whose real visibility is decided by DarkinatorManager rather than by
 * its own callers. Callers state a wish through SetShouldBeActive, and the manager answers through
 * ManagerSetsDarkinatorActuallyActive, which either snaps the fade or restarts it from zero.
 * Update then advances the fade each frame, and PushAlpha writes the alpha, deactivating the
 * GameObject once a fade-out completes. The optional button child is shown only while the manager
 * has made this overlay active and the button is enabled.
 */
using UnityEngine;
using Dorvilia;

public class DarkinatorInstance : MonoBehaviour
{
	/// <summary>
	/// The fade proportion rises by deltaTime times this value each frame, so going from 0 to 1
	/// takes about a third of a second.
	/// </summary>
	private const float FADE_DURATION_INVERSE = 3.0f;

	public UnityEngine.UI.Image VisualComponent;
	public GameObject ButtonComponent;

	public int DefaultDarkinatorPriority = 10;

	private bool m_buttonEnabled = true;

	private bool m_wantsToBeActive = false;
	private bool m_setActiveByManager = false;

	private float m_fadeProportion = 1.0f;
	private float m_visibleAlpha;
	private int m_currentDarkinatorPriority;
	public int CurrentDarkinatorPriority {
		get { return m_currentDarkinatorPriority; }
	}

	public bool AlwaysSnapOn;
	public bool AlwaysSnapOff;

	void Awake()
	{
		// The alpha set in the inspector is kept as the fully visible target before the call below
		// hides the overlay.
		m_visibleAlpha = VisualComponent.color.a;

		// Starting inactive with snap sets the proportion to 1, so PushAlpha deactivates the
		// GameObject straight away.
		ManagerSetsDarkinatorActuallyActive (false, true);

		m_currentDarkinatorPriority = DefaultDarkinatorPriority;
	}

	void Update()
	{
		if (m_fadeProportion < 1.0f)
		{
			m_fadeProportion += Time.deltaTime * FADE_DURATION_INVERSE;
			if (m_fadeProportion > 1.0f) {
				m_fadeProportion = 1.0f;
			}
			PushAlpha ();
		}
	}

	void OnDestroy()
	{
		if (m_wantsToBeActive) {
			SetShouldBeActive (false);
		}
	}

	public void SetShouldBeActive(bool shouldBeActive)
	{
		SetShouldBeActive (shouldBeActive, DefaultDarkinatorPriority);
	}
	public void SetShouldBeActive(bool shouldBeActive, int priority)
	{
		// The priority is stored even when the wish is unchanged, but the manager only re-ranks
		// when its list gains or loses an entry.
		m_currentDarkinatorPriority = priority;

		if (m_wantsToBeActive == shouldBeActive) {
			return;
		}
		m_wantsToBeActive = shouldBeActive;

		DarkinatorManager.Instance.SetDarkinatorActive (this, m_wantsToBeActive);
	}

	public void ManagerSetsDarkinatorActuallyActive(bool isActive, bool snap)
	{
        m_setActiveByManager = isActive;

		// With snap the fade counts as finished at once; otherwise Update ramps it from 0 over the
		// fade duration.
		m_fadeProportion = snap ? 1.0f : 0.0f;
		if (AlwaysSnapOn && isActive || AlwaysSnapOff && !isActive) {
			m_fadeProportion = 1.0f;
		}

		// The object has to be reactivated here because PushAlpha only ever deactivates it, and
		// only after a fade-out ends.
		if (isActive) {
			gameObject.SetActive (true);
		}

		RefreshButton ();
		PushAlpha ();
	}

	public void SetButtonEnabled(bool isEnabled)
	{
		if (m_buttonEnabled == isEnabled) {
			return;
		}
		m_buttonEnabled = isEnabled;
		RefreshButton ();
	}
	void RefreshButton()
	{
		if (ButtonComponent != null) {
			ButtonComponent.SetActive (m_setActiveByManager && m_buttonEnabled);
		}
	}

	void PushAlpha()
	{
		if (m_fadeProportion >= 1.0f && !m_setActiveByManager) {
			gameObject.SetActive (false);
		} else {
			// When fading out, the proportion is inverted: at 0.25 the alpha is 75% of the visible
			// alpha.
			float theAlpha = Mathf.Lerp (0, m_visibleAlpha, m_setActiveByManager ? m_fadeProportion : 1.0f - m_fadeProportion);
			Color newCol = VisualComponent.color;
			newCol.a = theAlpha;
			VisualComponent.color = newCol;
		}
	}

	public void DarkinatorClicked()
	{
		NufManagerMatch.ButtonPressed (ButtonComponent);
	}
}
