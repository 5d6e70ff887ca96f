// Stand-in for DOTween's eases, DG.Tweening.Ease and DG.Tweening.Core.Easing.EaseManager (DOTween, a third-party package, is not part of this project).
// The classic ease curves (Penner's equations), as functions of time over duration; like those, they are not clamped.
using System;

namespace DG.Tweening
{
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);

    public enum Ease
    {
        Unset,
        Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        const float DefaultOvershoot = 1.70158f;
        const float HalfPi = (float)(Math.PI / 2);
        const float TwoPi = (float)(Math.PI * 2);

        public static EaseFunction ToEaseFunction(Ease ease)
        {
            return (time, duration, overshootOrAmplitude, period) => Evaluate(ease, null, time, duration, overshootOrAmplitude, period);
        }

        public static float Evaluate(Ease easeType, EaseFunction customEase, float time, float duration, float overshootOrAmplitude = DefaultOvershoot, float period = 0f)
        {
            if (customEase != null) return customEase(time, duration, overshootOrAmplitude, period);
            if (duration <= 0f) return 1f;
            float x = time / duration, s = overshootOrAmplitude;
            switch (easeType)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - Cos(x * HalfPi);
                case Ease.OutSine: return Sin(x * HalfPi);
                case Ease.InOutSine: return -0.5f * (Cos(x * (float)Math.PI) - 1f);
                case Ease.InQuad: return x * x;
                case Ease.Unset:
                case Ease.OutQuad: return -x * (x - 2f);
                case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : -2f * x * x + 4f * x - 1f;
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: return Pow(x - 1f, 3) + 1f;
                case Ease.InOutCubic: return x < 0.5f ? 4f * Pow(x, 3) : 0.5f * Pow(2f * x - 2f, 3) + 1f;
                case Ease.InQuart: return Pow(x, 4);
                case Ease.OutQuart: return 1f - Pow(x - 1f, 4);
                case Ease.InOutQuart: return x < 0.5f ? 8f * Pow(x, 4) : 1f - 8f * Pow(x - 1f, 4);
                case Ease.InQuint: return Pow(x, 5);
                case Ease.OutQuint: return Pow(x - 1f, 5) + 1f;
                case Ease.InOutQuint: return x < 0.5f ? 16f * Pow(x, 5) : 16f * Pow(x - 1f, 5) + 1f;
                case Ease.InExpo: return x == 0f ? 0f : Pow2(10f * (x - 1f));
                case Ease.OutExpo: return x == 1f ? 1f : 1f - Pow2(-10f * x);
                case Ease.InOutExpo:
                    if (x == 0f || x == 1f) return x;
                    return x < 0.5f ? 0.5f * Pow2(20f * x - 10f) : 1f - 0.5f * Pow2(-20f * x + 10f);
                case Ease.InCirc: return 1f - Sqrt(1f - x * x);
                case Ease.OutCirc: return Sqrt(1f - (x - 1f) * (x - 1f));
                case Ease.InOutCirc: return x < 0.5f ? 0.5f * (1f - Sqrt(1f - 4f * x * x)) : 0.5f * (Sqrt(1f - (2f * x - 2f) * (2f * x - 2f)) + 1f);
                case Ease.InBack: return x * x * ((s + 1f) * x - s);
                case Ease.OutBack: return (x - 1f) * (x - 1f) * ((s + 1f) * (x - 1f) + s) + 1f;
                case Ease.InOutBack:
                    s *= 1.525f;
                    if (x < 0.5f) return 0.5f * (2f * x) * (2f * x) * ((s + 1f) * 2f * x - s);
                    float u = 2f * x - 2f;
                    return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                case Ease.InElastic: return Elastic(x, duration, s, period, 0.3f, 0);
                case Ease.OutElastic: return Elastic(x, duration, s, period, 0.3f, 1);
                case Ease.InOutElastic: return Elastic(x, duration, s, period, 0.45f, 2);
                case Ease.InBounce: return 1f - OutBounce(1f - x);
                case Ease.OutBounce: return OutBounce(x);
                case Ease.InOutBounce: return x < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * x)) : 0.5f * OutBounce(2f * x - 1f) + 0.5f;
                default: return x;
            }
        }

        // kind: 0 in, 1 out, 2 in-out. The period is in the time's units (0: a share of the duration); an amplitude under 1 counts as 1.
        static float Elastic(float x, float duration, float amplitude, float period, float defaultPeriod, int kind)
        {
            if (x == 0f || x == 1f) return x;
            float p = period == 0f ? defaultPeriod : period / duration;
            float a = Math.Max(amplitude, 1f);
            float shift = p / TwoPi * (float)Math.Asin(1f / a);
            if (kind == 1) return a * Pow2(-10f * x) * Sin((x - shift) * TwoPi / p) + 1f;
            float u = kind == 0 ? x - 1f : 2f * x - 1f;
            if (kind == 0) return -(a * Pow2(10f * u) * Sin((u - shift) * TwoPi / p));
            if (u < 0f) return -0.5f * a * Pow2(10f * u) * Sin((u - shift) * TwoPi / p);
            return 0.5f * a * Pow2(-10f * u) * Sin((u - shift) * TwoPi / p) + 1f;
        }

        static float OutBounce(float x)
        {
            const float k = 7.5625f, d = 2.75f;
            if (x < 1f / d) return k * x * x;
            if (x < 2f / d) { x -= 1.5f / d; return k * x * x + 0.75f; }
            if (x < 2.5f / d) { x -= 2.25f / d; return k * x * x + 0.9375f; }
            x -= 2.625f / d;
            return k * x * x + 0.984375f;
        }

        static float Sin(float v) { return (float)Math.Sin(v); }
        static float Cos(float v) { return (float)Math.Cos(v); }
        static float Sqrt(float v) { return (float)Math.Sqrt(v); }
        static float Pow(float v, int n) { return (float)Math.Pow(v, n); }
        static float Pow2(float v) { return (float)Math.Pow(2, v); }
    }
}
