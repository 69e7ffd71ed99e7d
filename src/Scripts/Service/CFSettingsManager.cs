/*
 * Keeps the audio and recruitment-draft preferences in memory and persists them through
 * PlayerPrefs, storing each bool as 1 or 0. Load reads them back and refreshes the audio volume,
 * while Save writes all of them and then notifies any SettingsSavedEvent listeners.
 */
using UnityEngine;
using System;

public class CFSettingsManager
{
	private const string VersionKey = "SettingsVersion";
	private const string SoundEffectsKey = "SoundEffectsEnabled";
	private const string MusicKey = "MusicEnabled";
	private const string SoundEffectsVolumeKey = "SoundEffectsVolume";
	private const string MusicVolumeKey = "MusicVolume";
	private const string RecordDraftKey = "RecordDraft";

	public bool SoundEffectsEnabled = true;
	public bool MusicEnabled = true;
	public float SoundEffectsVolume = 1f;
	public float MusicVolume = 1f;

	public Action SettingsSavedEvent;

	private bool m_recordRecruitmentDraft;

	public bool RecordRecruitmentDraft
	{
		get { return m_recordRecruitmentDraft; }
		// Assigning writes every setting, so pending changes to the public fields are persisted as
		// well.
		set { m_recordRecruitmentDraft = value; Save(); }
	}

	public void Load()
	{
		// Missing keys fall back to sound and music on at full volume, with draft recording off.
		SoundEffectsEnabled = PlayerPrefs.GetInt(SoundEffectsKey, 1) == 1;
		MusicEnabled = PlayerPrefs.GetInt(MusicKey, 1) == 1;
		SoundEffectsVolume = PlayerPrefs.GetFloat(SoundEffectsVolumeKey, 1f);
		MusicVolume = PlayerPrefs.GetFloat(MusicVolumeKey, 1f);
		m_recordRecruitmentDraft = PlayerPrefs.GetInt(RecordDraftKey, 0) == 1;

		AppManager.AudioManager.UpdateVolume();

	}

	public void Save()
	{
		PlayerPrefs.SetInt(SoundEffectsKey, SoundEffectsEnabled ? 1 : 0);
		PlayerPrefs.SetInt(MusicKey, MusicEnabled ? 1 : 0);
		PlayerPrefs.SetInt(RecordDraftKey, m_recordRecruitmentDraft ? 1 : 0);
		PlayerPrefs.SetFloat(SoundEffectsVolumeKey, SoundEffectsVolume);
		PlayerPrefs.SetFloat(MusicVolumeKey, MusicVolume);

		if(SettingsSavedEvent != null)
		{
			SettingsSavedEvent();
		}
	}
}
