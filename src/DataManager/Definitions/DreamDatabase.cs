/*
 * Asset-menu database of AthleteDream entries that adds nothing to its generic base.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DreamDatabase", menuName = "College Football/Database/Dream Database")]
public class DreamDatabase : Database<AthleteDream>
{

}
