/*
 * A small state machine for the yardage label: a counting number first, then an optional text
 * suffix that animates off screen. SetValue moves the label from Invisible to NumberOnly, and a
 * non-empty suffix then moves it on to TextThenOffscreen. Update returns it to Invisible once that
 * animation stops. From Initial, SetValue does not show anything; Hide, which
 * FieldObject.Calibrate calls, first moves the label to Invisible.
 */
using UnityEngine;
using UnityEngine.UI;
using Dorvilia;

public class FieldYardageText : MonoBehaviour
{
	public Text NumberTop;
	public Text NumberBack;

	public Text TextTop;
	public Text TextBack;

	public CodeAnimationClassic AnimParentScrimmage;

	YardageState m_currentState = YardageState.Initial;
	int m_numberValue;
	string m_textString;

	void Start()
	{
	}

	void Update()
	{
		// The label is polled each frame, so it hides as soon as the text animation ends.
		if (m_currentState == YardageState.TextThenOffscreen) {
			if (!AnimParentScrimmage.IsRegularAnimating) {
				SetState (YardageState.Invisible);
			}
		}
	}

	void SetState(YardageState newState)
	{
		// Re-entering the same state would replay its animation, so it is skipped.
		if (m_currentState == newState) {
			return;
		}

		m_currentState = newState;

		switch (m_currentState) {
		case YardageState.Invisible:
			gameObject.SetActive (false);
			break;
		case YardageState.NumberOnly:
			TextBack.gameObject.SetActive (false);
			gameObject.SetActive (true);
			CodeAnimationStandardCurves.ClassicAnimation (AnimParentScrimmage.gameObject, "YardsCounting_In", false);
			break;
		case YardageState.TextThenOffscreen:
			TextBack.gameObject.SetActive (true);
			CodeAnimationStandardCurves.ClassicAnimation (AnimParentScrimmage.gameObject, "YardsText_In");
			break;
		}
	}

	public void SetValue(int theValue, string textSuffix)
	{
        if (m_currentState == YardageState.Invisible)
        {
			SetState(YardageState.NumberOnly);
        }

		// The number is written only when it changes, and the back copy mirrors the top text.
		if (m_numberValue != theValue) {
			m_numberValue = theValue;
			NumberTop.text = theValue.ToString ();
			NumberBack.text = NumberTop.text;
		}

		// An empty suffix hides the text but leaves the state unchanged.
		if (textSuffix == string.Empty) {
			TextBack.gameObject.SetActive (false);
		} else {
			if (m_currentState == YardageState.NumberOnly) {
				SetState (YardageState.TextThenOffscreen);
			}
			if (m_textString != textSuffix) {
				m_textString = textSuffix;
				TextTop.text = textSuffix;
				TextBack.text = TextTop.text;
			}
		}
	}

	public void Hide()
	{
		// A label in TextThenOffscreen is left alone so its animation can finish, and Update hides
		// it afterwards.
		if (m_currentState == YardageState.NumberOnly || m_currentState == YardageState.Initial) {
			SetState (YardageState.Invisible);
		}
	}

	enum YardageState
	{
		Initial,
		Invisible,
		NumberOnly,
		TextThenOffscreen,
		END
	}
}
