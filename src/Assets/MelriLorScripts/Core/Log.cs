namespace MelriLor.Core
{
    /// <summary>
    /// The game's log, written through the engine's console. Each level takes a message, or a
    /// format string and its arguments.
    /// </summary>
    public static class Log
    {
        public static void Debug(string message, params object[] args)
        {
            UnityEngine.Debug.Log(Format(message, args));
        }

        public static void Info(string message, params object[] args)
        {
            UnityEngine.Debug.Log(Format(message, args));
        }

        public static void Warning(string message, params object[] args)
        {
            UnityEngine.Debug.LogWarning(Format(message, args));
        }

        public static void Error(string message, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(message, args));
        }

        // A message with no arguments is printed as it stands, so braces inside it are kept
        private static string Format(string message, object[] args)
        {
            if (message == null)
            {
                return string.Empty;
            }

            if (args == null || args.Length == 0)
            {
                return message;
            }

            try
            {
                return string.Format(message, args);
            }
            catch (System.FormatException)
            {
                return message + " " + string.Join(", ", args);
            }
        }
    }
}
