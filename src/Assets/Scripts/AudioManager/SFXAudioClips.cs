/*
 * Maps sound-effect keys to clips set in the inspector; Find scans linearly and returns the first
 * match, or null.
 */
using MelriLor.Core;
using System.Collections.Generic;
using UnityEngine;

public class SFXAudioClips : MonoBehaviour
{
	[System.Serializable]
	public class KeyClipPair
	{
		public SFXAudioKey Key;
		public AudioClip Clip;
	}

	public List<KeyClipPair> AudioClips;

	public AudioClip Find(SFXAudioKey key)
	{
		for (int i = 0; i < AudioClips.Count; ++i)
		{
			if (key == AudioClips[i].Key)
			{
				return AudioClips[i].Clip;
			}
		}

		return null;
	}
}
