// Stand-in for DOTween's chained settings and controls on a tween (DOTween, a third-party package, is not part of this project).
// Settings return the tween, so calls chain as the game writes them; so do Rewind, Play and Pause.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_Loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.m_LoopType = loopType; return t.SetLoops(loops); }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.m_IsRelative = isRelative; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.m_AutoKill = autoKillOnCompletion; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.m_OnStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.m_OnPlay = action; return t; }
        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween { t.m_OnPause = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.m_OnUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_OnComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.m_OnKill = action; return t; }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) { return t.m_Active; }
        public static bool IsPlaying(this Tween t) { return t.isPlaying; }

        // A tween nested in a Sequence is the sequence's to control: these leave it alone.
        public static T Play<T>(this T t) where T : Tween
        {
            if (t.m_Active && t.m_Parent == null && !t.m_Complete) t.m_Playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (!t.m_Active || t.m_Parent != null || !t.m_Playing) return t;
            t.m_Playing = false;
            t.m_PlayFired = false;
            if (t.m_OnPause != null) t.m_OnPause();
            return t;
        }

        public static void TogglePause(this Tween t)
        {
            if (t.m_Playing) t.Pause();
            else t.Play();
        }

        // Back to the start, paused.
        public static T Rewind<T>(this T t, bool includeDelay = true) where T : Tween
        {
            if (!t.m_Active || t.m_Parent != null) return t;
            t.Goto(includeDelay ? 0f : t.m_Delay, false);
            t.m_Complete = false;
            t.m_Playing = false;
            t.m_PlayFired = false;
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true) { t.Rewind(includeDelay).Play(); }

        // To the end (of the current loop, when the loops never end), firing the callbacks on the way.
        public static void Complete(this Tween t)
        {
            if (!t.m_Active || t.m_Parent != null) return;
            if (!t.Infinite) t.Goto(t.EndPosition, true);
            else t.Goto(t.m_Delay + t.m_Duration * ((int)(System.Math.Max(t.m_Position - t.m_Delay, 0f) / t.m_Duration) + 1), true);
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.m_Active || t.m_Parent != null) return;
            if (complete) t.Complete();
            if (!t.m_Active) return;
            t.Deactivate();
            TweenManager.Remove(t);
            if (t.m_OnKill != null) t.m_OnKill();
        }
    }
}
