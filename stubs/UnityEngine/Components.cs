// Stand-in for Unity's rendering, animation, sound and physics components. There is no renderer, no
// physics and no sound output here: these keep their state only (Animation.Play and Animator.SetTrigger
// are recorded, AudioSource.Play sets isPlaying, Physics casts hit nothing).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public partial class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var c in allCameras)
                {
                    if (c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }

        public static int allCamerasCount { get { return allCameras.Length; } }

        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        private float m_aspect = -1f;

        public float aspect
        {
            get { return m_aspect > 0f ? m_aspect : pixelRect.width / Mathf.Max(1f, pixelRect.height); }
            set { m_aspect = value; }
        }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public RenderTexture targetTexture { get; set; }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position) { return ScreenToViewportPoint(WorldToScreenPoint(position)); }

        public Vector3 ViewportToWorldPoint(Vector3 position) { return ScreenToWorldPoint(ViewportToScreenPoint(position)); }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // An orthographic projection about the camera's position.
            Vector3 local = transform.InverseTransformPoint(position);
            float unitsPerPixel = orthographicSize * 2f / Mathf.Max(1, pixelHeight);
            return new Vector3(pixelWidth / 2f + local.x / unitsPerPixel, pixelHeight / 2f + local.y / unitsPerPixel, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = orthographicSize * 2f / Mathf.Max(1, pixelHeight);
            var local = new Vector3((position.x - pixelWidth / 2f) * unitsPerPixel, (position.y - pixelHeight / 2f) * unitsPerPixel, position.z);
            return transform.TransformPoint(local);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
        }

        public void Render() { }
    }

    public partial class Renderer : Component
    {
        private Material[] m_materials = new Material[0];
        private MaterialPropertyBlock m_block;

        public bool enabled { get; set; } = true;
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Bounds bounds { get; set; }

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { m_materials = value == null ? new Material[0] : new[] { value }; }
        }

        public Material[] sharedMaterials { get { return (Material[])m_materials.Clone(); } set { m_materials = value ?? new Material[0]; } }

        /// <summary>As in Unity: the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (m_materials.Length == 0) return null;
                if (!m_materials[0].name.EndsWith(" (Instance)"))
                {
                    m_materials[0] = new Material(m_materials[0]) { name = m_materials[0].name + " (Instance)" };
                }
                return m_materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; i++)
                {
                    if (m_materials[i] != null && !m_materials[i].name.EndsWith(" (Instance)"))
                    {
                        m_materials[i] = new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)" };
                    }
                }
                return (Material[])m_materials.Clone();
            }
            set { m_materials = value ?? new Material[0]; }
        }

        /// <summary>As in Unity: the renderer keeps a copy of the block's values.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_block = properties != null ? properties.Copy() : null; }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_block != null) m_block.CopyTo(dest);
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> m_weights = new Dictionary<int, float>();

        public Mesh sharedMesh { get; set; }

        public void SetBlendShapeWeight(int index, float value) { m_weights[index] = value; }

        public float GetBlendShapeWeight(int index) { float v; return m_weights.TryGetValue(index, out v) ? v : 0f; }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public partial class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get; set; }
    }

    public partial class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool emitting { get; set; } = true;

        public void Clear() { }
    }

    public partial class LineRenderer : Renderer
    {
        private Vector3[] m_positions = new Vector3[0];

        public int positionCount
        {
            get { return m_positions.Length; }
            set { Array.Resize(ref m_positions, value); }
        }

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;

        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_positions[index]; }
        public void SetPositions(Vector3[] positions) { m_positions = (Vector3[])positions.Clone(); }
    }

    public partial class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public sealed partial class ParticleSystem : Component
    {
        public partial struct MainModule
        {
            internal ParticleSystem m_system;

            public MinMaxGradient startColor
            {
                get { return m_system.m_startColor; }
                set { m_system.m_startColor = value; }
            }

            public float duration { get { return m_system.m_duration; } set { m_system.m_duration = value; } }
            public bool loop { get { return m_system.m_loop; } set { m_system.m_loop = value; } }
            public MinMaxCurve startSize { get { return m_system.m_startSize; } set { m_system.m_startSize = value; } }
            public float simulationSpeed { get { return m_system.m_speed; } set { m_system.m_speed = value; } }
        }

        public partial struct EmissionModule
        {
            internal ParticleSystem m_system;

            public bool enabled { get { return m_system.m_emission; } set { m_system.m_emission = value; } }
            public MinMaxCurve rateOverTime { get { return m_system.m_rate; } set { m_system.m_rate = value; } }
        }

        [Serializable]
        public partial struct MinMaxGradient
        {
            public Color color;
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color color) { this.color = color; colorMin = color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        [Serializable]
        public partial struct MinMaxCurve
        {
            public float constant;
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant) { this.constant = constant; constantMin = constant; constantMax = constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        private MinMaxGradient m_startColor = new MinMaxGradient(Color.white);
        private MinMaxCurve m_startSize = new MinMaxCurve(1f);
        private MinMaxCurve m_rate = new MinMaxCurve(10f);
        private float m_duration = 5f;
        private float m_speed = 1f;
        private bool m_loop = true;
        private bool m_emission = true;

        public MainModule main { get { return new MainModule { m_system = this }; } }
        public EmissionModule emission { get { return new EmissionModule { m_system = this }; } }

        public Color startColor { get { return m_startColor.color; } set { m_startColor = value; } }

        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public int particleCount { get { return isPlaying ? 1 : 0; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void Clear() { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public bool IsAlive() { return isPlaying; }
    }

    public sealed partial class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
    }

    public sealed partial class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get { return clip != null ? clip.length : 1f; } }
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    /// <summary>Legacy animation: records what was played; a clip is "playing" for its length in real time.</summary>
    public sealed partial class Animation : Behaviour, IEnumerable
    {
        private readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        private float m_playStarted = -1f;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public string LastPlayed { get; private set; }
        public bool isPlaying { get { return LastPlayed != null && Time.time - m_playStarted < this[LastPlayed].length; } }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!m_states.TryGetValue(name, out state))
                {
                    state = new AnimationState { name = name, clip = new AnimationClip { name = name } };
                    m_states[name] = state;
                }
                return state;
            }
        }

        public int GetClipCount() { return m_states.Count; }

        public AnimationClip GetClip(string name) { return this[name].clip; }

        public void AddClip(AnimationClip clip, string newName) { this[newName].clip = clip; }

        public void RemoveClip(string name) { m_states.Remove(name); }

        public bool Play() { return clip != null && Play(clip.name); }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        public bool Play(string animation, PlayMode mode)
        {
            LastPlayed = animation;
            m_playStarted = Time.time;
            this[animation].enabled = true;
            return true;
        }

        public bool Play(PlayMode mode) { return Play(); }

        public void CrossFade(string animation) { Play(animation); }

        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public AnimationState PlayQueued(string animation) { Play(animation); return this[animation]; }

        public void Stop() { LastPlayed = null; }

        public void Stop(string name) { if (LastPlayed == name) LastPlayed = null; }

        public void Rewind() { }

        public void Rewind(string name) { }

        public void Sample() { }

        public bool IsPlaying(string name) { return isPlaying && LastPlayed == name; }

        public IEnumerator GetEnumerator() { return m_states.Values.GetEnumerator(); }
    }

    public partial struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_normalizedTime;

        public float normalizedTime { get { return m_normalizedTime; } }
        public float length { get { return 1f; } }
        public bool loop { get { return false; } }
        public int shortNameHash { get { return Animator.StringToHash(m_name ?? string.Empty); } }
        public int fullPathHash { get { return shortNameHash; } }

        public bool IsName(string name) { return m_name == name; }
        public bool IsTag(string tag) { return false; }
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullUpdateTransforms,
        CullCompletely
    }

    public partial class RuntimeAnimatorController : Object { }

    /// <summary>Records its parameters, triggers and the states played.</summary>
    public partial class Animator : Behaviour
    {
        private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        private readonly List<string> m_triggers = new List<string>();
        private string m_state;
        private float m_stateStarted;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorCullingMode cullingMode { get; set; }
        public bool isInitialized { get { return true; } }
        public bool applyRootMotion { get; set; }
        public int layerCount { get { return 1; } }
        public IList<string> Triggers { get { return m_triggers; } }
        public string CurrentState { get { return m_state; } }

        public static int StringToHash(string name) { return name.GetHashCode(); }

        public void SetTrigger(string name) { m_triggers.Add(name); m_parameters[name] = true; }
        public void SetTrigger(int id) { SetTrigger(id.ToString()); }
        public void ResetTrigger(string name) { m_parameters[name] = false; }
        public void ResetTrigger(int id) { ResetTrigger(id.ToString()); }
        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        public void SetBool(int id, bool value) { SetBool(id.ToString(), value); }
        public bool GetBool(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public bool GetBool(int id) { return GetBool(id.ToString()); }
        public void SetInteger(string name, int value) { m_parameters[name] = value; }
        public void SetInteger(int id, int value) { SetInteger(id.ToString(), value); }
        public int GetInteger(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
        public void SetFloat(string name, float value) { m_parameters[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(id.ToString(), value); }
        public float GetFloat(string name) { object v; return m_parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_stateStarted = Time.time - normalizedTime;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { Play(stateNameHash.ToString(), layer, normalizedTime); }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName); }
        public void Rebind() { m_parameters.Clear(); m_triggers.Clear(); m_state = null; }
        public void Update(float deltaTime) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_name = m_state, m_normalizedTime = m_state == null ? 1f : Time.time - m_stateStarted };
        }

        public bool HasState(int layerIndex, int stateID) { return true; }
    }

    public partial class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public sealed partial class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples { get { return (int)(length * frequency); } }
        public int frequency { get { return 44100; } }
        public int channels { get { return 2; } }
    }

    public sealed partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>No sound output: Play sets isPlaying, which stays true for the clip's length unless it loops.</summary>
    public sealed partial class AudioSource : Behaviour
    {
        private float m_startedAt = -1f;
        private bool m_playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioClip LastOneShot { get; private set; }

        public float time
        {
            get { return m_playing ? Time.time - m_startedAt : 0f; }
            set { m_startedAt = Time.time - value; }
        }

        public bool isPlaying
        {
            get
            {
                if (!m_playing) return false;
                if (!loop && clip != null && Time.time - m_startedAt > clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch))) m_playing = false;
                return m_playing;
            }
        }

        public void Play() { m_playing = clip != null; m_startedAt = Time.time; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { m_playing = false; }
        public void Pause() { m_playing = false; }
        public void UnPause() { m_playing = clip != null; }
        public void PlayOneShot(AudioClip oneShot) { LastOneShot = oneShot; }
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { LastOneShot = oneShot; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public partial class Collider2D : Behaviour { }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public partial struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
    }

    /// <summary>No physics scene: casts hit nothing.</summary>
    public static partial class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = new RaycastHit(); return false; }
        public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return new RaycastHit[0]; }
    }

    public static partial class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return new RaycastHit2D(); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return new RaycastHit2D(); }
    }

    [Serializable]
    public partial struct LayerMask
    {
        [SerializeField] private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName) { return 0; }
        public static string LayerToName(int layer) { return "Default"; }
        public static int GetMask(params string[] layerNames) { return -1; }
    }

    public static partial class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public partial struct Matrix4x4
    {
        public static Matrix4x4 identity { get { return new Matrix4x4(); } }
    }

    public static partial class QualitySettings
    {
        // The project's quality levels, as its settings name them
        private static readonly string[] s_names = { "Android Low", "Android Default", "PC" };

        public static string[] names { get { return s_names; } }
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
        public static float lodBias { get; set; } = 1f;
        public static int pixelLightCount { get; set; } = 1;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static int level { get; private set; } = 1;

        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
    }

    public enum ShadowQuality
    {
        Disable,
        HardOnly,
        All
    }
}

namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { m_values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_values.TryGetValue(name, out value); }
        public AudioMixerGroup[] FindMatchingGroups(string subPath) { return new[] { new AudioMixerGroup { name = subPath } }; }
        public AudioMixerSnapshot FindSnapshot(string name) { return new AudioMixerSnapshot { name = name }; }
    }

    public partial class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }

    public partial class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach) { }
    }
}
