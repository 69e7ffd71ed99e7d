using MelriLor.Core;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(SFXAudioClips))]
public class SFXPool : MonoBehaviour {

	public float StopFadeTime;

	SFXAudioClips m_SfxAudioClips;
	AudioSource m_SfxAudioSource;
	BandPractiseSFX m_bandPractiseSFX;

	List<AudioSource> m_audioSourcePool = new List<AudioSource>();

	// fading source playback SHOULD be stopped etc, but incase not, store references to the sources rather than keeping it playing
	List<AudioSource> m_fadingSources = new List<AudioSource>();

	void Awake()
	{
		m_SfxAudioClips = GetComponent<SFXAudioClips>();
		m_SfxAudioSource = GetComponent<AudioSource>();
		m_bandPractiseSFX = GetComponentInChildren<BandPractiseSFX>();
		m_audioSourcePool.Add(m_SfxAudioSource);
	}

	// returns source if playing SFX
	public AudioSource PlaySound(SFXAudioKey audioKey, bool doLoop = false, float volume = 1.0f)
	{
		AudioClip audioClip = m_SfxAudioClips.Find(audioKey);
		if (audioClip != null)
		{
			return PlaySound(audioClip, doLoop, volume);
		}
		else
		{
			Log.Error("SFXPool: No matching audio clip for key " + audioKey.ToString());
			return null;
		}
	}

	// returns source if playing SFX
	public AudioSource PlaySound(AudioClip audioClip, bool doLoop = false, float volume = 1.0f)
	{
		AudioSource audioSource = GetAudioSource();

		audioSource.clip = audioClip;
		audioSource.loop = doLoop;
		audioSource.volume = volume;
		audioSource.pitch = 1.0f;
		audioSource.Play();

		return audioSource;
	}
	int m_previousSwipeSound;
	public void PlayGenericSwipe(float volume = 1.0f, bool random = false, bool allowRepeatIfRandom = false)
	{
		if (random)
		{
			if (allowRepeatIfRandom)
			{
				m_previousSwipeSound = Random.Range(0, 6);
			}
			else
			{
				int newSwipeSoundIndex = Random.Range(0, 6-1);
				if (newSwipeSoundIndex >= m_previousSwipeSound)
				{
					// move above current index to avoid repeat
					newSwipeSoundIndex += 1;
				}
				m_previousSwipeSound = newSwipeSoundIndex;
			}
		}
		else	// Always forward
		{
			if (m_previousSwipeSound < 0)
			{
				// starting new chain so start with random index
				m_previousSwipeSound = Random.Range(0, 6);
			}
			else
			{
				// wrap around at end
				m_previousSwipeSound = (m_previousSwipeSound + 1) % 6;
			}
		}

		PlaySound((SFXAudioKey)((int)SFXAudioKey.UI_Swipe1 + m_previousSwipeSound), false, volume);
	}

	/// <summary>
	/// Play a random sound from the keys given
	/// </summary>
	public void PlayRandomSound(params SFXAudioKey[] soundKeys)
	{
		PlaySound(soundKeys[Random.Range(0, soundKeys.Length)], false, 1);
	}

	public void StopSound(AudioSource audioSource)
	{
		m_fadingSources.Add(audioSource);
	}

	AudioSource GetAudioSource()
	{
		for (int i = 0; i < m_audioSourcePool.Count; ++i)
		{
			if (m_audioSourcePool[i].isPlaying == false && m_fadingSources.Contains(m_audioSourcePool[i]) == false)
			{
				Log.Debug("SFXPool: GetAudioSource returns " + i + " from pool of " + m_audioSourcePool.Count);
				return m_audioSourcePool[i];
			}
		}

		// Create extra source and return it
		Log.Debug("SFXPool: GetAudioSource creates " + (m_audioSourcePool.Count) + " and adds to pool");
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		// use the mixer output from the GameObjects AudioSource
		source.outputAudioMixerGroup = m_SfxAudioSource.outputAudioMixerGroup;
		m_audioSourcePool.Add(source);

		return source;
	}

	public void PlayBandPractiseSFX(bool play)
	{
		if (play)
		{
			m_bandPractiseSFX.Play();
		}
		else
		{
			m_bandPractiseSFX.Stop();
		}
	}

	public AudioClip GetCorrespondingAudioClip(SFXAudioKey audioKey)
	{
		return m_SfxAudioClips.Find(audioKey);
	}

	void Update()
	{
		// update fading audio sources, fade out and stop playing
		for (int i = m_fadingSources.Count - 1; i >= 0; --i)
		{
			AudioSource source = m_fadingSources[i];
			if (source != null)
			{
				float amount = Time.deltaTime / StopFadeTime;
				source.volume = Mathf.Clamp01(source.volume - amount);

				if (source.volume == 0.0f)
				{
					source.Stop();
					m_fadingSources.RemoveAt(i);
				}
			}
		}
	}
}
