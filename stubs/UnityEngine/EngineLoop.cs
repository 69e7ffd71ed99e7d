// Stand-in for Unity's player loop: the life cycle (Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable, OnDestroy), coroutines and their yield instructions, Invoke, deferred Destroy, the canvas
// rebuild at the end of a frame, and Time on the real clock. The Player and the tests call Step().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        private sealed class State
        {
            public bool Awake;
            public bool Enabled;
            public bool Started;
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
            public float Repeat;
        }

        private static readonly Dictionary<Component, State> s_states = new Dictionary<Component, State>(ReferenceEqualityComparer.Instance);
        private static readonly List<Component> s_live = new List<Component>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        private static readonly List<Object> s_pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> s_timedDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        /// <summary>Runs one frame, as the Unity player does.</summary>
        public static void Step()
        {
            Time.BeginFrame();

            for (int i = s_timedDestroy.Count - 1; i >= 0; i--)
            {
                if (s_timedDestroy[i].Value <= Time.time)
                {
                    s_pendingDestroy.Add(s_timedDestroy[i].Key);
                    s_timedDestroy.RemoveAt(i);
                }
            }

            foreach (var c in s_live.ToArray())
            {
                var b = c as Behaviour;
                State st;
                if (b == null || !s_states.TryGetValue(c, out st) || st.Started || !b.isActiveAndEnabled) continue;
                st.Started = true;
                InvokeMagic(c, "Start");
            }

            CallAll("Update");
            RunInvokes();
            RunCoroutines(false);
            CallAll("LateUpdate");
            RunCoroutines(true);
            UI.CanvasUpdateRegistry.PerformUpdate();

            foreach (var o in s_pendingDestroy.ToArray())
            {
                if (o) o.DestroyNow();
            }
            s_pendingDestroy.Clear();
        }

        /// <summary>Runs frames for the given number of real seconds, about sixty a second.</summary>
        public static void Run(float seconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                Step();
                System.Threading.Thread.Sleep(16);
            }
        }

        private static void CallAll(string method)
        {
            foreach (var c in s_live.ToArray())
            {
                State st;
                var b = c as Behaviour;
                if (b == null || !s_states.TryGetValue(c, out st) || !st.Started || !b.isActiveAndEnabled) continue;
                InvokeMagic(c, method);
            }
        }

        #region Life cycle

        internal static bool IsAwake(Component c)
        {
            State st;
            return s_states.TryGetValue(c, out st) && st.Awake;
        }

        private static State GetState(Component c)
        {
            State st;
            if (!s_states.TryGetValue(c, out st))
            {
                st = new State();
                s_states[c] = st;
            }
            return st;
        }

        internal static void Awaken(Component c)
        {
            State st = GetState(c);
            if (st.Awake) return;
            st.Awake = true;
            s_live.Add(c);
            InvokeMagic(c, "Awake");
            var b = c as Behaviour;
            if (b != null && b.enabled && !c.m_destroyed && c.gameObject.activeInHierarchy && !st.Enabled)
            {
                st.Enabled = true;
                InvokeMagic(c, "OnEnable");
            }
        }

        /// <summary>For the host: adds a component to a live object as a prefab holds it, its references filled before its Awake.</summary>
        public static Component AddFilled(GameObject go, Type type, Action<Component> fill)
        {
            GameObject.s_waitingForFill = new List<Component>();
            Component added;
            List<Component> waiting;
            try
            {
                added = go.AddComponent(type);
                fill(added);
            }
            finally
            {
                waiting = GameObject.s_waitingForFill;
                GameObject.s_waitingForFill = null;
            }
            foreach (Component c in waiting)
            {
                if (!c.m_destroyed && c.gameObject.activeInHierarchy) Awaken(c);
            }
            return added;
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.ComponentList.ToArray())
            {
                if (c.m_destroyed || !go.activeInHierarchy) continue;
                State st = GetState(c);
                if (!st.Awake)
                {
                    Awaken(c);
                }
                else if (c is Behaviour && ((Behaviour)c).enabled && !st.Enabled)
                {
                    st.Enabled = true;
                    InvokeMagic(c, "OnEnable");
                }
            }
            foreach (var child in go.transform.ChildList.ToArray())
            {
                if (child.gameObject.activeSelf) Activate(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.ComponentList.ToArray())
            {
                State st;
                if (!s_states.TryGetValue(c, out st)) continue;
                if (c is MonoBehaviour) StopAllCoroutines((MonoBehaviour)c);
                if (st.Enabled)
                {
                    st.Enabled = false;
                    InvokeMagic(c, "OnDisable");
                }
            }
            foreach (var child in go.transform.ChildList.ToArray())
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            State st = GetState(b);
            if (!st.Awake) return;
            if (b.enabled && !st.Enabled)
            {
                st.Enabled = true;
                InvokeMagic(b, "OnEnable");
            }
            else if (!b.enabled && st.Enabled)
            {
                st.Enabled = false;
                InvokeMagic(b, "OnDisable");
            }
        }

        internal static void ComponentDestroyed(Component c)
        {
            State st;
            if (c is MonoBehaviour)
            {
                StopAllCoroutines((MonoBehaviour)c);
                CancelInvoke((MonoBehaviour)c, null);
            }
            if (!s_states.TryGetValue(c, out st)) return;
            if (st.Enabled)
            {
                st.Enabled = false;
                InvokeMagic(c, "OnDisable");
            }
            if (st.Awake) InvokeMagic(c, "OnDestroy");
            s_states.Remove(c);
            s_live.Remove(c);
        }

        internal static void DimensionsChanged(RectTransform rt)
        {
            if (!rt.gameObject.activeInHierarchy) return;
            foreach (var c in rt.gameObject.ComponentList.ToArray())
            {
                if (c is Behaviour && IsAwake(c)) InvokeMagic(c, "OnRectTransformDimensionsChange");
            }
        }

        internal static void QueueDestroy(Object o)
        {
            if (!s_pendingDestroy.Contains(o)) s_pendingDestroy.Add(o);
        }

        internal static void QueueDestroyAt(Object o, float time)
        {
            s_timedDestroy.Add(new KeyValuePair<Object, float>(o, time));
        }

        /// <summary>Calls a Unity message (Awake, Start, OnEnable, ...) by name, if the object has it.</summary>
        public static object InvokeMagic(object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(target, null);
                if (result is IEnumerator && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + "::" + name;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsAbstract)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            s_methods[key] = found;
            return found;
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
            c.Stack.Push(routine);
            s_coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, object routine)
        {
            foreach (var c in s_coroutines.ToArray())
            {
                if (c.Owner != owner) continue;
                if (c == routine || c.Root == routine || (routine is string && c.MethodName == (string)routine)) Finish(c);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in s_coroutines.ToArray())
            {
                if (ReferenceEquals(c.Owner, owner)) Finish(c);
            }
        }

        private static void Finish(Coroutine c)
        {
            c.Done = true;
            c.Stack.Clear();
            s_coroutines.Remove(c);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_coroutines.ToArray())
            {
                if (c.Done) continue;
                if (IsReady(c, endOfFrame)) Advance(c);
            }
        }

        private static bool IsReady(Coroutine c, bool endOfFrame)
        {
            object w = c.Waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w == null || w is WaitForFixedUpdate) return Time.frameCount > c.WaitFrame;
            if (w is WaitForSeconds) return Time.time >= c.WaitStart + ((WaitForSeconds)w).m_Seconds;
            if (w is Coroutine) return ((Coroutine)w).Done;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return Time.frameCount > c.WaitFrame;
        }

        private static void Advance(Coroutine c)
        {
            while (!c.Done && c.Stack.Count > 0)
            {
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.Done) return;
                if (!moved)
                {
                    c.Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    c.Stack.Push((IEnumerator)current);
                    continue;
                }
                c.Waiting = current;
                c.WaitFrame = Time.frameCount;
                c.WaitStart = Time.time;
                return;
            }
            Finish(c);
        }

        #endregion

        #region Invoke

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_invokes.Add(new InvokeEntry { Target = target, Method = method, Time = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_invokes.RemoveAll(e => ReferenceEquals(e.Target, target) && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_invokes.Exists(e => ReferenceEquals(e.Target, target) && (method == null || e.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (var e in s_invokes.ToArray())
            {
                if (e.Time > Time.time) continue;
                if (!e.Target)
                {
                    s_invokes.Remove(e);
                    continue;
                }
                if (e.Repeat > 0f) e.Time += e.Repeat;
                else s_invokes.Remove(e);
                if (e.Target.isActiveAndEnabled || e.Repeat <= 0f) InvokeMagic(e.Target, e.Method);
            }
        }

        #endregion
    }

    public static partial class Time
    {
        private static readonly Stopwatch s_clock = Stopwatch.StartNew();
        private static double s_lastFrame;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float timeSinceLevelLoad { get { return time - LevelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }

        internal static float LevelLoadTime;

        internal static void BeginFrame()
        {
            double now = s_clock.Elapsed.TotalSeconds;
            float delta = frameCount == 0 ? 0f : (float)Math.Min(now - s_lastFrame, maximumDeltaTime);
            s_lastFrame = now;
            unscaledDeltaTime = delta;
            unscaledTime += delta;
            deltaTime = delta * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }

    public partial class YieldInstruction
    {
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal MonoBehaviour Owner;
        internal IEnumerator Root;
        internal string MethodName;
        internal object Waiting;
        internal int WaitFrame;
        internal float WaitStart;
        internal bool Done;
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed partial class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public virtual void Reset() { }
    }

    public sealed partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float m_until;

        public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_until; } }
    }

    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }

        public override bool keepWaiting { get { return !m_predicate(); } }
    }

    public sealed partial class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate) { m_predicate = predicate; }

        public override bool keepWaiting { get { return m_predicate(); } }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        private bool m_isDone;

        public bool isDone
        {
            get { return m_isDone; }
            internal set
            {
                m_isDone = value;
                if (value && completed != null) completed(this);
            }
        }

        public float progress { get { return m_isDone ? 1f : 0f; } }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed;
    }
}
