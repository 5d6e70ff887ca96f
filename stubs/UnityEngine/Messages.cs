// Part of the Unity engine stand-in: finds and calls the message methods (Awake, Update, ...) a script declares.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo method;
            if (s_Cache.TryGetValue((type, name), out method)) return method;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        method = m;
                        break;
                    }
                }
            }
            s_Cache[(type, name)] = method;
            return method;
        }

        internal static bool Has(MonoBehaviour behaviour, string name) { return Find(behaviour.GetType(), name) != null; }

        // Calls a message if the script has it; a returned IEnumerator runs as a coroutine, as Unity does for Start.
        internal static void Call(MonoBehaviour behaviour, string name, object arg = null)
        {
            var result = Invoke(behaviour, name, arg);
            var routine = result as IEnumerator;
            if (routine != null) Scheduler.Start(behaviour, routine, name);
        }

        internal static bool Send(MonoBehaviour behaviour, string name, object arg)
        {
            if (Find(behaviour.GetType(), name) == null) return false;
            Call(behaviour, name, arg);
            return true;
        }

        internal static object Invoke(MonoBehaviour behaviour, string name, object arg)
        {
            var method = Find(behaviour.GetType(), name);
            if (method == null) return null;
            var parameters = method.GetParameters();
            object[] args = parameters.Length == 0 ? null : new[] { arg ?? (parameters[0].HasDefaultValue ? parameters[0].DefaultValue : null) };
            try
            {
                return method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, behaviour);
                return null;
            }
        }
    }
}
