// Stand-in for Unity's GameObject: components, activation (Awake/OnEnable/OnDisable as in Unity),
// the GetComponent family, SendMessage, tags and scenes.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed partial class GameObject : Object
    {
        private readonly List<Component> m_components = new List<Component>();
        private bool m_activeSelf = true;
        private Scene m_scene;

        internal bool IsPrefabAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, SceneManager.GetActiveScene()) { }

        public GameObject(string name, params Type[] components) : this(name, SceneManager.GetActiveScene())
        {
            foreach (var type in components) AddComponent(type);
        }

        internal GameObject(string name, Scene scene)
        {
            this.name = name;
            m_components.Add(new Transform { m_gameObject = this });
            m_scene = scene;
            if (scene.IsValid()) scene.Roots.Add(this);
        }

        internal List<Component> ComponentList { get { return m_components; } }

        public Transform transform { get { return (Transform)m_components[0]; } }

        public GameObject gameObject { get { return this; } }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public Scene scene { get { return transform.root.gameObject.m_scene; } }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || IsPrefabAsset) return false;
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.m_activeSelf || t.gameObject.IsPrefabAsset) return false;
                }
                return true;
            }
        }

        public bool CompareTag(string otherTag) { return tag == otherTag; }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive && !isActive) EngineLoop.Deactivate(this);
            else if (!wasActive && isActive) EngineLoop.Activate(this);
        }

        internal void MoveToScene(Scene target)
        {
            if (m_scene.IsValid()) m_scene.Roots.Remove(this);
            m_scene = target;
            if (target.IsValid() && transform.parent == null && !target.Roots.Contains(this)) target.Roots.Add(this);
        }

        internal void ActivateAfterLoad()
        {
            if (activeInHierarchy) EngineLoop.Activate(this);
        }

        #region Components

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Components that the host adds as a prefab holds them: their Awake waits until their references are filled
        internal static List<Component> s_waitingForFill;

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                {
                    var rt = new RectTransform { m_gameObject = this };
                    rt.TakeOver(transform);
                    m_components[0] = rt;
                    return rt;
                }
                return null;
            }

            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null && !t.IsAbstract) AddComponent(t);
                }
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            component.m_gameObject = this;
            FillSerializedDefaults(component, 0);
            m_components.Add(component);
            if (s_waitingForFill != null) s_waitingForFill.Add(component);
            else if (activeInHierarchy) EngineLoop.Awaken(component);
            return component;
        }

        /// <summary>As Unity's serializer does: null strings, arrays, lists and serializable classes get empty values.</summary>
        internal static void FillSerializedDefaults(object target, int depth)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string)) value = string.Empty;
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                    && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = Activator.CreateInstance(t, true);
                    FillSerializedDefaults(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        internal Component AddClonedComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            if (componentType == typeof(RectTransform))
            {
                return AddComponent(typeof(RectTransform));
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.m_gameObject = this;
            m_components.Add(component);
            return component;
        }

        internal void RemoveComponent(Component c) { m_components.Remove(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in m_components)
            {
                if (!c.m_destroyed && c.GetType().Name == type) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() { return ToArray<T>(GetComponents(typeof(T))); }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in GetComponents(typeof(T))) results.Add((T)(object)c);
        }

        public Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (var c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var c in GetComponentsInChildren(type, includeInactive)) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return ToArray<T>(GetComponentsInChildren(typeof(T), includeInactive));
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectInChildren(this, type, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents(type));
            foreach (var child in go.transform.ChildList) CollectInChildren(child.gameObject, type, includeInactive, list);
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<Component>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents(typeof(T)));
            }
            return ToArray<T>(list.ToArray());
        }

        private static T[] ToArray<T>(Component[] components)
        {
            var result = new T[components.Length];
            for (int i = 0; i < components.Length; i++) result[i] = (T)(object)components[i];
            return result;
        }

        #endregion

        #region Messages

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
            }
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t.parent) received |= Deliver(t.gameObject, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
            }
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = Broadcast(this, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(string.Format("BroadcastMessage {0} has no receiver!", methodName));
            }
        }

        private static bool Broadcast(GameObject go, string methodName, object parameter)
        {
            if (!go.activeInHierarchy) return false;
            bool received = Deliver(go, methodName, parameter);
            foreach (var child in go.transform.ChildList.ToArray()) received |= Broadcast(child.gameObject, methodName, parameter);
            return received;
        }

        private static bool Deliver(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (var c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                MethodInfo method = FindMessageMethod(c.GetType(), methodName, value);
                if (method == null) continue;
                received = true;
                var ps = method.GetParameters();
                object result = method.Invoke(c, ps.Length == 0 ? null : new[] { value });
                if (result is System.Collections.IEnumerator) ((MonoBehaviour)c).StartCoroutine((System.Collections.IEnumerator)result);
            }
            return received;
        }

        private static MethodInfo FindMessageMethod(Type type, string name, object value)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0) return m;
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
                }
            }
            return null;
        }

        #endregion

        #region Find

        public static GameObject Find(string name)
        {
            foreach (var scene in SceneManager.AllScenes)
            {
                foreach (var root in scene.Roots.ToArray())
                {
                    if (!root.activeSelf) continue;
                    if (name.Contains("/"))
                    {
                        string path = name.TrimStart('/');
                        int slash = path.IndexOf('/');
                        if (slash < 0) { if (root.name == path) return root; continue; }
                        if (root.name != path.Substring(0, slash)) continue;
                        var t = root.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                        continue;
                    }
                    var found = FindActive(root.transform, name);
                    if (found != null) return found;
                }
            }
            return null;
        }

        private static GameObject FindActive(Transform t, string name)
        {
            if (!t.gameObject.activeSelf) return null;
            if (t.name == name) return t.gameObject;
            foreach (var child in t.ChildList)
            {
                var found = FindActive(child, name);
                if (found != null) return found;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var o in FindObjectsOfType(typeof(Transform)))
            {
                var go = ((Transform)o).gameObject;
                if (go.activeInHierarchy && go.tag == tag) list.Add(go);
            }
            return list.ToArray();
        }

        #endregion

        #region Clone and destroy

        internal GameObject CloneHierarchy(Dictionary<object, object> map)
        {
            var clone = new GameObject(name, new Scene());
            clone.m_activeSelf = m_activeSelf;
            clone.tag = tag;
            clone.layer = layer;
            map[this] = clone;
            foreach (var c in m_components)
            {
                if (c.m_destroyed) continue;
                var copy = clone.AddClonedComponent(c.GetType());
                map[c] = copy;
            }
            foreach (var child in transform.ChildList)
            {
                var childClone = child.gameObject.CloneHierarchy(map);
                childClone.transform.AttachTo(clone.transform, -1);
            }
            clone.MoveToScene(SceneManager.GetActiveScene());
            return clone;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (activeInHierarchy) EngineLoop.Deactivate(this);
            foreach (var child in transform.ChildList.ToArray()) child.gameObject.DestroyNow();
            foreach (var c in m_components.ToArray())
            {
                if (c is Transform) continue;
                c.DestroyNow();
            }
            transform.Detach();
            if (m_scene.IsValid()) m_scene.Roots.Remove(this);
            transform.m_destroyed = true;
            base.DestroyNow();
        }

        #endregion
    }
}
