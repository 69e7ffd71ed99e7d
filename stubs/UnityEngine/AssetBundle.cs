// Stand-in for Unity's AssetBundle. No bundle files exist here: a bundle is a folder of assets
// (absolute, or relative to the Resources root src/Resources/), and its assets load by their
// name (the file name without extension, anywhere in the folder) with Resources' rules: a
// ScriptableObject is its .json file, a TextAsset the file's text, other assets blank placeholders.
// Also Animator.IsInTransition: the stand-in's animator switches states at once (CrossFade plays
// the state directly), so it is never between two states.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        private static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();

        private string m_folder;

        private AssetBundle() { }

        /// <summary>Opens the bundle held in the folder at path; null when there is no such folder.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            string folder = Path.Combine(Resources.RootPath, path);
            if (!Directory.Exists(folder))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }

            var bundle = new AssetBundle { m_folder = Path.GetFullPath(folder) };
            bundle.name = Path.GetFileName(folder.TrimEnd('/', '\\'));
            s_loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundle[] GetAllLoadedAssetBundles()
        {
            return s_loaded.ToArray();
        }

        public bool Contains(string name)
        {
            return FindAsset(name) != null;
        }

        public string[] GetAllAssetNames()
        {
            if (!Directory.Exists(m_folder))
            {
                return new string[0];
            }

            string[] files = Directory.GetFiles(m_folder, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            var names = new string[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                names[i] = Path.GetFileNameWithoutExtension(files[i]).ToLowerInvariant();
            }
            return names;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public Object LoadAsset(string name, Type type)
        {
            string file = FindAsset(name);
            if (file == null)
            {
                return null;
            }
            return Resources.Load(ResourcePath(file), type);
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            T asset = LoadAsset<T>(name);
            return asset != null ? new T[] { asset } : new T[0];
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            var result = new List<T>();
            if (!Directory.Exists(m_folder))
            {
                return result.ToArray();
            }

            string[] files = Directory.GetFiles(m_folder, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                // A ScriptableObject only comes from its data file.
                if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && !file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                T asset = Resources.Load(ResourcePath(file), typeof(T)) as T;
                if (asset != null)
                {
                    result.Add(asset);
                }
            }
            return result.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_loaded.Remove(this);
            m_destroyed = true;
        }

        private string FindAsset(string name)
        {
            if (string.IsNullOrEmpty(name) || m_destroyed || !Directory.Exists(m_folder))
            {
                return null;
            }

            string stem = Path.GetFileNameWithoutExtension(name);
            string[] files = Directory.GetFiles(m_folder, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(file), stem, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
            }
            return null;
        }

        // The path Resources.Load takes: relative to its root when inside it, else absolute, without extension.
        private static string ResourcePath(string file)
        {
            string withoutExtension = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file));
            string root = Path.GetFullPath(Resources.RootPath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (withoutExtension.StartsWith(root, StringComparison.Ordinal))
            {
                withoutExtension = withoutExtension.Substring(root.Length);
            }
            return withoutExtension.Replace('\\', '/');
        }
    }

    public partial class Animator
    {
        /// <summary>States switch at once here, so a layer is never in a transition.</summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }
    }
}
