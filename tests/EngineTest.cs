using System;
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
        ResetAdvertisementStatics();
        Debug.Errors.Clear();
        EngineHost.Boot();
    }

    // The game's plain singletons (Singleton<T>) are made again on first use, as in a new run of the program.
    static void ResetPlainSingletons()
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

    // The ad system keeps its state in static fields: they are new in each run of the program.
    static void ResetAdvertisementStatics()
    {
        foreach (Type type in typeof(Singleton<>).Assembly.GetTypes())
        {
            if (type.Namespace == null || type.ContainsGenericParameters) continue;
            if (!type.Namespace.StartsWith("Landano.Advertisements") && !type.Namespace.StartsWith("Landano.Chartboost")) continue;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsLiteral && !field.IsInitOnly && field.FieldType.IsValueType) field.SetValue(null, Activator.CreateInstance(field.FieldType));
            }
            type.TypeInitializer?.Invoke(null, null);
        }
    }

    public virtual void Dispose()
    {
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }
}
