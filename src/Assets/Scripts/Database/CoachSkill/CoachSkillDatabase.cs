/*
 * Asset that holds coach skills and can be created from the editor's asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CoachSkillDatabase", menuName = "College Football/Database/Coach Skill Database")]
public class CoachSkillDatabase : Database<CoachSkill>
{
}
