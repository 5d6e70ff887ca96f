// Stand-in for DOTween's shortcuts on Transform and Material, and its paths (DOTween, a third-party package, is not part of this project).
// Each shortcut is a value tween on the tween core (DOTween.To) with the object as its target, or, for rotations,
// punches, shakes and paths, a tween whose setup reads the start and returns how to show an eased ratio.
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public enum RotateMode
    {
        Fast,
        FastBeyond360,
        WorldAxisAdd,
        LocalAxisAdd
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Ignore,
        Full3D,
        TopDown2D,
        Sidescroller2D
    }

    public static class ShortcutExtensions
    {
        // --- Transform: position and scale ---

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return Vector(t, () => t.position, v => t.position = v, endValue, duration, snapping); }
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, () => t.position, v => t.position = v, 0, endValue, duration, snapping); }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, () => t.position, v => t.position = v, 1, endValue, duration, snapping); }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) { return Vector(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping); }
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, () => t.localPosition, v => t.localPosition = v, 0, endValue, duration, snapping); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, () => t.localPosition, v => t.localPosition = v, 1, endValue, duration, snapping); }
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, () => t.localPosition, v => t.localPosition = v, 2, endValue, duration, snapping); }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return Vector(t, () => t.localScale, v => t.localScale = v, endValue, duration, false); }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(Vector3.one * endValue, duration); }
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) { return Axis(t, () => t.localScale, v => t.localScale = v, 0, endValue, duration, false); }
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) { return Axis(t, () => t.localScale, v => t.localScale = v, 1, endValue, duration, false); }
        public static Tweener DOScaleZ(this Transform t, float endValue, float duration) { return Axis(t, () => t.localScale, v => t.localScale = v, 2, endValue, duration, false); }

        static Tweener Vector(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration, bool snapping)
        {
            return DOTween.To(() => get(), v => set(snapping ? Round(v) : v), endValue, duration, t);
        }

        static Tweener Axis(Transform t, Func<Vector3> get, Action<Vector3> set, int axis, float endValue, float duration, bool snapping)
        {
            return DOTween.To(() => get()[axis], x =>
            {
                Vector3 v = get();
                v[axis] = snapping ? Mathf.Round(x) : x;
                set(v);
            }, endValue, duration, t);
        }

        static Vector3 Round(Vector3 v) { return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)); }

        // --- Transform: rotation ---

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) { return Rotate(t, () => t.rotation, q => t.rotation = q, endValue, duration, mode); }
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) { return Rotate(t, () => t.localRotation, q => t.localRotation = q, endValue, duration, mode); }

        // Fast: to the end angles by the shorter way round on each axis. FastBeyond360: through the angles as given.
        // AxisAdd: the given angles added about the object's own (local) or the world's axes.
        static Tweener Rotate(Transform t, Func<Quaternion> get, Action<Quaternion> set, Vector3 endValue, float duration, RotateMode mode)
        {
            return new Tweener(duration, t, tween =>
            {
                Quaternion q0 = get();
                if (mode == RotateMode.LocalAxisAdd) return (r, loops) => set(q0 * Quaternion.Euler(endValue * (r + loops)));
                if (mode == RotateMode.WorldAxisAdd) return (r, loops) => set(Quaternion.Euler(endValue * (r + loops)) * q0);
                Vector3 e0 = q0.eulerAngles;
                Vector3 change = tween.m_IsRelative ? endValue : endValue - e0;
                if (mode == RotateMode.Fast && !tween.m_IsRelative) change = new Vector3(Mathf.DeltaAngle(0f, change.x), Mathf.DeltaAngle(0f, change.y), Mathf.DeltaAngle(0f, change.z));
                return (r, loops) => set(Quaternion.Euler(e0 + change * (r + loops)));
            });
        }

        // --- Transform: punches and shakes, offsets from the start that end back at it ---

        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Offset(t, () => t.localPosition, v => t.localPosition = v, duration, r => punch * PunchWave(r, vibrato, elasticity));
        }

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Offset(t, () => t.localScale, v => t.localScale = v, duration, r => punch * PunchWave(r, vibrato, elasticity));
        }

        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var points = ShakePoints(duration, Vector3.one * strength, vibrato, randomness, fadeOut);
            return Offset(t, () => t.localPosition, v => t.localPosition = snapping ? Round(v) : v, duration, r => Along(points, r));
        }

        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            var points = ShakePoints(duration, Vector3.one * strength, vibrato, randomness, fadeOut);
            return Offset(t, () => t.localScale, v => t.localScale = v, duration, r => Along(points, r));
        }

        public static Tweener DOShakeRotation(this Transform t, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return t.DOShakeRotation(duration, Vector3.one * strength, vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            var points = ShakePoints(duration, strength, vibrato, randomness, fadeOut);
            return new Tweener(duration, t, tween =>
            {
                Quaternion q0 = t.localRotation;
                return (r, loops) => t.localRotation = q0 * Quaternion.Euler(Along(points, r));
            });
        }

        static Tweener Offset(Transform t, Func<Vector3> get, Action<Vector3> set, float duration, Func<float, Vector3> offset)
        {
            return new Tweener(duration, t, tween =>
            {
                Vector3 v0 = get();
                return (r, loops) => set(v0 + offset(r));
            });
        }

        // vibrato + 1 swings, out along the punch and back beyond the start (elasticity of the way), dying away to the start.
        static float PunchWave(float r, int vibrato, float elasticity)
        {
            r = Mathf.Clamp01(r);
            int swings = Math.Max(vibrato, 1) + 1;
            float firstPeak = 0.5f / swings;
            float wave = Mathf.Sin(Mathf.PI * swings * r);
            float decay = r <= firstPeak ? 1f : 1f - (r - firstPeak) / (1f - firstPeak);
            return wave * decay * (wave < 0f ? Mathf.Clamp01(elasticity) : 1f);
        }

        // About vibrato points a second, each turned from the opposite of the last by up to randomness degrees, ending at zero.
        static Vector3[] ShakePoints(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int count = Math.Max(2, Mathf.RoundToInt(vibrato * duration));
            var points = new Vector3[count + 1];
            Vector3 direction = Random.insideUnitSphere.normalized;
            if (direction == Vector3.zero) direction = Vector3.up;
            for (int i = 1; i < count; i++)
            {
                Vector3 axis = Random.insideUnitSphere;
                if (axis.sqrMagnitude < 1E-06f) axis = Vector3.forward;
                direction = Quaternion.AngleAxis(Random.Range(-randomness, randomness), axis) * -direction;
                points[i] = Vector3.Scale(direction, strength) * (fadeOut ? 1f - (float)i / count : 1f);
            }
            return points;
        }

        static Vector3 Along(Vector3[] points, float r)
        {
            float at = Mathf.Clamp01(r) * (points.Length - 1);
            int i = Math.Min((int)at, points.Length - 2);
            return Vector3.LerpUnclamped(points[i], points[i + 1], at - i);
        }

        // --- Transform: paths ---

        // Moves through the waypoints from where the object is, at an even speed along the curve.
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            return new PathTween(t, path, duration, pathType);
        }

        // The object faces lookAhead (a share of the path) ahead, its forwardDirection axis along the path.
        public static Tweener SetLookAt(this Tweener t, float lookAhead, Vector3? forwardDirection = null, Vector3? up = null)
        {
            var path = t as PathTween;
            if (path != null)
            {
                path.m_LookAhead = lookAhead;
                path.m_Forward = forwardDirection ?? Vector3.forward;
                path.m_Up = up ?? Vector3.up;
            }
            return t;
        }

        sealed class PathTween : Tweener
        {
            internal float m_LookAhead = -1f;
            internal Vector3 m_Forward, m_Up;

            internal PathTween(Transform t, Vector3[] waypoints, float duration, PathType type) : base(duration, t, tween => ((PathTween)tween).Setup(t, waypoints, type)) { }

            Action<float, int> Setup(Transform t, Vector3[] waypoints, PathType type)
            {
                var points = new Vector3[waypoints.Length + 1];
                points[0] = t.position;
                Array.Copy(waypoints, 0, points, 1, waypoints.Length);
                var path = new Path(points, type);
                Vector3 lap = points[points.Length - 1] - points[0];
                return (r, loops) =>
                {
                    r = Mathf.Clamp01(r);
                    Vector3 here = path.At(r);
                    t.position = here + lap * loops;
                    if (m_LookAhead < 0f) return;
                    Vector3 direction = r + m_LookAhead <= 1f ? path.At(r + m_LookAhead) - here : here - path.At(Math.Max(r - m_LookAhead, 0f));
                    if (direction.sqrMagnitude < 1E-10f) return;
                    t.rotation = Quaternion.LookRotation(direction, m_Up) * Quaternion.Inverse(Quaternion.LookRotation(m_Forward, m_Up));
                };
            }
        }

        // A curve sampled into short straight pieces, so a share of the whole length finds its point.
        sealed class Path
        {
            const int Steps = 16;
            readonly Vector3[] m_Samples;
            readonly float[] m_Lengths;

            internal Path(Vector3[] points, PathType type)
            {
                int segments = points.Length - 1, steps = type == PathType.CatmullRom ? Steps : 1;
                m_Samples = new Vector3[segments * steps + 1];
                m_Lengths = new float[m_Samples.Length];
                m_Samples[0] = points[0];
                for (int s = 0; s < segments; s++)
                {
                    Vector3 p0 = s > 0 ? points[s - 1] : 2f * points[0] - points[1];
                    Vector3 p3 = s + 2 < points.Length ? points[s + 2] : 2f * points[s + 1] - points[s];
                    for (int k = 1; k <= steps; k++)
                    {
                        float u = (float)k / steps;
                        int i = s * steps + k;
                        m_Samples[i] = steps == 1 ? points[s + 1] : CatmullRom(p0, points[s], points[s + 1], p3, u);
                        m_Lengths[i] = m_Lengths[i - 1] + Vector3.Distance(m_Samples[i - 1], m_Samples[i]);
                    }
                }
            }

            static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u)
            {
                return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
            }

            internal Vector3 At(float share)
            {
                float total = m_Lengths[m_Lengths.Length - 1];
                if (m_Samples.Length < 2 || total <= 0f) return m_Samples[m_Samples.Length - 1];
                float length = share * total;
                int i = Array.BinarySearch(m_Lengths, length);
                if (i >= 0) return m_Samples[i];
                i = Math.Max(~i, 1);
                if (i >= m_Samples.Length) return m_Samples[m_Samples.Length - 1];
                float piece = m_Lengths[i] - m_Lengths[i - 1];
                return Vector3.LerpUnclamped(m_Samples[i - 1], m_Samples[i], piece > 0f ? (length - m_Lengths[i - 1]) / piece : 1f);
            }
        }

        // --- Material ---

        public static Tweener DOColor(this Material m, Color endValue, float duration)
        {
            return DOTween.To(() => m.color, c => m.color = c, endValue, duration, m);
        }

        public static Tweener DOFade(this Material m, float endValue, float duration)
        {
            return Alpha(m, () => m.color, c => m.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Material m, float endValue, string property, float duration)
        {
            return Alpha(m, () => m.GetColor(property), c => m.SetColor(property, c), endValue, duration);
        }

        public static Tweener DOFloat(this Material m, float endValue, string property, float duration)
        {
            return DOTween.To(() => m.GetFloat(property), x => m.SetFloat(property, x), endValue, duration, m);
        }

        public static Tweener DOOffset(this Material m, Vector2 endValue, float duration)
        {
            return DOTween.To(() => m.mainTextureOffset, v => m.mainTextureOffset = v, endValue, duration, m);
        }

        static Tweener Alpha(Material m, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            return DOTween.To(() => get().a, a =>
            {
                Color c = get();
                c.a = a;
                set(c);
            }, endValue, duration, m);
        }
    }
}
