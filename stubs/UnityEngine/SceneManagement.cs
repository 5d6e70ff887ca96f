// Stand-in for UnityEngine.SceneManagement (the Unity engine is not part of this project).
// Scene files are not written: loading a scene named N makes one root GameObject named N holding the
// MonoBehaviour class of that name (if the game has one; a full name picks one of two classes of one name), filled as scene data would fill it.
// Scene 0 is the boot scene that the host builds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal class SceneData
    {
        static int s_NextHandle;

        internal readonly string m_Name;
        internal readonly int m_BuildIndex;
        internal readonly int m_Handle = ++s_NextHandle;
        internal readonly List<GameObject> m_Roots = new List<GameObject>();
        internal bool m_IsLoaded = true;

        internal SceneData(string name, int buildIndex) { m_Name = name; m_BuildIndex = buildIndex; }
    }

    public struct Scene
    {
        internal SceneData m_Data;

        internal Scene(SceneData data) { m_Data = data; }

        public string name { get { return m_Data != null ? m_Data.m_Name : null; } }
        public string path { get { return m_Data != null ? "Assets/Scenes/" + m_Data.m_Name + ".unity" : null; } }
        public int buildIndex { get { return m_Data != null ? m_Data.m_BuildIndex : -1; } }
        public int handle { get { return m_Data != null ? m_Data.m_Handle : 0; } }
        public bool isLoaded { get { return m_Data != null && m_Data.m_IsLoaded; } }
        public int rootCount { get { return m_Data != null ? m_Data.m_Roots.Count : 0; } }
        public bool IsValid() { return m_Data != null; }
        public GameObject[] GetRootGameObjects() { return m_Data != null ? m_Data.m_Roots.ToArray() : new GameObject[0]; }

        public static bool operator ==(Scene a, Scene b) { return a.m_Data == b.m_Data; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Data != b.m_Data; }
        public override bool Equals(object other) { return other is Scene s && s.m_Data == m_Data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static SceneData s_Active;
        static SceneData s_DontDestroyOnLoad;
        static string s_BootSceneName;
        static Action s_BuildBootScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return s_Loaded.Count; } }

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Active = new SceneData("Untitled", -1);
            s_Loaded.Add(s_Active);
            s_DontDestroyOnLoad = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        internal static IEnumerable<SceneData> AllScenes()
        {
            var all = new List<SceneData>(s_Loaded);
            if (s_DontDestroyOnLoad != null) all.Add(s_DontDestroyOnLoad);
            return all;
        }

        internal static void AddRoot(GameObject go, SceneData scene = null)
        {
            if (s_Active == null) Reset();
            go.m_Scene = scene ?? s_Active;
            go.m_Scene.m_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            if (go.m_Scene != null) go.m_Scene.m_Roots.Remove(go);
        }

        internal static void MoveToDontDestroyOnLoad(Object target)
        {
            var component = target as Component;
            var go = component != null ? component.gameObject : target as GameObject;
            if (go == null) return;
            // An object that filling put under its owner stands for scene data, which would have held it as a root
            if (go.transform.parent != null && go.m_Filled && !go.IsAsset) go.transform.SetParent(null, true);
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (s_DontDestroyOnLoad == null) s_DontDestroyOnLoad = new SceneData("DontDestroyOnLoad", -1);
            RemoveRoot(go);
            AddRoot(go, s_DontDestroyOnLoad);
        }

        internal static void CreateBootScene(string name, Action build)
        {
            s_BootSceneName = name;
            s_BuildBootScene = build;
            Open(name, LoadSceneMode.Single);
        }

        public static Scene GetActiveScene() { return new Scene(s_Active); }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !s_Loaded.Contains(scene.m_Data)) return false;
            var previous = s_Active;
            s_Active = scene.m_Data;
            if (activeSceneChanged != null) activeSceneChanged(new Scene(previous), scene);
            return true;
        }

        public static Scene GetSceneAt(int index) { return new Scene(s_Loaded[index]); }
        public static Scene GetSceneByName(string name) { return new Scene(s_Loaded.FirstOrDefault(s => s.m_Name == name)); }

        public static Scene CreateScene(string sceneName)
        {
            var scene = new SceneData(sceneName, -1);
            s_Loaded.Add(scene);
            return new Scene(scene);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        // The scene is made at the end of the frame (or, with allowSceneActivation off, once it is turned on).
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            operation.m_Work = op =>
            {
                op.progress = 0.9f;
                if (!op.allowSceneActivation) return false;
                Open(sceneName, mode);
                return true;
            };
            EngineHost.AddOperation(operation);
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var operation = new AsyncOperation();
            operation.m_Work = op =>
            {
                Unload(scene.m_Data);
                return true;
            };
            EngineHost.AddOperation(operation);
            return operation;
        }

        static string NameOf(int buildIndex) { return buildIndex == 0 ? s_BootSceneName : "Scene" + buildIndex; }

        static void Unload(SceneData scene)
        {
            if (scene == null || !s_Loaded.Contains(scene)) return;
            foreach (var root in scene.m_Roots.ToArray()) EngineHost.DestroyNow(root);
            scene.m_IsLoaded = false;
            s_Loaded.Remove(scene);
            if (s_Active == scene) s_Active = s_Loaded.FirstOrDefault();
            if (sceneUnloaded != null) sceneUnloaded(new Scene(scene));
        }

        static void Open(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var scene in s_Loaded.ToArray()) Unload(scene);
                s_Loaded.Clear();
            }
            bool boot = name == s_BootSceneName;
            var data = new SceneData(name, boot ? 0 : -1);
            s_Loaded.Add(data);
            var previous = s_Active;
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = data;

            if (boot)
            {
                var active = s_Active;
                s_Active = data;
                if (s_BuildBootScene != null) s_BuildBootScene();
                s_Active = active;
            }
            else
            {
                var type = Serializer.FindGameType(name);
                var root = new GameObject(name, true);
                root.m_ActiveSelf = false;
                root.m_IsAsset = false;
                AddRoot(root, data);
                if (type != null) root.AddComponent(type);
                Serializer.FillObject(root, 0);
                root.SetActive(true);
            }
            Time.s_LevelLoadTime = Time.time;
            if (previous != s_Active && activeSceneChanged != null) activeSceneChanged(new Scene(previous), new Scene(s_Active));
            if (sceneLoaded != null) sceneLoaded(new Scene(data), mode);
        }
    }
}
