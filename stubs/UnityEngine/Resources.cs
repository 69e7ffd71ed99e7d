// Stand-in for Unity's Resources and JsonUtility, and the asset types. Assets are files under
// src/Resources/ (UNITY_RESOURCES_PATH overrides the folder): a ScriptableObject is <path>.json filled
// in with JsonUtility's rules, a TextAsset is the file's text. No art exists, so a prefab, sprite,
// texture, material or clip is a blank placeholder named after its path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Resources
    {
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        private static string s_root;

        /// <summary>The folder that holds the assets.</summary>
        public static string RootPath
        {
            get
            {
                if (s_root != null) return s_root;
                s_root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                if (s_root == null)
                {
                    foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    {
                        for (var dir = new DirectoryInfo(start); dir != null && s_root == null; dir = dir.Parent)
                        {
                            string candidate = Path.Combine(dir.FullName, "src", "Resources");
                            if (Directory.Exists(candidate)) s_root = candidate;
                        }
                        if (s_root != null) break;
                    }
                }
                return s_root ?? Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
            }
            set { s_root = value; s_cache.Clear(); }
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(RootPath, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(full);
            foreach (var f in Directory.GetFiles(dir, stem + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) == stem) return f;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string key = systemTypeInstance.FullName + ":" + path;
            Object cached;
            if (s_cache.TryGetValue(key, out cached) && cached) return cached;
            Object asset = Create(path, systemTypeInstance);
            if (asset != null) s_cache[key] = asset;
            return asset;
        }

        private static Object Create(string path, Type type)
        {
            string file = FindFile(path);
            string name = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (file == null || type.IsAbstract) return null;
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                return so;
            }
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
            {
                if (file == null) return null;
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = new GameObject(name, new SceneManagement.Scene()) { IsPrefabAsset = true };
                if (file != null) BuildPrefab(prefab, file);
                if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform) && !type.IsAbstract)
                {
                    return prefab.GetComponent(type) ?? prefab.AddComponent(type);
                }
                return prefab;
            }
            if (type.IsAbstract) return null;
            var placeholder = (Object)Activator.CreateInstance(type, true);
            placeholder.name = name;
            return placeholder;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            var result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var list = new List<Object>();
            string dir = Path.Combine(RootPath, path);
            if (!Directory.Exists(dir)) return list.ToArray();
            var files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var f in files)
            {
                var asset = Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'), systemTypeInstance);
                if (asset != null) list.Add(asset);
            }
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { asset = Load(path, type) };
            request.isDone = true;
            return request;
        }

        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public partial class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? string.Empty); }

        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }

        public byte[] bytes { get { return m_bytes; } }

        public override string ToString() { return text; }
    }

    /// <summary>JsonUtility's rules: public and [SerializeField] fields, [Serializable] nested types, arrays and lists.</summary>
    public static partial class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            using (var doc = JsonDocument.Parse(json))
            {
                return Read(doc.RootElement, type, null);
            }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using (var doc = JsonDocument.Parse(json))
            {
                ReadFields(doc.RootElement, objectToOverwrite);
            }
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    WriteObject(w, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            if (type.Assembly == typeof(Object).Assembly && type.IsValueType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) yield return f;
                yield break;
            }
            foreach (var f in Object.SerializedFields(type)) yield return f;
        }

        private static string FieldName(FieldInfo f)
        {
            // Rect keeps its state in m_XMin.. but is written as x, y, width, height.
            switch (f.Name)
            {
                case "m_XMin": return "x";
                case "m_YMin": return "y";
                case "m_Width": return "width";
                case "m_Height": return "height";
                default: return f.Name;
            }
        }

        private static void ReadFields(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            foreach (var f in Fields(target.GetType()))
            {
                JsonElement v;
                if (!e.TryGetProperty(FieldName(f), out v)) continue;
                f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
            }
        }

        private static object Read(JsonElement e, Type type, object existing)
        {
            if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0);
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String) return Enum.Parse(type, e.GetString(), true);
                return Enum.ToObject(type, e.GetInt64());
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                double d = e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble();
                return Convert.ChangeType(d, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                var elementType = type.GetElementType();
                if (e.ValueKind != JsonValueKind.Array) return Array.CreateInstance(elementType, 0);
                var array = Array.CreateInstance(elementType, e.GetArrayLength());
                int i = 0;
                foreach (var item in e.EnumerateArray()) array.SetValue(Read(item, elementType, null), i++);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                if (e.ValueKind == JsonValueKind.Array)
                {
                    foreach (var item in e.EnumerateArray()) list.Add(Read(item, elementType, null));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // Data files name another asset by its Resources path.
                return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), type) : existing;
            }
            object target = existing;
            if (target == null || type.IsValueType)
            {
                target = type.IsValueType ? (existing ?? Activator.CreateInstance(type))
                    : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? Activator.CreateInstance(type, true)
                        : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
            ReadFields(e, target);
            return target;
        }

        private static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                w.WritePropertyName(FieldName(f));
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, object value, Type type)
        {
            if (value == null)
            {
                if (type == typeof(string)) w.WriteStringValue(string.Empty);
                else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))) { w.WriteStartArray(); w.WriteEndArray(); }
                else if (typeof(Object).IsAssignableFrom(type)) { w.WriteStartObject(); w.WriteNumber("instanceID", 0); w.WriteEndObject(); }
                else w.WriteNullValue();
                return;
            }
            if (value is string) { w.WriteStringValue((string)value); return; }
            if (value is bool) { w.WriteBooleanValue((bool)value); return; }
            if (value is Enum) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
            if (value is float) { w.WriteNumberValue((float)value); return; }
            if (value is double) { w.WriteNumberValue((double)value); return; }
            if (type.IsPrimitive || value is decimal) { w.WriteNumberValue(Convert.ToDecimal(value, CultureInfo.InvariantCulture)); return; }
            if (value is Object) { w.WriteStartObject(); w.WriteNumber("instanceID", ((Object)value).GetInstanceID()); w.WriteEndObject(); return; }
            if (value is IList)
            {
                Type elementType = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                w.WriteStartArray();
                foreach (var item in (IList)value) WriteValue(w, item, item != null ? item.GetType() : elementType);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, value);
        }
    }
}
