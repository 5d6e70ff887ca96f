// Part of the Unity engine stand-in: coroutines, yield instructions, Invoke and asynchronous operations.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil;

        public WaitForSecondsRealtime(float time) { waitTime = time; m_WaitUntil = Time.realtimeSinceStartup + time; }

        public float waitTime { get; set; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;
        Action<AsyncOperation> m_Completed;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add { if (m_IsDone) value(this); else m_Completed += value; }
            remove { m_Completed -= value; }
        }

        // Work that completes the operation at the end of a frame; it returns true once done.
        internal Func<AsyncOperation, bool> m_Work;

        internal void Complete()
        {
            if (m_IsDone) return;
            progress = 1f;
            m_IsDone = true;
            if (m_Completed != null) m_Completed(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, FixedUpdate, Custom, Child, Async }

        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal Wait m_Wait;
        internal float m_WaitUntil;
        internal object m_WaitOn;
        internal int m_LastFrame;
        internal bool m_InStep;
    }

    internal static class Scheduler
    {
        class InvokeCall
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
        }

        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();

        internal static void Reset()
        {
            s_Coroutines.Clear();
            s_Invokes.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (true)
            {
                co.m_LastFrame = Time.frameCount;
                co.m_Wait = Coroutine.Wait.None;
                bool more;
                co.m_InStep = true;
                try
                {
                    more = co.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    more = false;
                }
                co.m_InStep = false;
                if (co.m_Done) return;
                if (!more)
                {
                    Finish(co);
                    return;
                }
                object current = co.m_Routine.Current;
                co.m_WaitOn = current;
                if (current is WaitForSeconds)
                {
                    co.m_Wait = Coroutine.Wait.Seconds;
                    co.m_WaitUntil = Time.time + ((WaitForSeconds)current).m_Seconds;
                }
                else if (current is WaitForEndOfFrame) co.m_Wait = Coroutine.Wait.EndOfFrame;
                else if (current is WaitForFixedUpdate) co.m_Wait = Coroutine.Wait.FixedUpdate;
                else if (current is CustomYieldInstruction) co.m_Wait = Coroutine.Wait.Custom;
                else if (current is AsyncOperation) co.m_Wait = Coroutine.Wait.Async;
                else if (current is Coroutine || current is IEnumerator)
                {
                    var child = current as Coroutine ?? Start(co.m_Owner, (IEnumerator)current, null);
                    co.m_WaitOn = child;
                    co.m_Wait = Coroutine.Wait.Child;
                    if (child == null || child.m_Done) continue;
                }
                else co.m_Wait = Coroutine.Wait.NextFrame;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
            foreach (var waiting in s_Coroutines.ToArray())
            {
                if (!waiting.m_Done && !waiting.m_InStep && waiting.m_Wait == Coroutine.Wait.Child && waiting.m_WaitOn == co) Step(waiting);
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case Coroutine.Wait.NextFrame: return co.m_LastFrame < Time.frameCount;
                case Coroutine.Wait.Seconds: return co.m_LastFrame < Time.frameCount && Time.time >= co.m_WaitUntil;
                case Coroutine.Wait.Custom: return co.m_LastFrame < Time.frameCount && !((CustomYieldInstruction)co.m_WaitOn).keepWaiting;
                case Coroutine.Wait.Async: return ((AsyncOperation)co.m_WaitOn).isDone;
                case Coroutine.Wait.Child: return co.m_WaitOn == null || ((Coroutine)co.m_WaitOn).m_Done;
                default: return false;
            }
        }

        // Resumes the coroutines whose wait of the given kind is over (kind None: the ones resumed after Update).
        internal static void Run(Coroutine.Wait kind)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_InStep || co.m_Owner == null) continue;
                bool ready = kind == Coroutine.Wait.None ? Ready(co) : co.m_Wait == kind;
                if (ready) Step(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine == null) return;
            routine.m_Done = true;
            s_Coroutines.Remove(routine);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == owner && co.m_Routine == routine) Stop(owner, co);
            }
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == owner && co.m_MethodName == methodName) Stop(owner, co);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner)) Stop(owner, co);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeCall { Owner = owner, Method = method, Time = UnityEngine.Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
        }

        internal static void RunInvokes()
        {
            foreach (var call in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(call) || UnityEngine.Time.time < call.Time) continue;
                if (call.Owner == null)
                {
                    s_Invokes.Remove(call);
                    continue;
                }
                if (call.Repeat > 0f) call.Time += call.Repeat;
                else s_Invokes.Remove(call);
                if (call.Owner.gameObject.activeInHierarchy) Messages.Call(call.Owner, call.Method);
            }
        }
    }
}
