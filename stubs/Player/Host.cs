// Stand-in for the Unity player's host side: it loads the boot scene with the game's AppManager, adds
// objects as a scene file would (serialized references get blank child objects, as a prefab's would, and
// asset references blank assets, since no art exists),
// and carries out the commands frames, wait, add, list, call, set, show and quit. What add, list and set put
// in comes in before the next frame, as a scene file's objects and values do: the objects that add put in wake
// together, with those values, at the next other command, and set finds them before other objects of their type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public class Host
    {
        private const int FillDepth = 4;

        private readonly TextWriter m_out;

        // The AppManager that the boot put in, which runs the coroutines of plain objects (a request)
        private MonoBehaviour m_app;

        // What the lines since the last other command added: it wakes with the values that the lines set, as a scene's objects do
        private readonly List<GameObject> m_added = new List<GameObject>();

        public Host(TextWriter output)
        {
            m_out = output;
        }

        /// <summary>Points the setting ServerURL of the game's ConnectionConfig assets at another local server.</summary>
        public static void PointAtServer(string url)
        {
            Assembly.Load("Assembly-CSharp");
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var type in SafeTypes(assembly).Where(t => t.Name == "ConnectionConfig" && typeof(ScriptableObject).IsAssignableFrom(t)))
                {
                    var config = Resources.Load("ConnectionConfig", type);
                    var field = type.GetField("ServerURL");
                    if (config != null && field != null) field.SetValue(config, url);
                }
            }
        }

        /// <summary>What the player does at launch: the boot scene AppStart, holding the AppManager.</summary>
        public Component Boot()
        {
            SceneManager.LoadScene("AppStart");
            Type appManager = FindType("AppManager");
            if (appManager == null)
            {
                m_out.WriteLine("Player: no AppManager in the game's assembly");
                return null;
            }
            m_app = (MonoBehaviour)Add(appManager);
            return m_app;
        }

        /// <summary>Carries out one command; false once the command is quit.</summary>
        public bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            m_out.WriteLine("> " + line);
            string[] parts = line.Split(new[] { ' ' }, 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            string[] words = rest.Split(' ');
            // add, list and set lay out what the next other command (and frame) finds awake
            bool layout = parts[0] == "add" || parts[0] == "list" || parts[0] == "set";
            try
            {
                if (!layout) Wake();
                switch (parts[0])
                {
                    case "quit":
                        return false;
                    case "frames":
                        for (int i = 0; i < int.Parse(rest, CultureInfo.InvariantCulture); i++) EngineLoop.Step();
                        break;
                    case "wait":
                        EngineLoop.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                        break;
                    case "add":
                        if (words.Length == 3 && words[1] == "on") AddBeside(RequireType(words[0]), RequireType(words[2]));
                        else m_added.Add(Put(RequireType(rest)).gameObject);
                        break;
                    case "list":
                        List(words[0], int.Parse(words[1], CultureInfo.InvariantCulture));
                        break;
                    case "call":
                        Call(rest);
                        break;
                    case "set":
                        Set(rest);
                        break;
                    case "show":
                        Show(rest);
                        break;
                    default:
                        m_out.WriteLine("Player: unknown command " + parts[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                m_out.WriteLine("Player: " + e.GetType().Name + ": " + e.Message);
            }
            if (!layout) EngineLoop.Step();
            return true;
        }

        #region Types and instances

        public static Type FindType(string name)
        {
            // The game's assembly is loaded on first use, as the player loads its scripts
            Assembly.Load("Assembly-CSharp");
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1))
            {
                Type t = assembly.GetType(name, false);
                if (t != null) return t;
                foreach (var candidate in SafeTypes(assembly))
                {
                    if (candidate.Name == name || candidate.FullName == name) return candidate;
                }
            }
            return null;
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static Type RequireType(string name)
        {
            Type t = FindType(name);
            if (t == null) throw new ArgumentException("no type " + name);
            return t;
        }

        private object Instance(Type type)
        {
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type)) return null;
            // A button may be bound to an object that is not active yet (a hidden menu)
            var found = Added(type) ?? UnityEngine.Object.FindObjectOfType(type) ?? (typeof(Component).IsAssignableFrom(type) ? Live(type).FirstOrDefault() : null);
            if (found == null) throw new ArgumentException("no live " + type.Name);
            return found;
        }

        // What the lines since the last other command added, not awake yet: the last such object of the type, else a child of one
        private Component Added(Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type)) return null;
            List<GameObject> added = Enumerable.Reverse(m_added).ToList();
            return added.Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null)
                ?? added.Select(go => go.GetComponentInChildren(type, true)).FirstOrDefault(c => c != null);
        }

        /// <summary>Splits "Type.member.member" at the longest type name that exists.</summary>
        private static void SplitPath(string path, out Type type, out string[] members)
        {
            string[] parts = path.Split('.');
            for (int n = parts.Length - 1; n >= 1; n--)
            {
                type = FindType(string.Join(".", parts.Take(n)));
                if (type != null)
                {
                    members = parts.Skip(n).ToArray();
                    return;
                }
            }
            throw new ArgumentException("no type in " + path);
        }

        #endregion

        #region add

        /// <summary>Adds a GameObject with the component to the active scene, its references filled as a prefab's.</summary>
        public Component Add(Type type)
        {
            Component component = Put(type);
            component.gameObject.SetActive(true);
            return component;
        }

        // The object, filled and not awake yet
        private Component Put(Type type)
        {
            var go = new GameObject(type.Name);
            go.SetActive(false);
            if (IsUi(type)) go.AddComponent<RectTransform>();
            Component component = go.AddComponent(type);
            Fill(go, 0);
            return component;
        }

        /// <summary>The objects that the lines added wake together, as a loaded scene's do.</summary>
        public void Wake()
        {
            foreach (var go in m_added.ToArray()) go.SetActive(true);
            m_added.Clear();
        }

        /// <summary>Adds the component beside every object of the other type, active or not, as the prefab holds it there.</summary>
        public void AddBeside(Type type, Type holderType)
        {
            foreach (Component holder in Live(holderType))
            {
                if (holder.GetComponent(type) == null) EngineLoop.AddFilled(holder.gameObject, type, added => FillFields(added, holder.gameObject, string.Empty, 0, 0));
            }
        }

        /// <summary>Gives every object of the type, active or not, that many entries in the list at the path, blank ones as a prefab's list holds.</summary>
        public void List(string path, int size)
        {
            SplitPath(path, out Type type, out string[] members);
            foreach (Component live in Live(type))
            {
                object parent;
                object holder = Walk(live, members, out parent);
                var field = (FieldInfo)FindMember(holder.GetType(), members[members.Length - 1]);
                GameObject go = holder is Component ? ((Component)holder).gameObject : live.gameObject;
                Type element = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType.GetGenericArguments()[0];
                IList list = field.FieldType.IsArray ? Array.CreateInstance(element, size) : (IList)Activator.CreateInstance(field.FieldType);
                for (int i = 0; i < size; i++)
                {
                    object entry;
                    if (typeof(UnityEngine.Object).IsAssignableFrom(element)) entry = Blank(element, field.Name + i, go, 0);
                    else
                    {
                        entry = Activator.CreateInstance(element);
                        if (IsSerializableData(element)) FillFields(entry, go, field.Name + i + ".", 0, 1);
                    }
                    if (list.IsFixedSize) list[i] = entry;
                    else list.Add(entry);
                }
                field.SetValue(holder, list);
                PutBack(parent, members, holder);
            }
        }

        private static List<Component> Live(Type type)
        {
            var result = new List<Component>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects()) result.AddRange(root.GetComponentsInChildren(type, true));
            }
            return result;
        }

        private static bool IsUi(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 == typeof(RectTransform) || req.m_Type1 == typeof(RectTransform)) return true;
            }
            return typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
            }
        }

        private static bool IsSerializableData(Type t)
        {
            return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsArray && t.Assembly != typeof(GameObject).Assembly
                && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(t);
        }

        private static void Fill(GameObject go, int depth)
        {
            if (depth >= FillDepth) return;
            foreach (var component in go.GetComponents<Component>())
            {
                if (component is Transform) continue;
                FillFields(component, go, string.Empty, depth, 0);
            }
        }

        // Fills the references of a component, and of the serializable data it holds, as a prefab's would be
        private static void FillFields(object holder, GameObject go, string prefix, int depth, int nesting)
        {
            foreach (var field in SerializedFields(holder.GetType()))
            {
                Type t = field.FieldType;
                if (IsSerializableData(t))
                {
                    object data = field.GetValue(holder);
                    if (data == null || nesting >= 3) continue;
                    FillFields(data, go, prefix + field.Name + ".", depth, nesting + 1);
                    if (t.IsValueType) field.SetValue(holder, data);
                    continue;
                }
                if (t.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType()) && !t.GetElementType().IsAbstract && field.GetValue(holder) != null)
                {
                    // A list that the code sizes: the prefab's entries
                    var array = (Array)field.GetValue(holder);
                    for (int i = 0; i < array.Length; i++)
                    {
                        if (!(array.GetValue(i) as UnityEngine.Object)) array.SetValue(Blank(t.GetElementType(), prefix + field.Name + i, go, depth), i);
                    }
                    continue;
                }
                if (!typeof(UnityEngine.Object).IsAssignableFrom(t)) continue;
                if (field.GetValue(holder) as UnityEngine.Object) continue;
                if (t.IsAbstract && t != typeof(Transform)) continue;
                field.SetValue(holder, Blank(t, t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) ? prefix + field.Name : field.Name, go, depth));
            }
        }

        // A blank object for a reference: an asset the prefab points at (no art exists, so a blank one named after
        // the field), or a child object holding the component
        private static UnityEngine.Object Blank(Type t, string name, GameObject go, int depth)
        {
            if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
            {
                var asset = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (UnityEngine.Object)Activator.CreateInstance(t, true);
                asset.name = name;
                // A data asset's own references (the prefabs it names) are blank children too
                if (asset is ScriptableObject) FillFields(asset, go, name + ".", depth + 1, 1);
                return asset;
            }
            var child = new GameObject(name);
            if (go.transform is RectTransform || IsUi(t)) child.AddComponent<RectTransform>();
            child.transform.SetParent(go.transform, false);
            child.SetActive(false);
            UnityEngine.Object value;
            if (t == typeof(GameObject)) value = child;
            else if (t == typeof(Transform) || t == typeof(RectTransform)) value = t == typeof(RectTransform) ? child.AddComponent<RectTransform>() ?? child.transform : child.transform;
            else value = child.AddComponent(t);
            Fill(child, depth + 1);
            child.SetActive(true);
            return value;
        }

        #endregion

        #region call and set

        private void Call(string rest)
        {
            string[] words = SplitArgs(rest);
            SplitPath(words[0], out Type type, out string[] members);
            object target = ReadPath(type, members, members.Length - 1);
            string methodName = members[members.Length - 1];
            string[] args = words.Skip(1).ToArray();
            Type targetType = target != null ? target.GetType() : type;
            var methods = targetType.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                .Where(m => m.Name == methodName && !m.ContainsGenericParameters && m.GetParameters().Count(p => !p.IsOptional && !IsParams(p)) <= args.Length && m.GetParameters().Length >= args.Length)
                .ToList();
            if (methods.Count == 0) throw new ArgumentException("no method " + methodName + " with " + args.Length + " arguments on " + targetType.Name);
            MethodInfo method = methods.OrderBy(m => m.GetParameters().Length).First();
            if (!method.IsStatic && target == null)
            {
                // A plain object (a request that a screen sends) is made new, as the screen makes it
                target = typeof(UnityEngine.Object).IsAssignableFrom(type) ? Instance(type) : Activator.CreateInstance(type);
            }
            ParameterInfo[] ps = method.GetParameters();
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : IsParams(ps[i]) ? Array.CreateInstance(ps[i].ParameterType.GetElementType(), 0) : ps[i].DefaultValue;
            }
            object result = method.Invoke(target, values);
            if (result is IEnumerator) (target as MonoBehaviour ?? m_app).StartCoroutine((IEnumerator)result);
            else if (method.ReturnType != typeof(void)) m_out.WriteLine("= " + Describe(result));
        }

        private void Set(string rest)
        {
            string[] words = rest.Split(new[] { ' ' }, 2);
            SplitPath(words[0], out Type type, out string[] members);
            object parent;
            object target = Walk(Instance(type), members, out parent);
            SetMember(target, members[members.Length - 1], words.Length > 1 ? words[1] : string.Empty);
            PutBack(parent, members, target);
        }

        /// <summary>Follows the first count members of a path from its type (null for none).</summary>
        private object ReadPath(Type type, string[] members, int count)
        {
            object target = null;
            for (int i = 0; i < count; i++)
            {
                if (target == null)
                {
                    // A static member is read on its type, an instance member on the live object
                    MemberInfo first = FindMember(type, members[i]);
                    bool isStatic = first is FieldInfo ? ((FieldInfo)first).IsStatic : ((PropertyInfo)first).GetGetMethod(true).IsStatic;
                    target = isStatic ? ReadValue(first, null) : GetMember(Instance(type), members[i]);
                    if (target == null) throw new ArgumentException(members[i] + " is null");
                }
                else target = GetMember(target, members[i]);
            }
            return target;
        }

        /// <summary>Follows the path's members but the last from the object; parent is the one before the result.</summary>
        private static object Walk(object target, string[] members, out object parent)
        {
            parent = null;
            for (int i = 0; i < members.Length - 1; i++)
            {
                parent = target;
                target = GetMember(target, members[i]);
            }
            return target;
        }

        /// <summary>A struct entry of a list is a copy: once changed, it goes back into its list.</summary>
        private static void PutBack(object parent, string[] members, object entry)
        {
            if (entry.GetType().IsValueType && parent is IList) ((IList)parent)[int.Parse(members[members.Length - 2])] = entry;
        }

        private static string[] SplitArgs(string text)
        {
            var result = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                if (text[i] == ' ') { i++; continue; }
                if (text[i] == '"')
                {
                    int end = text.IndexOf('"', i + 1);
                    if (end < 0) end = text.Length;
                    result.Add(text.Substring(i + 1, end - i - 1));
                    i = end + 1;
                }
                else
                {
                    int end = text.IndexOf(' ', i);
                    if (end < 0) end = text.Length;
                    result.Add(text.Substring(i, end - i));
                    i = end;
                }
            }
            return result.ToArray();
        }

        private static MemberInfo FindMember(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (p != null) return p;
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new ArgumentException("no member " + name + " on " + type.Name);
        }

        private static object GetMember(object target, string name)
        {
            int index;
            if (target is IList && int.TryParse(name, out index)) return ((IList)target)[index];
            object value = ReadValue(FindMember(target.GetType(), name), target);
            if (value == null) throw new ArgumentException(name + " is null");
            return value;
        }

        private static object ReadValue(MemberInfo member, object target)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).GetValue(target) : ((FieldInfo)member).GetValue(target);
        }

        private void SetMember(object target, string name, string text)
        {
            var m = FindMember(target.GetType(), name);
            if (m is PropertyInfo) ((PropertyInfo)m).SetValue(target, Convert(text, ((PropertyInfo)m).PropertyType));
            else ((FieldInfo)m).SetValue(target, Convert(text, ((FieldInfo)m).FieldType));
        }

        private object Convert(string text, Type type)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(Type)) return RequireType(text);
            if (type == typeof(object))
            {
                // An argument of no set type (a request's): a whole number, a number, true or false, or the text
                int whole;
                float number;
                bool flag;
                if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole)) return whole;
                if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return number;
                if (bool.TryParse(text, out flag)) return flag;
                return text;
            }
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(long)) return long.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(double)) return double.Parse(text, CultureInfo.InvariantCulture);
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                // An object named by its component's type; a field of another type takes its object, or that object's component
                Type named = text == "null" ? null : RequireType(text);
                UnityEngine.Object found = named == null ? null : Added(named) ?? UnityEngine.Object.FindObjectOfType(named);
                if (!(found is Component) || type.IsInstanceOfType(found)) return found;
                return type == typeof(GameObject) ? (UnityEngine.Object)((Component)found).gameObject : ((Component)found).GetComponent(type);
            }
            if (type.IsArray)
            {
                // A list's entries are split by ';'
                string[] items = text.Length == 0 ? new string[0] : text.Split(';');
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Convert(items[i], type.GetElementType()), i);
                return array;
            }
            if (type.IsValueType && !type.IsPrimitive && type != typeof(decimal))
            {
                // A struct: "1,0,0,1" fills its fields in order (Vector2, Vector3, Color); "member:value/member:value" names its members (Touch)
                object value = Activator.CreateInstance(type);
                if (text.Contains(":"))
                {
                    foreach (string[] pair in text.Split('/').Select(p => p.Split(':'))) SetMember(value, pair[0], pair[1]);
                }
                else
                {
                    FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
                    string[] items = text.Split(',');
                    for (int i = 0; i < items.Length; i++) fields[i].SetValue(value, Convert(items[i], fields[i].FieldType));
                }
                return value;
            }
            if (type.IsClass)
            {
                // An object that the program holds (a rival found for a match) is named by its path, as the screen that passes it holds it
                SplitPath(text, out Type owner, out string[] members);
                return ReadPath(owner, members, members.Length);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static bool IsParams(ParameterInfo parameter)
        {
            return parameter.IsDefined(typeof(ParamArrayAttribute), false);
        }

        private static string Describe(object value)
        {
            if (value == null) return "null";
            if (value is string) return "\"" + value + "\"";
            if (value is IEnumerable && !(value is string))
            {
                return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Describe)) + "]";
            }
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #endregion

        #region show

        private void Show(string typeName)
        {
            var target = Instance(RequireType(typeName));
            GameObject go = target is Component ? ((Component)target).gameObject : (GameObject)target;
            Print(go.transform, 0);
        }

        private void Print(Transform t, int depth)
        {
            if (!t.gameObject.activeSelf) return;
            string indent = new string(' ', depth * 2);
            var details = new List<string>();
            foreach (var c in t.GetComponents<Component>())
            {
                if (c is Text) details.Add("Text \"" + ((Text)c).text + "\"");
                else if (c is Image) details.Add("Image " + (((Image)c).sprite != null ? ((Image)c).sprite.name : "-") + (((Image)c).type == Image.Type.Filled ? " fill=" + ((Image)c).fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : ""));
                else if (c is Toggle) details.Add("Toggle " + (((Toggle)c).isOn ? "on" : "off"));
                else if (c is Slider) details.Add("Slider " + ((Slider)c).value.ToString("0.##", CultureInfo.InvariantCulture));
                else if (c is InputField) details.Add("InputField \"" + ((InputField)c).text + "\"");
                else if (c is Button) details.Add("Button" + (((Button)c).interactable ? "" : " (disabled)"));
            }
            m_out.WriteLine(indent + t.name + (details.Count > 0 ? ": " + string.Join(", ", details) : ""));
            foreach (Transform child in t) Print(child, depth + 1);
        }

        #endregion
    }
}
