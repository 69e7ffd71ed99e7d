/*
 * Holds one editor-authored alliance boost: its selection weight, effect, play style, icon,
 * description key and a value per level. The description for a level is that key translated with
 * the level's value, and level 0 uses a fixed "none" key.
 */
using UnityEngine;
using System.Collections;
using MelriLor.FenbeLio;
using System.Collections.Generic;

[System.Serializable]
public class AllianceBoostDefinition : DatabaseDefinition 
{
	[Range(1,10)]
	[SerializeField]
	private int m_weight;

	[SerializeField]
	private float[] m_valuesPerLevel;

	[SerializeField]
	private AllianceBoostEffect m_effect;

	[SerializeField]
	private AthleteStyle m_playStyle;

	[SerializeField]
	private string m_descriptionKey;

	[SerializeField]
	[ResourceReference(typeof(Sprite), "Assets/Art/AllianceIcons/")]
	private string m_icon;

	public int Weight { get { return m_weight; } }
	public AllianceBoostEffect Effect { get { return m_effect; } }
	public AthleteStyle PlayStyle { get { return m_playStyle; } }
	public string DescriptionKey { get { return m_descriptionKey; } }
	public string Icon { get { return m_icon; } }

	public float GetValueForLevel(int level)
	{
		if (m_valuesPerLevel == null)
		{
			// Creates 11 default values when none were serialized. They are 1.0 for
			// PlayMultiplyYards and 0 for other effects. The level must still fall within the
			// array.
			m_valuesPerLevel = new float[11];
			if(m_effect == AllianceBoostEffect.PlayMultiplyYards)
			{
				for(int i = 0; i < 11; i ++)
					m_valuesPerLevel[i] = 1.0f;
			}
		}

		return m_valuesPerLevel[level];
	}

	public string GetLocalisedDescriptionForLevel(int level)
	{
		if (level == 0)
			return AppManager.DatabaseManager.LanguageDatabase.Translate( "AllianceBoost_None" );

		// Only the magnitude reaches the translation, so −0.1 and 0.1 format the same.
		float value = Mathf.Abs( GetValueForLevel( level ) );
		return AppManager.DatabaseManager.LanguageDatabase.TranslateWithParameters( m_descriptionKey, new object[] { value } );
	}

	public override void DeserialiseFromDictionary(IDictionary<string, object> dict)
	{
	}
}
