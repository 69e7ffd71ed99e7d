namespace MelriLor.Core
{
    /// <summary>
    /// The game's log, written through the engine's console.
    /// </summary>
    public static class Log
    {
        public static void Debug(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
