using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on a fresh engine: no objects, scenes, time or prefs, with its own data folder.
public abstract class EngineTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        EngineHost.Reset(DataPath);
        ResetPlainSingletons();
        RestoreStatics();
        Debug.Errors.Clear();
        EngineHost.Boot();
    }

    // The game's plain singletons (Singleton<T>) are made again on first use, as in a new run of the program.
    protected static void ResetPlainSingletons()
    {
        foreach (Type type in typeof(Singleton<>).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters) continue;
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Singleton<>))
                {
                    t.GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
                    break;
                }
            }
        }
    }

    const BindingFlags Statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    static Dictionary<FieldInfo, object> s_InitialStatics;

    // The game keeps state in static fields (the ad system, delayed calls, voice-over timers, the update runner's
    // events, configurations read once): each test starts from them as a new run of the program has them.
    static void RestoreStatics()
    {
        if (s_InitialStatics == null)
        {
            s_InitialStatics = new Dictionary<FieldInfo, object>();
            foreach (Type type in StatefulTypes()) RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (Type type in StatefulTypes())
            {
                foreach (FieldInfo field in type.GetFields(Statics))
                {
                    if (!field.IsLiteral && !field.IsInitOnly) s_InitialStatics[field] = Copy(field.GetValue(null));
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> pair in s_InitialStatics) pair.Key.SetValue(null, Copy(pair.Value));
    }

    static IEnumerable<Type> StatefulTypes()
    {
        foreach (Type type in typeof(Singleton<>).Assembly.GetTypes())
        {
            if (!type.ContainsGenericParameters) yield return type;
        }
    }

    static object Copy(object value)
    {
        var list = value as IList;
        if (list != null && !value.GetType().IsArray)
        {
            var copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (object item in list) copy.Add(item);
            return copy;
        }
        var dictionary = value as IDictionary;
        if (dictionary != null)
        {
            var copy = (IDictionary)Activator.CreateInstance(value.GetType());
            foreach (DictionaryEntry entry in dictionary) copy.Add(entry.Key, entry.Value);
            return copy;
        }
        return value;
    }

    public virtual void Dispose()
    {
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }
}
