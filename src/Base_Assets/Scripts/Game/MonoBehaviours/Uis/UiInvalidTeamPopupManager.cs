using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UiBackAfterAnimation))]
[RequireComponent(typeof(UiChangeSceneButton))]
public class UiInvalidTeamPopupManager : MonoBehaviour {

	[SerializeField]
	private Text m_mentorSpeech;

	public void OnManageTeamClicked()
	{
		UiBackAfterAnimation anAnimation = GetComponent<UiBackAfterAnimation>();
		anAnimation.OnAnimationFinshed.AddListener(GetComponent<UiChangeSceneButton>().ButtonPressed);
		GetComponent<UiBackAfterAnimation>().OnBackButtonPressed();
	}

	// Use this for initialization
	void Start () {
		if(AppManager.LiveEventsManager.EventAvailable)
		{
			if(AppManager.LiveEventsManager.CurrentEvent.RequirementKey != null && AppManager.LiveEventsManager.CurrentEvent.RequirementKey != string.Empty)
				m_mentorSpeech.text = AppManager.DatabaseManager.LanguageDatabase.Translate(AppManager.LiveEventsManager.CurrentEvent.RequirementKey);
			else
				m_mentorSpeech.text = AppManager.DatabaseManager.LanguageDatabase.Translate(AppManager.LiveEventsManager.CurrentEvent.InfoKey);
		}
	}
}
