// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass (the Unity engine is not part of this project).
// There is no device here: every Java call returns its type's default, and a Java object asked for is a blank one.
// The calls made are kept in Calls ("class.method(arguments)") so the host can see what the device was asked;
// a host may give the device's answer to a call in Answers ("class.method" → value).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<string> Calls = new List<string>();
        public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>();

        readonly string m_ClassName;

        static AndroidJavaObject() { EngineHost.Resetting += Calls.Clear; EngineHost.Resetting += Answers.Clear; }

        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        T Answer<T>(string methodName)
        {
            object answer;
            if (Answers.TryGetValue(m_ClassName + "." + methodName, out answer)) return (T)answer;
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default(T);
        }

        void Record(string methodName, object[] args) { Calls.Add(m_ClassName + "." + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")"); }

        public void Call(string methodName, params object[] args) { Record(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(methodName); }
        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return Answer<T>(methodName); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
