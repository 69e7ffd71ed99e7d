// Stand-in for PlayMaker (Hutong Games, namespace HutongGames.PlayMaker.Actions): the evolution popup
// imports the actions namespace but calls none of its members. A namespace of a referenced assembly only
// exists through its types, so the SDK's helper class of that namespace stands here, empty.
namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// PlayMaker's helper class for its actions. The game calls none of its members.
    /// </summary>
    public static class ActionHelpers
    {
    }
}
