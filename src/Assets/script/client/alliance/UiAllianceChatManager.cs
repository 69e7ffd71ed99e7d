/*
 * Shows alliance chat by copying the chat manager's messages into a pool of row populators,
 * growing the pool with alternating prefabs and hiding spare rows. Sending from the input field or
 * the button passes trimmed text to the chat manager and redraws. Update keeps each row's current
 * time in step with server time and runs a short countdown that scrolls to the bottom. On start
 * and when the scene regains focus, a coroutine fetches the pending alliance message if needed and
 * shows the alliance status popup once no scene load is in progress.
 */
using System.Collections;
using System.Collections.Generic;
using CF.Online;
using MelriLor.FenbeLio.Services;
using UnityEngine;
using UnityEngine.UI;

public class UiAllianceChatManager : MonoBehaviour
{
	public InputField ChatInput;
	public ScrollRect ScrollRect;

	public GameObject ChatLayout;
	public GameObject NoMessages;
	public Button ChatButton;
	public GameObject EvenMessagePrefab;
	public GameObject OddMessagePrefab;

	private List<ChatMessage> m_messages;
	private List<UiChatMessagePopulator> m_populators;

	private long m_previousTime = 0;
	private TimeService m_timeService;

	/// <summary>
	/// Frames left before scrolling to the bottom; 0 means no scroll is pending.
	/// </summary>
	private int m_scrollToBottom = 0;
	private bool m_syncingAllianceState;

	private void Start()
	{
		m_messages = new List<ChatMessage>();
		m_populators = new List<UiChatMessagePopulator>();
		ChatLayout.GetComponentsInChildren<UiChatMessagePopulator>(true, m_populators);

		// Subscribed here and removed in OnDestroy so the handler does not outlive this object.
		ChatManager.MessagesReceivedEvent += OnMessagesUpdated;
		AppManager.ChatManager.Connect();

		OnMessagesUpdated();
		// Set to 3, the scroll is applied on the third Update after this.
		m_scrollToBottom = 3;

		m_timeService = AppManager.OnlineServiceManager.GetFenbeLioService<TimeService>();

		StartCoroutine(SyncAllianceState());
	}

	public void OnSceneRegainedFocus()
	{
		StartCoroutine(SyncAllianceState());
	}

	private void OnDestroy()
	{
		ChatManager.MessagesReceivedEvent -= OnMessagesUpdated;
		ChatManager.ChatConnectEvent -= OnChatConnected;
	}

	private void Update()
	{
		if (m_scrollToBottom > 0)
		{
			m_scrollToBottom--;
			if (m_scrollToBottom == 0)
			{
				// A normalized position of (0, 0) is the bottom of the scroll view.
				ScrollRect.normalizedPosition = new Vector2(0, 0);
			}
		}

		if (m_timeService != null)
		{
			long currentTime = m_timeService.ComputedCurrentServerTimeRaw;
			// Rows are updated only when the server time value changes, not every frame.
			if (currentTime != m_previousTime)
			{
				m_previousTime = currentTime;

				for (int i = 0; i < m_populators.Count; i++)
				{
					m_populators[i].CurrentTime = currentTime;
				}
			}
		}
	}

	private IEnumerator SyncAllianceState()
	{
		// The flag stops a second sync from starting while one is still waiting on a request or a
		// scene load.
		if (m_syncingAllianceState)
		{
			yield break;
		}
		m_syncingAllianceState = true;
		yield return null;

		if (AppManager.AllianceManager.CurrentAllianceMessage == null)
		{
			AutoRetryRequestHandler getMessage = new AutoRetryRequestHandler(new GetUserAllianceMessageRequest());
			yield return getMessage.Run();
		}

		if (AppManager.AllianceManager.CurrentAllianceMessage != null)
		{
			UiTransitionManager tm = AppManager.TransitionManager;
			while (tm.LoadInProgress)
			{
				yield return null;
			}
			AppManager.TransitionManager.ShowPopup("AllianceStatusPopup");
		}

		m_syncingAllianceState = false;
	}

	public void OnEndInput()
	{
		if (ChatInput == null)
		{
			return;
		}

		string text = ChatInput.text.Trim();
		// A cancelled edit or whitespace-only text sends nothing; unlike OnClickSend, the field is
		// not re-selected.
		if (!ChatInput.wasCanceled && !string.IsNullOrEmpty(text))
		{
			AppManager.ChatManager.SendChatMessage(text);
			ChatInput.text = string.Empty;
			m_scrollToBottom = 3;

			OnMessagesUpdated();
		}
	}

	public void OnClickSend()
	{
		if (ChatInput == null)
		{
			return;
		}

		string text = ChatInput.text.Trim();
		if (!string.IsNullOrEmpty(text))
		{
			AppManager.ChatManager.SendChatMessage(text);
			ChatInput.text = string.Empty;
			m_scrollToBottom  = 3;

			OnMessagesUpdated();
		}
		else
		{
			ChatInput.Select();
		}
	}

	private void OnMessagesUpdated()
	{
		m_messages.Clear();
		m_messages.AddRange(AppManager.ChatManager.Messages);

		float scrollAmount = ScrollRect.verticalNormalizedPosition;

		int i = 0;
		for (; i<m_messages.Count; ++i)
		{
			ChatMessage message = m_messages[i];
			UiChatMessagePopulator populator = null;
			if (i < m_populators.Count)
			{
				populator = m_populators[i];
			}
			else
			{
				// The prefab depends on the pool size before adding: with 4 rows the new fifth row
				// uses OddMessagePrefab, and with 5 the sixth uses EvenMessagePrefab.
				GameObject prefab = (m_populators.Count % 2 == 0) ? OddMessagePrefab : EvenMessagePrefab;
				GameObject obj = Instantiate(prefab);
				populator = obj.GetComponent<UiChatMessagePopulator>();
				obj.transform.SetParent(ChatLayout.transform, false);
				m_populators.Add(populator);
			}

			populator.Show();
			populator.ChatMessage = message;
		}

		for (i = m_messages.Count; i<m_populators.Count; ++i)
		{
			m_populators[i].Hide();
		}

		NoMessages.SetVisible(m_messages.Count == 0);

		// The position is read before the rows change; if the view was within 1% of the bottom, it
		// is kept at the bottom.
		if (scrollAmount < 0.01f)
		{
			m_scrollToBottom  = 3;
		}

		AppManager.ChatManager.MessagesSeen();
	}

	private void OnChatConnected(bool connected)
	{
		ChatButton.interactable = connected;
	}
}
