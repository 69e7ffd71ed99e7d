// Stand-in for Photon's ExitGames.Client.Photon.DebugLevel: how important a line is that a Photon client
// reports through its listener's DebugReturn.
namespace ExitGames.Client.Photon
{
    public enum DebugLevel : byte
    {
        OFF = 0,
        ERROR = 1,
        WARNING = 2,
        INFO = 3,
        ALL = 5
    }
}
