/*
 * Asset holding the chat app ID, app version and history length settings.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "College Football/Resources/Config/Chat Config")]
public class ChatConfig : ScriptableObject
{
    public string AppID;

    public string AppVersion;

    public int HistoryLength;
}
