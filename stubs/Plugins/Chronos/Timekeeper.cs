// Stand-in for Chronos (Ludiq's time-control plugin for Unity): the game imports its namespace
// (Database.cs, DailyGift.cs, DailyGiftManager.cs) but calls none of its members, so only the
// plugin's scene component stands here. Without a Timekeeper in the scene, every clock runs at
// the engine's own time scale, which is what the game sees.
using UnityEngine;

namespace Chronos
{
    public class Timekeeper : MonoBehaviour
    {
    }
}
