// Stand-in for Unity's SceneManager: a scene is a named container of root GameObjects. There are no
// scene files; the Player (or a test) puts a scene's objects in after it loads.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        public readonly List<GameObject> Roots = new List<GameObject>();
        public string Name;
        public int Handle;
        public bool IsLoaded;
    }

    public partial struct Scene
    {
        internal SceneData m_data;

        internal Scene(SceneData data) { m_data = data; }

        internal List<GameObject> Roots { get { return m_data.Roots; } }

        public string name { get { return m_data != null ? m_data.Name : null; } }
        public int handle { get { return m_data != null ? m_data.Handle : 0; } }
        public string path { get { return m_data != null ? "Assets/Scenes/" + m_data.Name + ".unity" : null; } }
        public int buildIndex { get { return -1; } }
        public bool isLoaded { get { return m_data != null && m_data.IsLoaded; } }
        public int rootCount { get { return m_data != null ? m_data.Roots.Count : 0; } }

        public bool IsValid() { return m_data != null; }

        public GameObject[] GetRootGameObjects() { return m_data != null ? m_data.Roots.ToArray() : new GameObject[0]; }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            if (m_data != null) rootGameObjects.AddRange(m_data.Roots);
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_data == b.m_data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_data != b.m_data; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_data == m_data; }
        public override int GetHashCode() { return handle; }
        public override string ToString() { return name; }
    }

    public static partial class SceneManager
    {
        private static readonly List<SceneData> s_scenes = new List<SceneData>();
        private static SceneData s_active;
        private static SceneData s_dontDestroy;
        private static int s_nextHandle = 1;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static Scene DontDestroyScene
        {
            get
            {
                if (s_dontDestroy == null) s_dontDestroy = new SceneData { Name = "DontDestroyOnLoad", Handle = s_nextHandle++, IsLoaded = true };
                return new Scene(s_dontDestroy);
            }
        }

        internal static IEnumerable<Scene> AllScenes
        {
            get
            {
                foreach (var s in s_scenes.ToArray()) yield return new Scene(s);
                if (s_dontDestroy != null) yield return new Scene(s_dontDestroy);
            }
        }

        public static int sceneCount { get { return s_scenes.Count; } }

        public static Scene GetSceneAt(int index) { return new Scene(s_scenes[index]); }

        public static Scene GetActiveScene()
        {
            if (s_active == null) CreateScene("Untitled");
            return new Scene(s_active);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = new Scene(s_active);
            s_active = scene.m_data;
            if (old != scene && activeSceneChanged != null) activeSceneChanged(old, scene);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (var s in s_scenes)
            {
                if (s.Name == name) return new Scene(s);
            }
            return new Scene();
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent == null && scene.isLoaded) go.MoveToScene(scene);
        }

        public static Scene CreateScene(string sceneName)
        {
            var data = new SceneData { Name = sceneName, Handle = s_nextHandle++, IsLoaded = true };
            s_scenes.Add(data);
            if (s_active == null) s_active = data;
            return new Scene(data);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in s_scenes.ToArray()) Unload(new Scene(s));
            }
            var scene = CreateScene(sceneName);
            if (mode == LoadSceneMode.Single) SetActiveScene(scene);
            Time.LevelLoadTime = Time.time;
            if (sceneLoaded != null) sceneLoaded(scene, mode);
        }

        public static void LoadScene(int sceneBuildIndex) { LoadScene("Scene" + sceneBuildIndex); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName, mode);
            return new AsyncOperation { isDone = true };
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = GetSceneByName(sceneName);
            if (!scene.isLoaded) return null;
            Unload(scene);
            return new AsyncOperation { isDone = true };
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            Unload(scene);
            return new AsyncOperation { isDone = true };
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            var scene = GetSceneByName(sceneName);
            if (!scene.isLoaded) return false;
            Unload(scene);
            return true;
        }

        private static void Unload(Scene scene)
        {
            foreach (var root in scene.Roots.ToArray()) Object.DestroyImmediate(root);
            scene.m_data.IsLoaded = false;
            s_scenes.Remove(scene.m_data);
            if (s_active == scene.m_data) s_active = s_scenes.Count > 0 ? s_scenes[0] : null;
            if (sceneUnloaded != null) sceneUnloaded(scene);
        }
    }
}
