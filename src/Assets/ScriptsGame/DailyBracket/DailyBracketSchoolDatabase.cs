using UnityEngine;


// Database for the schools for the daily brackets
[CreateAssetMenu(fileName = "DailyBracketSchoolDatabase", menuName = "College Football/Resources/Daily Bracket School Database")]
public class DailyBracketSchoolDatabase : Database<DailyBracketSchoolDefinition>
{

}
