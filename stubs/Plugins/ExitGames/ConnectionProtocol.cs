// Stand-in for Photon's ExitGames.Client.Photon.ConnectionProtocol: the transport a Photon client asks for.
// The in-process chat stand-in needs no transport, so the value is only kept.
namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte
    {
        Udp = 0,
        Tcp = 1,
        WebSocket = 4,
        WebSocketSecure = 5
    }
}
