// Stand-in for UnityEngine.ScriptableObject (the Unity engine is not part of this project).
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Serializer.NewInstance(type);
            asset.name = "";
            asset.EngineCreate();
            return asset;
        }

        internal void EngineCreate()
        {
            Call("Awake");
            Call("OnEnable");
        }

        internal void EngineDestroy()
        {
            Call("OnDisable");
            Call("OnDestroy");
        }

        void Call(string message)
        {
            for (var t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                var method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try { method.Invoke(this, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException, this); }
                return;
            }
        }
    }
}
