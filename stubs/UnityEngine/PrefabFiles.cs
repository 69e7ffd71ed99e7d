// Stand-in for Unity's prefab assets whose objects the game's code looks inside (the athlete model), and for
// the renderers' material property blocks. No art exists, so such a prefab is described by a text file,
// <path>.prefab under src/Resources, with lines "Child/Path: Component, Component {json}, ..." ("." is the
// prefab's root). A component's settings are JSON in JsonUtility's rules, and a reference that stays empty
// points at the child named after the field, as the prefab's references would. Meshes, materials and clips
// stay blank. A renderer keeps its own copy of a property block's values, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static partial class Resources
    {
        private static readonly Regex s_prefabComponent = new Regex(@"([\w\.]+)\s*(\{[^}]*\})?");

        /// <summary>Puts the objects and components that the prefab's file names into the blank prefab.</summary>
        private static void BuildPrefab(GameObject prefab, string file)
        {
            if (!file.EndsWith(".prefab", StringComparison.Ordinal))
            {
                return;
            }

            var components = new List<Component>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                int colon = line.IndexOf(':');
                if (line.Length == 0 || line.StartsWith("#") || colon < 0)
                {
                    continue;
                }

                GameObject target = PrefabObject(prefab, line.Substring(0, colon).Trim());
                foreach (Match match in s_prefabComponent.Matches(line.Substring(colon + 1)))
                {
                    string typeName = match.Groups[1].Value;
                    Type type = Type.GetType("UnityEngine." + typeName) ?? FindGameType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        throw new InvalidDataException(file + ": no component " + typeName);
                    }
                    Component component = target.GetComponent(type) ?? target.AddComponent(type);
                    if (match.Groups[2].Success)
                    {
                        JsonUtility.FromJsonOverwrite(match.Groups[2].Value, component);
                    }
                    components.Add(component);
                }
            }

            foreach (Component component in components)
            {
                foreach (FieldInfo field in Object.SerializedFields(component.GetType()))
                {
                    Type t = field.FieldType;
                    if ((t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t)) || field.GetValue(component) as Object)
                    {
                        continue;
                    }
                    Transform child = FindInPrefab(prefab.transform, field.Name);
                    if (child != null)
                    {
                        field.SetValue(component, t == typeof(GameObject) ? (object)child.gameObject : t == typeof(Transform) ? child : (object)child.GetComponent(t));
                    }
                }
            }
        }

        // The object at the path under the prefab's root, made on first mention
        private static GameObject PrefabObject(GameObject prefab, string path)
        {
            Transform current = prefab.transform;
            if (path == ".")
            {
                return prefab;
            }
            foreach (string name in path.Split('/'))
            {
                Transform next = current.Find(name);
                if (next == null)
                {
                    var child = new GameObject(name, new SceneManagement.Scene());
                    child.transform.SetParent(current, false);
                    next = child.transform;
                }
                current = next;
            }
            return current.gameObject;
        }

        private static Transform FindInPrefab(Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                if (child.name == name)
                {
                    return child;
                }
                Transform found = FindInPrefab(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static Type FindGameType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name, false);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }
}

namespace UnityEngine
{
    public sealed partial class MaterialPropertyBlock
    {
        /// <summary>A block holding the same values (a renderer keeps its own, as in Unity).</summary>
        internal MaterialPropertyBlock Copy()
        {
            var copy = new MaterialPropertyBlock();
            CopyTo(copy);
            return copy;
        }

        internal void CopyTo(MaterialPropertyBlock dest)
        {
            foreach (KeyValuePair<string, object> property in m_properties)
            {
                dest.m_properties[property.Key] = property.Value;
            }
        }
    }
}
