// Part of the Unity engine stand-in: the host API that plays the Unity player's part.
// The player program and the tests drive the engine through it: reset, boot scene 0, step frames,
// send input and focus. One frame: time advances by FrameStep (scaled by Time.timeScale), the scene loads
// and other operations asked for in the last frame complete, then Start
// for new behaviours, FixedUpdate per Time.fixedDeltaTime (with trigger checks), Update, Invoke and
// coroutines, LateUpdate, end-of-frame coroutines and finally destruction.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameStep = 1f / 30f;

        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static float s_FixedAccumulator;

        // Other stand-ins (tweens, audio, ...) clear their own state when the engine resets.
        public static event Action Resetting;

        // Systems of other stand-ins that run once a frame, after LateUpdate.
        public static event Action LateFrame;

        public static bool QuitRequested { get { return Application.s_QuitRequested; } }

        public static IEnumerable<Assembly> GameAssemblies
        {
            get
            {
                try { Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
                var self = typeof(EngineHost).Assembly;
                return AppDomain.CurrentDomain.GetAssemblies().Where(a => a != self && a.GetReferencedAssemblies().Any(r => r.Name == self.GetName().Name));
            }
        }

        // Starts again from nothing: no objects, scenes, time, prefs, input or loaded resources; Random from one seed, so runs repeat.
        public static void Reset(string persistentDataPath = null)
        {
            foreach (var go in AllGameObjects().ToArray()) MarkDestroyed(go);
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_Operations.Clear();
            s_FixedAccumulator = 0f;
            Scheduler.Reset();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Physics.Reset();
            Random.InitState(0);
            Resources.Reset();
            Application.Reset(persistentDataPath);
            PlayerPrefs.Reset();
            if (Resetting != null) Resetting();
        }

        // Runs the [RuntimeInitializeOnLoadMethod] hooks and builds scene 0, which the host fills through build.
        public static void Boot(string sceneName = "Boot", Action build = null)
        {
            RunInitializeHooks(true);
            SceneManager.CreateBootScene(sceneName, build);
            RunInitializeHooks(false);
        }

        static void RunInitializeHooks(bool beforeScene)
        {
            foreach (var assembly in GameAssemblies)
            {
                foreach (var type in assembly.GetTypes())
                {
                    foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var hook = method.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (hook == null || (hook.loadType != RuntimeInitializeLoadType.AfterSceneLoad) != beforeScene) continue;
                        try { method.Invoke(null, null); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    }
                }
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        // Runs frames until the given number of (unscaled) seconds has passed.
        public static void Wait(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameStep * 0.5f;
            while (Time.unscaledTime < end && !QuitRequested) Frame();
        }

        public static void Frame()
        {
            Time.Advance(FrameStep);

            // Scene loads and other operations asked for last frame complete as this one begins.
            foreach (var op in s_Operations.ToArray())
            {
                if (op.m_Work == null || op.m_Work(op))
                {
                    s_Operations.Remove(op);
                    op.Complete();
                }
            }

            foreach (var b in Behaviours())
            {
                if (b.m_EnabledState && !b.m_Started && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    Messages.Call(b, "Start");
                }
            }

            s_FixedAccumulator += Time.s_DeltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.s_InFixedUpdate = true;
                CallAll("FixedUpdate");
                Physics.Simulate();
                Time.s_InFixedUpdate = false;
                Scheduler.Run(Coroutine.Wait.FixedUpdate);
            }

            CallAll("Update");
            Scheduler.RunInvokes();
            Scheduler.Run(Coroutine.Wait.None);
            CallAll("LateUpdate");
            if (LateFrame != null) LateFrame();
            Scheduler.Run(Coroutine.Wait.EndOfFrame);
            Input.EndFrame();

            foreach (var pending in s_PendingDestroy.ToArray())
            {
                if (pending.Value <= Time.time)
                {
                    s_PendingDestroy.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
        }

        // Sends OnApplicationFocus / OnApplicationPause to every active script, as the device would.
        public static void SendFocus(bool hasFocus) { SendToAll("OnApplicationFocus", hasFocus); }
        public static void SendPause(bool paused) { SendToAll("OnApplicationPause", paused); }

        // Ends the run as the player would on quit: OnApplicationQuit, then the prefs are written.
        public static void Shutdown()
        {
            SendToAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        static void SendToAll(string message, object arg)
        {
            foreach (var b in Behaviours())
            {
                if (b.m_Awoken && !b.m_Destroyed && b.gameObject.activeInHierarchy) Messages.Send(b, message, arg);
            }
        }

        static MonoBehaviour[] Behaviours() { return s_Behaviours.ToArray(); }

        static void CallAll(string message)
        {
            foreach (var b in Behaviours())
            {
                if (b.m_EnabledState && !b.m_Destroyed && b.m_Started && Messages.Has(b, message)) Messages.Call(b, message);
            }
        }

        internal static void AddOperation(AsyncOperation operation) { s_Operations.Add(operation); }

        internal static void Register(Component component)
        {
            var behaviour = component as MonoBehaviour;
            if (behaviour != null) s_Behaviours.Add(behaviour);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (var scene in SceneManager.AllScenes())
            {
                foreach (var root in scene.m_Roots.ToArray())
                {
                    foreach (var go in Hierarchy(root)) yield return go;
                }
            }
        }

        internal static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.m_Children.ToArray())
            {
                foreach (var go in Hierarchy(child.gameObject)) yield return go;
            }
        }

        // The object has just become active in the hierarchy: Awake and OnEnable down the tree.
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!c.m_Destroyed && go.activeInHierarchy) c.EngineActivate();
            }
            foreach (var child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf && go.activeInHierarchy) Activate(child.gameObject);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) c.EngineDeactivate();
            foreach (var child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            obj.m_DestroyPending = true;
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            var go = obj as GameObject;
            var component = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                var parent = go.transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.transform);
                else SceneManager.RemoveRoot(go);
            }
            else if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (component != null)
            {
                component.EngineDeactivate();
                component.EngineDestroy();
                component.m_Destroyed = true;
                component.gameObject.m_Components.Remove(component);
                s_Behaviours.Remove(component as MonoBehaviour);
            }
            else
            {
                var asset = obj as ScriptableObject;
                if (asset != null) asset.EngineDestroy();
                obj.m_Destroyed = true;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray()) c.EngineDestroy();
            foreach (var child in go.transform.m_Children.ToArray()) DestroyTree(child.gameObject);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var c in go.m_Components)
            {
                c.m_Destroyed = true;
                s_Behaviours.Remove(c as MonoBehaviour);
            }
            go.m_Destroyed = true;
        }

        // For scene content whose data reaches deeper than the filling goes: each game behaviour below the root, and
        // each plain serialized part of it, is filled in its turn, as scene data would hold them.
        public static void FillDeeper(GameObject root)
        {
            foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Serializer.Fill(behaviour, 0);
                foreach (var field in Serializer.SerializedFields(behaviour.GetType()))
                {
                    object value = field.GetValue(behaviour);
                    if (value != null && !(value is Object) && !(value is string) && field.FieldType.IsClass && field.FieldType.IsDefined(typeof(SerializableAttribute), false))
                    {
                        Serializer.FillPlain(value, behaviour, 0);
                    }
                }
            }
        }

        // The full path of an object in its scene, as the player names it ("Root/Child/Leaf").
        public static string PathOf(GameObject go)
        {
            var names = new List<string>();
            for (var t = go.transform; t != null; t = t.m_Parent) names.Insert(0, t.name);
            return string.Join("/", names);
        }

        public static GameObject FindByPath(string path)
        {
            return AllGameObjects().FirstOrDefault(go => PathOf(go) == path) ?? AllGameObjects().FirstOrDefault(go => go.transform.PathEndsWith("/" + path) || go.name == path);
        }

        public static IEnumerable<GameObject> Roots()
        {
            return SceneManager.AllScenes().SelectMany(s => s.m_Roots.ToArray());
        }

        internal static string DataRoot { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
    }
}
