using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
	private const float MaxDB = -80.0f;

	public AudioSource MusicSource;
	public AudioSource FadingSource;
	public AudioSource StingSource;
	public AudioMixer MasterMixer;
	public AudioClip ButtonPressSound;
	public float FadeTime;

	public AudioClip[] MusicClips;

	public AnimationCurve SFXSliderToSFXMixerCurve;
	public AnimationCurve MusicSliderToMusicMixerCurve;

	bool m_fade;
	bool m_externalMute;

	public void UpdateVolume()
	{
		MasterMixer.SetFloat("SFXVolume", SliderValueToMixerVolumne(SFXSliderToSFXMixerCurve, AppManager.SettingsManager.SoundEffectsEnabled ? AppManager.SettingsManager.SoundEffectsVolume : 0.0f));
		MasterMixer.SetFloat("MusicVolume", SliderValueToMixerVolumne(MusicSliderToMusicMixerCurve, AppManager.SettingsManager.MusicEnabled ? AppManager.SettingsManager.MusicVolume : 0.0f));
		MasterMixer.SetFloat("MasterVolume", m_externalMute ? MaxDB : 0.0f);
	}

	float SliderValueToMixerVolumne(AnimationCurve animationCurve, float sliderValue)
	{
		float t = 1.0f - Mathf.Clamp01(animationCurve.Evaluate(sliderValue));
		return t * MaxDB;
	}

	public void PlayMusic(string name, bool fade = false)
	{
		// Valid music track, use the main music source
		if (MusicSource.clip != null && MusicSource.clip.name == name)
		{
			// check if we're already playing the track we've been asked to play
			if (MusicSource.isPlaying)
			{
				return;
			}

			if (fade)
			{
				// fade in, ensure the music starts at zero
				MusicSource.volume = 0.0f;
				m_fade = true;
			}
			// We've found the requested music clip, if the current clip is fading out, stop track and stop fading
			else if (m_fade)
			{
				MusicSource.volume = 1.0f;
				FadingSource.volume = 0.0f;
				FadingSource.Stop();
				m_fade = false;
			}

			MusicSource.Play();
		}
		else
		{
			// Swap sources so we now have the new music track playing on the main music source
			if (fade)
			{
				AudioSource oldSource = FadingSource;
				FadingSource = MusicSource;
				MusicSource = oldSource;
			}

			// At this point the selected source isn't the one playing (or asked to be played)
			// first check this is a valid music clip - don't overwrite the current clip if we're any issue
			if (MusicSource.clip == null || MusicSource.clip.name != name)
			{
				MusicSource.clip = null;

				// Find the music clip based on the name
				for (int i = 0; i < MusicClips.Length; ++i)
				{
					if (MusicClips[i].name == name)
					{
						MusicSource.clip = MusicClips[i];
						break;
					}
				}
			}


			if (fade)
			{
				// fade in, ensure the music starts at zero
				MusicSource.volume = 0.0f;
				m_fade = true;
			}
			else if (m_fade)
			{
				MusicSource.volume = 1.0f;
				FadingSource.volume = 0.0f;
				FadingSource.Stop();
				m_fade = false;
			}

			// check we're not already playing the requested track then play the track
			if (!MusicSource.isPlaying)
			{
				MusicSource.Play();
			}
		}
	}

	public void StopMusic(bool fade)
	{
		// Check we're actually playing music
		if (MusicSource.isPlaying)
		{
			if (fade)
			{
				if (m_fade && FadingSource.isPlaying)
				{
					// Already fading, just stop
					FadingSource.Stop();
				}

				// First, swap sources so the music we want to stop is playing on the fading source
				AudioSource oldSource = FadingSource;
				FadingSource = MusicSource;
				MusicSource = oldSource;
				m_fade = true;
			}
			else
			{
				// no fade required
				MusicSource.Stop();
			}
		}
	}

	void Update()
	{
		if (m_fade)
		{
			// at the moment a fade time is always stored in the audio manager so the same value gets used in out and in fades
			// if different speed fades are required then store 2 fade time values - one for each case
			float incValue = Time.deltaTime / FadeTime;
			MusicSource.volume = Mathf.Clamp01(MusicSource.volume + incValue);
			FadingSource.volume = Mathf.Clamp01(FadingSource.volume - incValue);

			if (MusicSource.volume == 1.0f && FadingSource.volume == 0.0f)
			{
				FadingSource.Stop();
				m_fade = false;
			}
		}
	}

	public void MuteMusicAndSFXTemporarily()
	{
		MasterMixer.SetFloat("MasterVolume", MaxDB);
	}

}
