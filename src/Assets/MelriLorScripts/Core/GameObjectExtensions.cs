using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// Extension methods for GameObjects that are not about the UI.
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>Puts the object and everything under it on the layer (for the cameras that draw it).</summary>
        public static void SetLayerRecursive(this GameObject gameObject, int layer)
        {
            if (gameObject == null)
            {
                return;
            }

            gameObject.layer = layer;
            Transform transform = gameObject.transform;
            for (int i = 0; i < transform.childCount; i++)
            {
                SetLayerRecursive(transform.GetChild(i).gameObject, layer);
            }
        }
    }
}
