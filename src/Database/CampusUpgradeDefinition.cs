/*
 * One purchasable campus upgrade level: its type, level, effect, cost and required prestige.
 * Values are read from a data dictionary, and CanPurchase checks them against the current user.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelriLor.FenbeLio;

[System.Serializable]
public class CampusUpgradeDefinition : DatabaseDefinition {

  [SerializeField]
  CampusUpgradeType m_type;
  [SerializeField]
  int m_level;
  [SerializeField]
  int m_effect;
  [SerializeField]
  int m_cost;
  [SerializeField]
  int m_prestigeRequired;

  public CampusUpgradeType UpgradeType {
    get { return m_type; }
  }

  public int Level {
    get { return m_level; }
  }

  public int Effect {
    get { return m_effect; }
  }

  public int Cost {
    get { return m_cost; }
  }

  public int PrestigeRequired {
    get { return m_prestigeRequired; }
  }

  /// <summary>
  /// Takes the provided data dictionary and assigns the relevent values to this instance.
  /// </summary>
  /// <param name="dict">The Dictionary of data</param>
  public override void DeserialiseFromDictionary(IDictionary<string, object> dict) {
    // Extract the values
    Helpers.TryGetNumericValue(dict, "id", -1, out m_id);
    // typeInt is passed both as the fallback and as the output, so a missing "type" key leaves it
    // at 3 before the cast.
    int typeInt = 3;
    Helpers.TryGetNumericValue(dict, "type", typeInt, out typeInt);
    m_type = (CampusUpgradeType)typeInt;
    Helpers.TryGetNumericValue(dict, "level", 0, out m_level);
    Helpers.TryGetNumericValue(dict, "effect", -1, out m_effect);
    Helpers.TryGetNumericValue(dict, "cost", 0, out m_cost);
    Helpers.TryGetNumericValue(dict, "prestige_required", -1, out m_prestigeRequired);
  }

  /// <summary>
  /// Both checks are inclusive: a wallet exactly equal to Cost and a prestige equal to
  /// PrestigeRequired both pass. Nothing is spent here.
  /// </summary>
  public bool CanPurchase() {
    return AppManager.User.Wallet.SoftCurrency >= Cost && AppManager.User.PrestigeLevel >= PrestigeRequired;
  }


}
