using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NufTalkingHeadMatch : MonoBehaviour
{
	// These are set in inspector
	public Image Character;
	public LocaliseText TextLocaliser;
	public GameObject TapToContinue;
	
	private ConversationResource m_conversation;
	private List<ConversationMoment> m_moments;
	private ConversationMoment m_currentMoment;
	private int m_currentMomentIndex;

	// custom styling of position - generally grabbed across the whole conv, only use at start, will then persist
	private NufStepMatch.TalkingHeadPosition m_currentPosition = NufStepMatch.TalkingHeadPosition.MAX;
	
	public void Initialise(ConversationResource conversation)
	{
		gameObject.SetActive(true);
		
		m_conversation = conversation;
		m_moments = m_conversation.ConversationMoments;
		m_currentMomentIndex = -1;
		m_currentMoment = GetNextMoment();

		Populate();
	}

	private void Populate()
	{
		if (m_currentMoment == null || m_moments.Count < m_currentMomentIndex) {
			return;
		}

		if (m_currentMoment != null)
		{
			if (string.IsNullOrEmpty(m_currentMoment.Character)) {
				Character.gameObject.SetActive(false);
			}
			else {
				Character.sprite = Resources.Load<Sprite>(m_currentMoment.Character);
				Character.gameObject.SetActive(true);
			}
			TextLocaliser.Key = m_currentMoment.LocKey;
			TextLocaliser.OverrideText = ReplaceTokens(TextLocaliser.LocalisedText);
		}
	}
	
	private ConversationMoment GetNextMoment()
	{
		if (m_moments != null && m_currentMomentIndex + 1 < m_moments.Count) {
			m_currentMomentIndex++;
			return m_moments[m_currentMomentIndex];
		}
		return null;
	}
	
	// this returns 'true' if the conversation should end and clear everything away
	public bool NextOnClick()
	{
		m_currentMoment = GetNextMoment();
		if (m_currentMoment != null)
		{
			Populate();
			return false;
		}

		gameObject.SetActive(false);
		return true;
	}

	// I can't think of a better way of doing this right now given the decoupling between Nuf Steps and Conversations
	private string ReplaceTokens(string text)
	{
		if (NufManagerMatch.Instance.CurrentStep != null) {
			text = text.Replace("<AthleteSurname>", NufManagerMatch.Instance.CurrentStep.GetTargetAthleteName());
		}

		return text;
	}

	public void SetTalkingHeadPosition(NufStepMatch.TalkingHeadPosition newPosition)
	{
		if (m_currentPosition == newPosition) {
			return;
		}

		m_currentPosition = newPosition;
		float newYPos = 0;
		switch (m_currentPosition) {
			case NufStepMatch.TalkingHeadPosition.Middle:
				break;
			case NufStepMatch.TalkingHeadPosition.Top:
				newYPos = 3;
				break;
			case NufStepMatch.TalkingHeadPosition.Bottom:
				newYPos = -2;
				break;
		}

		gameObject.transform.localPosition = new Vector3(0, newYPos);
	}
}
