// Stand-in for DOTween (Demigiant, namespace DG.Tweening): the game imports DG.Tweening in a few UI
// scripts but calls none of its members. A namespace of a referenced assembly only exists through its
// types, so the SDK's entry class stands here, empty.
namespace DG.Tweening
{
    /// <summary>
    /// DOTween's entry class. The game calls none of its members.
    /// </summary>
    public static class DOTween
    {
    }
}
