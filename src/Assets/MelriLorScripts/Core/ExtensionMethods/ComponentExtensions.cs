using UnityEngine;

namespace MelriLor.Core.ExtensionMethods
{
    /// <summary>
    /// Extension methods for finding components.
    /// </summary>
    public static class ComponentExtensions
    {
        /// <summary>The object's component of type T, added when it has none.</summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }
    }
}
