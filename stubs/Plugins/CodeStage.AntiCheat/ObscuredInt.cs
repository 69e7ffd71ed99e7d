// Stand-in for CodeStage Anti-Cheat Toolkit: the game imports its ObscuredTypes namespace in a few
// files but uses none of its types, so only the obscured int stands here, empty.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>The toolkit's memory-obscured int; the game calls none of its members.</summary>
    public struct ObscuredInt
    {
    }
}
