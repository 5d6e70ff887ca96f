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

    public virtual void Dispose()
    {
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }
}
