using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// Hands out the game's configuration assets: a config of type T is the ScriptableObject at
    /// Resources/Config/&lt;T's name&gt;, loaded once.
    /// </summary>
    public class ConfigManager
    {
        public const string ConfigFolder = "Config/";

        private static ConfigManager s_instance;

        private readonly Dictionary<Type, ScriptableObject> m_configs = new Dictionary<Type, ScriptableObject>();

        public static ConfigManager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new ConfigManager();
                }
                return s_instance;
            }
        }

        /// <summary>The config of type T; null (with an error logged) when the game ships none.</summary>
        public T GetConfig<T>() where T : ScriptableObject
        {
            ScriptableObject config;
            if (m_configs.TryGetValue(typeof(T), out config) && config != null)
            {
                return (T)config;
            }

            T loaded = Resources.Load<T>(ConfigFolder + typeof(T).Name);
            if (loaded == null)
            {
                Log.Error("ConfigManager: no config {0} at Resources/{1}{0}", typeof(T).Name, ConfigFolder);
                return null;
            }

            m_configs[typeof(T)] = loaded;
            return loaded;
        }
    }
}
