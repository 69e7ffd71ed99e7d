using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// A component of which the app has one: Singleton&lt;T&gt;.Instance is the one in the scene, or a new
    /// one on its own object that lives across scene loads. A class may also derive from Singleton of itself.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_instance;

        public static T Instance
        {
            get { return GetOrCreateInstance(true); }
        }

        /// <summary>
        /// The one in the scene, or a new one on its own object, which lives across scene loads when
        /// keepAcrossScenes is set.
        /// </summary>
        protected static T GetOrCreateInstance(bool keepAcrossScenes)
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
            }

            if (s_instance == null)
            {
                GameObject holder = new GameObject(typeof(T).Name);
                if (keepAcrossScenes)
                {
                    DontDestroyOnLoad(holder);
                }
                s_instance = holder.AddComponent<T>();
            }

            return s_instance;
        }

        protected virtual void Awake()
        {
            if (s_instance == null)
            {
                s_instance = this as T;
            }
        }

        protected virtual void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
