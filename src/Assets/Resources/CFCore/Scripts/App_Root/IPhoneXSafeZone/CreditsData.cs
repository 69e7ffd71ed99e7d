/*
 * Asset holding one prefab per kind of credits entry; the credits text itself is read from the
 * language database each time Credits is accessed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CreditsData", menuName = "College Football/Resources/Credits Data")]
public class CreditsData : ScriptableObject
{
    public string Credits { get { return AppManager.DatabaseManager.LanguageDatabase.Credits.text; } }
    public GameObject IntroEntry;
    public GameObject VersionEntry;
    public GameObject TitleEntry;
    public GameObject NameEntry;
    public GameObject SeperatorEntry;

}
