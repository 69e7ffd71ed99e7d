// Stand-in for FullSerializer (Jacob Dufault's JSON serializer for Unity): the game imports its
// namespace in a few files but calls none of it, so only its entry class stands here, empty.
namespace FullSerializer
{
    /// <summary>FullSerializer's serializer; the game calls none of its members.</summary>
    public class fsSerializer
    {
    }
}
