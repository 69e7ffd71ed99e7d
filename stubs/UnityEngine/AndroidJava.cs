// Stand-in for Unity's Android Java bridge: AndroidJavaObject, AndroidJavaClass, AndroidJNIHelper, and the
// Java side's UnityPlayer.UnitySendMessage. There is no Java VM: a Java class is a stand-in class in stubs/
// marked [AndroidJavaStandIn("java.class.Name")] (or registered with AndroidJavaRegistry.Register).
// Creating an AndroidJavaObject creates the stand-in; Call, CallStatic, Get, Set reach its members by name.
// What a stand-in returns comes back wrapped in an AndroidJavaObject when the caller asks for one, and
// GetRawObject / ConvertFromJNIArray pass arrays through a handle table, as JNI references do. An unknown
// Java class or member logs the call and answers the default. UnitySendMessage is queued and delivered to
// the named GameObject on a later frame, as on the device. Also ScriptableObject.CreateInstance(className).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>Marks a class in stubs/ as the stand-in for a Java class of an Android plugin.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class AndroidJavaStandInAttribute : Attribute
    {
        public AndroidJavaStandInAttribute(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }
    }

    /// <summary>The Java side of the bridge: Java class name to stand-in type, JNI handles, UnitySendMessage.</summary>
    public static class AndroidJavaRegistry
    {
        private struct PendingMessage
        {
            public string GameObjectName;
            public string MethodName;
            public string Message;
        }

        private static readonly Dictionary<string, Type> s_registered = new Dictionary<string, Type>();
        private static Dictionary<string, Type> s_discovered;
        private static int s_discoveredAssemblies;
        private static readonly Dictionary<IntPtr, object> s_handles = new Dictionary<IntPtr, object>();
        private static readonly Queue<PendingMessage> s_messages = new Queue<PendingMessage>();
        private static readonly object s_lock = new object();
        private static long s_nextHandle = 0x1000;
        private static AndroidJavaMessagePump s_pump;

        /// <summary>Names the stand-in type of a Java class (a test may put its own in).</summary>
        public static void Register(string className, Type standIn)
        {
            s_registered[className] = standIn;
        }

        public static void Unregister(string className)
        {
            s_registered.Remove(className);
        }

        /// <summary>The stand-in type of a Java class, or null when there is none.</summary>
        public static Type Find(string className)
        {
            if (string.IsNullOrEmpty(className))
            {
                return null;
            }

            Type type;
            if (s_registered.TryGetValue(className, out type))
            {
                return type;
            }

            // Look again only when assemblies came in since the last look.
            if (s_discovered == null || (!s_discovered.ContainsKey(className) && AppDomain.CurrentDomain.GetAssemblies().Length != s_discoveredAssemblies))
            {
                Discover();
            }

            return s_discovered.TryGetValue(className, out type) ? type : null;
        }

        /// <summary>The Java class name that a stand-in type stands for.</summary>
        public static string ClassNameOf(Type type)
        {
            var attribute = type.GetCustomAttribute<AndroidJavaStandInAttribute>();
            if (attribute != null)
            {
                return attribute.ClassName;
            }

            if (type.IsArray)
            {
                return "[" + (type.GetElementType() == typeof(string) ? "Ljava.lang.String;" : type.GetElementType().Name);
            }

            return type == typeof(string) ? "java.lang.String" : type.FullName;
        }

        private static void Discover()
        {
            s_discovered = new Dictionary<string, Type>();

            // The plugin stand-ins live in the Plugins assembly, which nothing else may have loaded yet.
            try
            {
                Assembly.Load(new AssemblyName("Plugins"));
            }
            catch (Exception)
            {
            }

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            s_discoveredAssemblies = assemblies.Length;
            foreach (var assembly in assemblies)
            {
                foreach (var type in LoadableTypes(assembly))
                {
                    if (type == null)
                    {
                        continue;
                    }

                    foreach (var attribute in type.GetCustomAttributes<AndroidJavaStandInAttribute>(false))
                    {
                        s_discovered[attribute.ClassName] = type;
                    }
                }
            }
        }

        /// <summary>The types of an assembly that could be loaded; a type that could not is a null entry.</summary>
        internal static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types;
            }
        }

        #region JNI handles

        internal static IntPtr NewHandle(object target)
        {
            lock (s_lock)
            {
                var handle = new IntPtr(++s_nextHandle);
                s_handles[handle] = target;
                return handle;
            }
        }

        internal static void FreeHandle(IntPtr handle)
        {
            lock (s_lock)
            {
                s_handles.Remove(handle);
            }
        }

        internal static object Resolve(IntPtr handle)
        {
            lock (s_lock)
            {
                object target;
                return s_handles.TryGetValue(handle, out target) ? target : null;
            }
        }

        #endregion

        #region UnitySendMessage

        /// <summary>
        /// What UnityPlayer.UnitySendMessage does for a Java plugin: the message reaches the methods of that
        /// name on the named GameObject's scripts on the main thread, at a later frame.
        /// </summary>
        public static void UnitySendMessage(string gameObjectName, string methodName, string message)
        {
            lock (s_lock)
            {
                s_messages.Enqueue(new PendingMessage { GameObjectName = gameObjectName, MethodName = methodName, Message = message ?? string.Empty });
            }

            if (s_pump == null)
            {
                var go = new GameObject("AndroidJavaMessagePump");
                Object.DontDestroyOnLoad(go);
                s_pump = go.AddComponent<AndroidJavaMessagePump>();
            }
        }

        /// <summary>The messages that wait for delivery.</summary>
        public static int PendingMessageCount
        {
            get
            {
                lock (s_lock)
                {
                    return s_messages.Count;
                }
            }
        }

        /// <summary>Delivers the queued messages now (the pump does it each frame).</summary>
        public static void DeliverPendingMessages()
        {
            PendingMessage[] messages;
            lock (s_lock)
            {
                messages = s_messages.ToArray();
                s_messages.Clear();
            }

            foreach (var m in messages)
            {
                GameObject target = GameObject.Find(m.GameObjectName);
                if (target == null)
                {
                    Debug.LogWarning(string.Format("UnitySendMessage: object {0} not found", m.GameObjectName));
                    continue;
                }

                // Each message is its own call from the Java side: one that throws is logged, as Unity does, and the others still go
                try
                {
                    target.SendMessage(m.MethodName, m.Message, SendMessageOptions.DontRequireReceiver);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        #endregion
    }

    /// <summary>Delivers UnitySendMessage's queue each frame.</summary>
    internal sealed class AndroidJavaMessagePump : MonoBehaviour
    {
        private void Update()
        {
            AndroidJavaRegistry.DeliverPendingMessages();
        }
    }

    /// <summary>A Java object reached through JNI: here, the stand-in object of its Java class.</summary>
    public partial class AndroidJavaObject : IDisposable
    {
        private object m_target;
        private Type m_type;
        private string m_className;
        private IntPtr m_handle;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
            m_type = AndroidJavaRegistry.Find(className);
            if (m_type == null)
            {
                Debug.Log(string.Format("AndroidJavaObject: no stand-in for Java class {0}; new {0}() answers a null object", className));
                return;
            }

            object[] values = Unwrap(args);
            try
            {
                m_target = Activator.CreateInstance(m_type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, values, null);
            }
            catch (MissingMethodException)
            {
                Debug.Log(string.Format("AndroidJavaObject: {0} has no constructor for {1} arguments", className, values.Length));
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }

        /// <summary>Wraps an object that a stand-in handed back, as JNI hands back a reference.</summary>
        internal AndroidJavaObject(object target, Type type, string className)
        {
            m_target = target;
            m_type = type;
            m_className = className;
        }

        /// <summary>The Java class name.</summary>
        public string ClassName { get { return m_className; } }

        /// <summary>The stand-in object behind this reference (null when the class has no stand-in).</summary>
        public object StandIn { get { return m_target; } }

        #region Calls

        public void Call(string methodName, params object[] args)
        {
            Invoke(m_target, methodName, args, false);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return Convert<ReturnType>(Invoke(m_target, methodName, args, false));
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Invoke(null, methodName, args, true);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Convert<ReturnType>(Invoke(null, methodName, args, true));
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            return Convert<FieldType>(GetMember(m_target, fieldName, false));
        }

        public void Set<FieldType>(string fieldName, FieldType val)
        {
            SetMember(m_target, fieldName, val, false);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Convert<FieldType>(GetMember(null, fieldName, true));
        }

        public void SetStatic<FieldType>(string fieldName, FieldType val)
        {
            SetMember(null, fieldName, val, true);
        }

        #endregion

        #region JNI

        public IntPtr GetRawObject()
        {
            if (m_target == null)
            {
                return IntPtr.Zero;
            }

            if (m_handle == IntPtr.Zero)
            {
                m_handle = AndroidJavaRegistry.NewHandle(m_target);
            }

            return m_handle;
        }

        public IntPtr GetRawClass()
        {
            return m_type == null ? IntPtr.Zero : AndroidJavaRegistry.NewHandle(m_type);
        }

        public void Dispose()
        {
            if (m_handle != IntPtr.Zero)
            {
                AndroidJavaRegistry.FreeHandle(m_handle);
                m_handle = IntPtr.Zero;
            }
        }

        #endregion

        #region Reflection

        private object Invoke(object target, string methodName, object[] args, bool isStatic)
        {
            args = args ?? new object[0];
            if (m_type == null || (!isStatic && target == null))
            {
                Debug.Log(string.Format("AndroidJavaObject: {0}.{1}({2} arguments) has no stand-in; it answers the default", m_className, methodName, args.Length));
                return null;
            }

            object[] values = Unwrap(args);
            MethodInfo method = FindMethod(methodName, values, isStatic);
            if (method == null)
            {
                Debug.Log(string.Format("AndroidJavaObject: the stand-in of {0} has no {1}({2} arguments); it answers the default", m_className, methodName, values.Length));
                return null;
            }

            try
            {
                return method.Invoke(isStatic ? null : target, values);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
                return null;
            }
        }

        private MethodInfo FindMethod(string name, object[] values, bool isStatic)
        {
            var flags = BindingFlags.Public | BindingFlags.NonPublic | (isStatic ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance);
            foreach (var method in m_type.GetMethods(flags))
            {
                if (method.Name != name)
                {
                    continue;
                }

                var parameters = method.GetParameters();
                if (parameters.Length != values.Length)
                {
                    continue;
                }

                bool fits = true;
                for (int i = 0; i < parameters.Length && fits; i++)
                {
                    Type p = parameters[i].ParameterType;
                    fits = values[i] == null ? !p.IsValueType : p.IsInstanceOfType(values[i]);
                }

                if (fits)
                {
                    return method;
                }
            }

            return null;
        }

        private object GetMember(object target, string name, bool isStatic)
        {
            if (m_type == null || (!isStatic && target == null))
            {
                Debug.Log(string.Format("AndroidJavaObject: {0}.{1} has no stand-in; it reads the default", m_className, name));
                return null;
            }

            var flags = BindingFlags.Public | BindingFlags.NonPublic | (isStatic ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance);
            FieldInfo field = m_type.GetField(name, flags);
            if (field != null)
            {
                return field.GetValue(isStatic ? null : target);
            }

            PropertyInfo property = m_type.GetProperty(name, flags);
            if (property != null && property.CanRead)
            {
                return property.GetValue(isStatic ? null : target, null);
            }

            Debug.Log(string.Format("AndroidJavaObject: the stand-in of {0} has no field {1}; it reads the default", m_className, name));
            return null;
        }

        private void SetMember(object target, string name, object value, bool isStatic)
        {
            if (m_type == null || (!isStatic && target == null))
            {
                Debug.Log(string.Format("AndroidJavaObject: {0}.{1} has no stand-in; the value is dropped", m_className, name));
                return;
            }

            var flags = BindingFlags.Public | BindingFlags.NonPublic | (isStatic ? BindingFlags.Static | BindingFlags.FlattenHierarchy : BindingFlags.Instance);
            value = UnwrapOne(value);
            FieldInfo field = m_type.GetField(name, flags);
            if (field != null)
            {
                field.SetValue(isStatic ? null : target, value);
                return;
            }

            PropertyInfo property = m_type.GetProperty(name, flags);
            if (property != null && property.CanWrite)
            {
                property.SetValue(isStatic ? null : target, value, null);
                return;
            }

            Debug.Log(string.Format("AndroidJavaObject: the stand-in of {0} has no field {1}; the value is dropped", m_className, name));
        }

        private static object[] Unwrap(object[] args)
        {
            if (args == null)
            {
                return new object[0];
            }

            var values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                values[i] = UnwrapOne(args[i]);
            }

            return values;
        }

        private static object UnwrapOne(object value)
        {
            // A Java reference passed back to Java is the object itself.
            var wrapped = value as AndroidJavaObject;
            return wrapped != null && wrapped.m_target != null ? wrapped.m_target : value;
        }

        internal static T Convert<T>(object value)
        {
            if (value == null)
            {
                return default(T);
            }

            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
            {
                if (value is AndroidJavaObject)
                {
                    return (T)value;
                }

                Type type = value.GetType();
                return (T)(object)new AndroidJavaObject(value, type, AndroidJavaRegistry.ClassNameOf(type));
            }

            if (value is T)
            {
                return (T)value;
            }

            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
            {
                return (T)System.Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
            }

            return default(T);
        }

        #endregion
    }

    /// <summary>A Java class, for its static members.</summary>
    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base((object)null, AndroidJavaRegistry.Find(className), className)
        {
            if (AndroidJavaRegistry.Find(className) == null)
            {
                Debug.Log(string.Format("AndroidJavaClass: no stand-in for Java class {0}; its members answer the default", className));
            }
        }
    }

    /// <summary>Helpers for JNI references: here, the arrays behind the handle table.</summary>
    public static partial class AndroidJNIHelper
    {
        public static bool debug { get; set; }

        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array)
        {
            object value = AndroidJavaRegistry.Resolve(array);
            if (value == null)
            {
                return default(ArrayType);
            }

            if (value is ArrayType)
            {
                return (ArrayType)value;
            }

            var source = value as IEnumerable;
            Type elementType = typeof(ArrayType).IsArray ? typeof(ArrayType).GetElementType() : null;
            if (source == null || elementType == null)
            {
                return default(ArrayType);
            }

            var items = new List<object>();
            foreach (var item in source)
            {
                items.Add(item);
            }

            Array result = Array.CreateInstance(elementType, items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                object item = items[i];
                result.SetValue(item == null || elementType.IsInstanceOfType(item) ? item : System.Convert.ChangeType(item, elementType, System.Globalization.CultureInfo.InvariantCulture), i);
            }

            return (ArrayType)(object)result;
        }

        public static IntPtr ConvertToJNIArray(Array array)
        {
            return array == null ? IntPtr.Zero : AndroidJavaRegistry.NewHandle(array);
        }
    }

    public partial class ScriptableObject
    {
        /// <summary>Creates a ScriptableObject of the script class of that name, or null (logged) when there is none.</summary>
        public static ScriptableObject CreateInstance(string className)
        {
            if (!string.IsNullOrEmpty(className))
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (var type in AndroidJavaRegistry.LoadableTypes(assembly))
                    {
                        if (type != null && !type.IsAbstract && (type.Name == className || type.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(type))
                        {
                            return CreateInstance(type);
                        }
                    }
                }
            }

            Debug.LogError(string.Format("Instance of {0} couldn't be created because there is no script with that name.", className));
            return null;
        }
    }
}
