// Stand-in for DOTween's entry points, DG.Tweening.DOTween, and its update loop (DOTween, a third-party package, is not part of this project).
// Tweens play on the engine's frame loop: a hidden DontDestroyOnLoad object, made on first use (again if it was
// destroyed), moves every playing tween by the scaled frame time in its Update. An engine reset kills every tween.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) { return To(getter, setter, endValue, duration, null); }

        // The shortcuts' forms: a value tween of an object's property, with the object as its target.
        internal static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration, object target) { return Value(getter, setter, endValue, duration, target, (a, b) => a - b, (a, c, r) => a + c * r); }
        internal static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration, object target) { return Value(getter, setter, endValue, duration, target, (a, b) => a - b, (a, c, r) => a + c * r); }
        internal static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, object target) { return Value(getter, setter, endValue, duration, target, (a, b) => a - b, (a, c, r) => a + c * r); }
        internal static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration, object target) { return Value(getter, setter, endValue, duration, target, (a, b) => a - b, (a, c, r) => a + c * r); }

        // The core of every value tween: start read at startup, change = end - start (or end itself when relative).
        static Tweener Value<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, object target, Func<T, T, T> subtract, Func<T, T, float, T> at)
        {
            return new Tweener(duration, target, tween =>
            {
                T start = getter();
                T change = tween.m_IsRelative ? endValue : subtract(endValue, start);
                return (ratio, loops) => setter(at(start, change, ratio + loops));
            });
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Driver;

        static TweenManager() { EngineHost.Resetting += KillAll; }

        internal static void Add(Tween tween)
        {
            s_Tweens.Add(tween);
            if (s_Driver != null) return;
            var go = new GameObject("[DOTween]");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Driver = go.AddComponent<DOTweenComponent>();
        }

        internal static void Remove(Tween tween) { s_Tweens.Remove(tween); }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in s_Tweens.ToArray())
            {
                if (!tween.m_Active || !tween.m_Playing) continue;
                var target = tween.m_Target as UnityEngine.Object;
                if (!ReferenceEquals(target, null) && target == null) tween.Kill();
                else tween.Goto(tween.m_Position + deltaTime, true);
            }
        }

        static void KillAll()
        {
            foreach (var tween in s_Tweens) tween.Deactivate();
            s_Tweens.Clear();
            s_Driver = null;
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() { TweenManager.Update(Time.deltaTime); }
    }
}
