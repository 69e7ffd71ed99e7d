/*
 * Forwards a sound-effect key or clip to the app's shared SFX pool for playback.
 */
using UnityEngine;

public class SFXAudioEvent : MonoBehaviour
{
	public void PlaySFX(SFXAudioKey key)
	{
		AppManager.SFXPool.PlaySound(key);
	}

	public void PlaySFXClip(AudioClip clip)
	{
		AppManager.SFXPool.PlaySound(clip);
	}
}
