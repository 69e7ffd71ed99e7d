/*
 * Plays a random band-practice clip on a loop through the attached AudioSource: 2 seconds before
 * the component's first clip, then 30 to 45 seconds between clips. Play starts the coroutine, and
 * Stop halts it and silences the source.
 */
using System.Collections;
using UnityEngine;

public class BandPractiseSFX : MonoBehaviour
{
	private IEnumerator m_playLoop;
	private AudioSource m_currentAudioSource;

	private bool m_firstLoop = true;

	void Awake()
	{
		m_currentAudioSource = GetComponent<AudioSource>();
	}

	public void Play()
	{
		// The stored enumerator marks a running loop, so a repeated Play never starts a second
		// coroutine.
		if (m_playLoop != null)
		{
			return;
		}

		m_playLoop = PlayLoop();
		StartCoroutine(m_playLoop);
	}

	public void Stop()
	{
		if (m_playLoop != null)
		{
			StopCoroutine(m_playLoop);
			m_playLoop = null;
			if (m_currentAudioSource != null)
			{
				m_currentAudioSource.Stop();
			}
		}
	}

	IEnumerator PlayLoop()
	{
		SFXAudioKey[] keys = new SFXAudioKey[]
				{
					SFXAudioKey.UI_BandPractise1,
					SFXAudioKey.UI_BandPractise2,
					SFXAudioKey.UI_BandPractise3,
				};
		while (true)
		{
			if (m_firstLoop)
			{
				m_firstLoop = false;
				yield return new WaitForSeconds(2.0f);
			}
			else
			{
				yield return new WaitForSeconds(Random.Range(30, 46));
			}

			SFXAudioKey audioKey = keys[Random.Range(0, keys.Length)];
			m_currentAudioSource.clip = AppManager.SFXPool.GetCorrespondingAudioClip(audioKey);

			m_currentAudioSource.Play();

			yield return new WaitForSeconds(m_currentAudioSource.clip.length);
			m_currentAudioSource.Stop();
		}
	}
}
