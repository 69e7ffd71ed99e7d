/*
 * Plays the attached AudioSource only while sound effects are enabled, using the audio manager's
 * button press sound when no clip is set; when effects are off, it clears play-on-awake and stops
 * the source.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SFXSource : MonoBehaviour
{
	AudioSource m_audioSource;

	AudioSource AudioSource
	{
		get
		{
			if (m_audioSource == null)
				m_audioSource = GetComponent<AudioSource>();
			return m_audioSource;
		}
	}

	void OnEnable()
	{
		if(AudioSource.playOnAwake)
			Play();
	}

	public void Play()
	{
		if (AppManager.SettingsManager.SoundEffectsEnabled)
		{
			if (AudioSource.clip == null)
			{
				// If not clip set, use butotn press sound
				AudioSource.clip = AppManager.AudioManager.ButtonPressSound;
			}

			// Stopping first makes a source that is already playing restart its clip.
			AudioSource.Stop();
			AudioSource.Play();
		}
		else if(AudioSource.playOnAwake)
		{
			AudioSource.playOnAwake = false;
			AudioSource.Stop();
		}
	}

	public void Play(AudioClip clip)
	{
		AudioSource.clip = clip;
		Play();
	}
}
