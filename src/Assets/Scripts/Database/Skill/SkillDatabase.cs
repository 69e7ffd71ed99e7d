/*
 * Asset that holds athlete skills and can be created from the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SkillDatabase", menuName = "College Football/Database/Skill Database")]
public class SkillDatabase : Database<AthleteSkill>
{
}
