/*
 * Declares an asset that can be created from the editor menu and stores AthleteAppearance entries,
 * with no behavior of its own.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AthleteAppearanceDatabase", menuName = "College Football/Resources/Athlete Appearance Database")]
public class AthleteAppearanceDatabase : Database<AthleteAppearance>
{
}
