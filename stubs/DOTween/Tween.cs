// Stand-in for DOTween's tweens, DG.Tweening.Tween, Tweener and Sequence (DOTween, a third-party package, is not part of this project).
// A tween runs along its own timeline: its delay, then its loops. The frame loop (TweenManager) moves a playing
// tween by the frame's time; a tween nested in a Sequence is moved by the sequence's timeline instead.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public abstract class Tween
    {
        internal float m_Duration;
        internal float m_Delay;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal Ease m_Ease = Ease.OutQuad;
        internal bool m_AutoKill = true;
        internal bool m_IsRelative;
        internal object m_Target;
        internal Sequence m_Parent;

        internal bool m_Active = true;
        internal bool m_Playing = true;
        internal bool m_PlayFired;
        internal bool m_StartupDone;
        internal bool m_Started;
        internal bool m_Complete;
        internal float m_Position;
        internal int m_ParentIncrements;

        internal TweenCallback m_OnStart, m_OnPlay, m_OnPause, m_OnUpdate, m_OnStepComplete, m_OnComplete, m_OnKill;

        internal Tween() { TweenManager.Add(this); }

        public bool isPlaying { get { return m_Active && m_Playing; } }

        internal bool Infinite { get { return m_Loops < 0 && m_Duration > 0f; } }
        internal float EndPosition { get { return Infinite ? float.PositiveInfinity : m_Delay + m_Duration * Math.Max(m_Loops, 1); } }
        int LastLoop { get { return Infinite ? int.MaxValue : Math.Max(m_Loops, 1) - 1; } }

        // Reads the start values, the first time the tween leaves its delay.
        internal abstract void Startup();

        // Shows the tween at a time of one loop; increments counts the whole loops added by incremental looping.
        internal abstract void Render(float time, int increments, bool callbacks);

        internal virtual void BeginLoop(int loop) { }

        // Moves the tween to a place on its timeline (delay included), showing the change and firing the callbacks passed.
        internal void Goto(float to, bool callbacks)
        {
            float end = EndPosition;
            to = Math.Max(0f, Math.Min(to, end));
            float from = m_Position;
            if (to < from)
            {
                GoBack(from, to);
                return;
            }
            if (to == from && (m_Complete || to < end)) return;
            m_Position = to;
            if (to < m_Delay) return;
            if (!m_StartupDone)
            {
                m_StartupDone = true;
                Startup();
            }
            if (!m_Started)
            {
                m_Started = true;
                if (callbacks && m_OnStart != null) m_OnStart();
            }
            if (m_Parent == null && !m_PlayFired)
            {
                m_PlayFired = true;
                if (callbacks && m_OnPlay != null) m_OnPlay();
            }

            bool completed = false;
            if (m_Duration <= 0f)
            {
                RenderLoop(LastLoop, 0f, callbacks);
                completed = true;
            }
            else
            {
                float t1 = to - m_Delay;
                int loop = Math.Min((int)(Math.Max(from - m_Delay, 0f) / m_Duration), LastLoop);
                while (m_Active)
                {
                    if (t1 < (loop + 1) * m_Duration)
                    {
                        RenderLoop(loop, t1 - loop * m_Duration, callbacks);
                        break;
                    }
                    RenderLoop(loop, m_Duration, callbacks);
                    if (callbacks && m_OnStepComplete != null) m_OnStepComplete();
                    if (loop >= LastLoop)
                    {
                        completed = true;
                        break;
                    }
                    loop++;
                    BeginLoop(loop);
                }
            }
            if (!m_Active || m_Position != to) return;
            if (callbacks && m_OnUpdate != null) m_OnUpdate();
            if (!completed) return;
            m_Complete = true;
            if (m_Parent == null) m_Playing = false;
            if (callbacks && m_OnComplete != null) m_OnComplete();
            if (m_Parent == null && m_AutoKill && m_Complete) this.Kill();
        }

        void GoBack(float from, float to)
        {
            m_Position = to;
            m_Complete = false;
            if (!m_StartupDone || from <= m_Delay) return;
            float t = Math.Max(to - m_Delay, 0f);
            int loop = m_Duration > 0f ? Math.Min((int)(t / m_Duration), LastLoop) : 0;
            RenderLoop(loop, m_Duration > 0f ? t - loop * m_Duration : 0f, false);
        }

        void RenderLoop(int loop, float time, bool callbacks)
        {
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1) time = m_Duration - time;
            Render(time, m_ParentIncrements + (m_LoopType == LoopType.Incremental ? loop : 0), callbacks);
        }

        internal float EasedRatio(float time)
        {
            return m_Duration > 0f ? EaseManager.Evaluate(m_Ease, null, time, m_Duration) : 1f;
        }

        internal virtual void Deactivate() { m_Active = false; }
    }

    // A tween of one value: its setup reads the start value and returns what shows an eased ratio (plus whole loops added).
    public class Tweener : Tween
    {
        readonly Func<Tweener, Action<float, int>> m_Setup;
        Action<float, int> m_Apply;

        internal Tweener(float duration, object target, Func<Tweener, Action<float, int>> setup)
        {
            m_Duration = Math.Max(duration, 0f);
            m_Target = target;
            m_Setup = setup;
        }

        internal override void Startup() { m_Apply = m_Setup(this); }

        internal override void Render(float time, int increments, bool callbacks) { m_Apply(EasedRatio(time), increments); }
    }

    // Tweens, callbacks and intervals laid on one timeline, which its own ease, delay and loops play.
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float m_Time;
            public Tween m_Tween;
            public TweenCallback m_Callback;
            public bool m_Fired;
        }

        readonly List<Item> m_Items = new List<Item>();
        float m_LastInsertTime;
        float m_LocalTime;

        internal Sequence() { m_Ease = Ease.Linear; }

        public Sequence Append(Tween t) { return Insert(m_Duration, t); }
        public Sequence Join(Tween t) { return Insert(m_LastInsertTime, t); }
        public Sequence Prepend(Tween t) { Shift(Length(t)); return Insert(0f, t); }
        public Sequence AppendCallback(TweenCallback callback) { return InsertCallback(m_Duration, callback); }
        public Sequence PrependCallback(TweenCallback callback) { return InsertCallback(0f, callback); }
        public Sequence AppendInterval(float interval) { m_Duration += interval; return this; }
        public Sequence PrependInterval(float interval) { Shift(interval); return this; }

        public Sequence Insert(float atPosition, Tween t)
        {
            TweenManager.Remove(t);
            t.m_Parent = this;
            t.m_Playing = true;
            if (t.m_Loops < 0) t.m_Loops = 1;
            Add(new Item { m_Time = atPosition, m_Tween = t });
            m_LastInsertTime = atPosition;
            m_Duration = Math.Max(m_Duration, atPosition + Length(t));
            return this;
        }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            Add(new Item { m_Time = atPosition, m_Callback = callback });
            m_Duration = Math.Max(m_Duration, atPosition);
            return this;
        }

        static float Length(Tween t) { return t.m_Delay + t.m_Duration * Math.Max(t.m_Loops, 1); }

        void Add(Item item)
        {
            int index = m_Items.Count;
            while (index > 0 && m_Items[index - 1].m_Time > item.m_Time) index--;
            m_Items.Insert(index, item);
        }

        void Shift(float by)
        {
            foreach (var item in m_Items) item.m_Time += by;
            m_Duration += by;
            m_LastInsertTime += by;
        }

        internal override void Startup() { }

        internal override void Render(float time, int increments, bool callbacks)
        {
            float local = m_Duration * EasedRatio(time);
            bool forward = local >= m_LocalTime;
            m_LocalTime = local;
            for (int n = 0; n < m_Items.Count && m_Active; n++)
            {
                var item = m_Items[forward ? n : m_Items.Count - 1 - n];
                if (item.m_Tween != null)
                {
                    item.m_Tween.m_ParentIncrements = increments;
                    item.m_Tween.Goto(local - item.m_Time, callbacks);
                }
                else if (forward && !item.m_Fired && local >= item.m_Time)
                {
                    item.m_Fired = true;
                    if (callbacks && item.m_Callback != null) item.m_Callback();
                }
                else if (!forward && item.m_Fired && (local < item.m_Time || local <= 0f))
                {
                    item.m_Fired = false;
                }
            }
        }

        // A restarting loop first takes its tweens back to their start, the last one first.
        internal override void BeginLoop(int loop)
        {
            if (m_LoopType == LoopType.Yoyo) return;
            int increments = m_ParentIncrements + (m_LoopType == LoopType.Incremental ? loop : 0);
            for (int i = m_Items.Count - 1; i >= 0; i--)
            {
                var item = m_Items[i];
                item.m_Fired = false;
                if (item.m_Tween == null) continue;
                item.m_Tween.m_ParentIncrements = increments;
                item.m_Tween.Goto(0f, false);
            }
            m_LocalTime = 0f;
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var item in m_Items)
            {
                if (item.m_Tween != null) item.m_Tween.Deactivate();
            }
        }
    }
}
