/*
 * An asset, created from the editor menu, that holds campus upgrade definitions and is saved under
 * the persistent data path. All queries scan the definition list from the base class. GetUpgrade
 * and GetPrestigeRequirementForEffect both start from GetDefinitionsOfType, which returns a new
 * list each time.
 */
using UnityEngine;
using System.Collections.Generic;
using MelriLor;

[CreateAssetMenu(fileName = "CampusUpgradeDatabase", menuName = "College Football/Database/Campus Upgrade Database")]
public class CampusUpgradeDatabase : SerializableDatabase<CampusUpgradeDefinition> {

  public static string StoragePath {
    get { 
      return Application.persistentDataPath + "/" + "CampusUpgradeDatabase.db";
    }
  }

  public override string Path {
    get { 
      return CampusUpgradeDatabase.StoragePath;
    }
  }

  public override string DataKey {
    get { 
      return "campus_upgrade_database";
    }
  }

  /// <summary>
  /// Returns the first definition of the type whose Level matches, in list order. Returns null if
  /// none matches.
  /// </summary>
  public CampusUpgradeDefinition GetUpgrade(CampusUpgradeType type, int level) {

    List<CampusUpgradeDefinition> list = null;
    GetDefinitionsOfType(type, out list);

    for (int i = 0; i < list.Count; i++) {
      if (list[i].Level == level) {
        return list[i];
      }
    }

    return null;
  }

  /// <summary>
  /// Returns the highest PrestigeRequired among definitions of the type whose Effect is at most the
  /// given effect, or 0 if none qualifies. Example: effects 10, 20 and 30 needing prestige 1, 2 and
  /// 3 give 2 for effect 25.
  /// </summary>
  public int GetPrestigeRequirementForEffect(CampusUpgradeType type, int effect) {

    List<CampusUpgradeDefinition> list = null;
    GetDefinitionsOfType(type, out list);

    int biggestPrestige = 0;

    for (int i = 0; i < list.Count; i++) {
      if (effect >= list[i].Effect) {
        if (biggestPrestige < list[i].PrestigeRequired) {
          biggestPrestige = list[i].PrestigeRequired;
        }
      }
    }

    return biggestPrestige;
  }

  /// <summary>
  /// The out list is always a new list. It is empty when no definition has the type.
  /// </summary>
  public void GetDefinitionsOfType(CampusUpgradeType type, out List<CampusUpgradeDefinition> list) {
    list = new List<CampusUpgradeDefinition>();

    for (int i = 0; i < m_definitions.Count; i++) {
      CampusUpgradeDefinition item = m_definitions[i];
      if (item.UpgradeType == type) {
        list.Add(item);
      }
    }

  }

  /// <summary>
  /// Matches on exact equality of PrestigeRequired, not on "up to" this level.
  /// </summary>
  public void GetDefinitionsForPrestigeLevel(int prestigeLevel, out List<CampusUpgradeDefinition> list) {
    list = new List<CampusUpgradeDefinition>();

    for (int i = 0; i < m_definitions.Count; i++) {
      CampusUpgradeDefinition item = m_definitions[i];
      if (item.PrestigeRequired == prestigeLevel) {
        list.Add(item);
      }
    }
  }

}
