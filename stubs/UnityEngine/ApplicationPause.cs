// Stand-in for Unity's Application: the pause notification that the game's storage and store
// catalogue listen to. In the game it came from MelriLor.Core's own Application class, in MelriLor's
// library assembly; here, in one assembly, such a class would clash with this one in every file
// that imports both namespaces, so the event sits on the engine's Application.
using System;

namespace UnityEngine
{
    public static partial class Application
    {
        /// <summary>Raised with true when the app goes to the background or quits, false when it comes back.</summary>
        public static event Action<bool> ApplicationPaused;

        /// <summary>Tells the listeners that the app is pausing (true) or resuming (false).</summary>
        public static void RaiseApplicationPaused(bool paused)
        {
            Action<bool> handlers = ApplicationPaused;
            if (handlers != null)
            {
                handlers(paused);
            }
        }
    }
}
