/*
 * Holds the match quick-animations setting in a lazily created singleton. The constructor reads
 * the stored value from PlayerPrefs, and every set writes it back straight away.
 */
using UnityEngine;

public class MatchSettingsSingleton {
	private const string QuickAnimationsKey = "MatchQuickAnims";
	private static MatchSettingsSingleton ms_instance = null;
	private bool m_usingQuickAnimations = false;
	public MatchSettingsSingleton() {
		// Any stored value above zero counts as on, and a missing key defaults to 0, which means
		// off.
		m_usingQuickAnimations = PlayerPrefs.GetInt(QuickAnimationsKey, 0) > 0;
	}

	public static MatchSettingsSingleton Instance {
		get {
			if (ms_instance == null) {
				ms_instance = new MatchSettingsSingleton();
			}
			return ms_instance;
		}
	}
	public bool UsingQuickAnimations {
		get {
			return m_usingQuickAnimations;
		}
		set {
			m_usingQuickAnimations = value;
			PlayerPrefs.SetInt(QuickAnimationsKey, m_usingQuickAnimations ? 1 : 0);
		}
	}
}
