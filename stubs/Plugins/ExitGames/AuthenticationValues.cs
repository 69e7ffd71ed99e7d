// Stand-in for Photon's AuthenticationValues: who a chat client connects as. The in-process chat
// stand-in takes the user id as the sender name of the messages the client publishes.
namespace ExitGames.Client.Photon.Chat
{
    public class AuthenticationValues
    {
        public AuthenticationValues()
        {
        }

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; set; }

        public string AuthGetParameters { get; set; }

        public object AuthPostData { get; set; }

        public string Token { get; set; }

        public override string ToString()
        {
            return string.Format("AuthenticationValues UserId: {0}", UserId);
        }
    }
}
