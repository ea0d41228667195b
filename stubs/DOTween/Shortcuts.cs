// Stand-in for DOTween (DG.Tweening): the shortcut tweens on engine objects and the tween settings/control extensions.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new ValueTween<Vector3>(target, () => target.position, v => target.position = v,
                (s, e) => Snap(Lerp(s, endValue, e), snapping), duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new ValueTween<float>(target, () => target.position.x,
                x => target.position = new Vector3(x, target.position.y, target.position.z),
                (s, e) => Snap(s + (endValue - s) * e, snapping), duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new ValueTween<float>(target, () => target.position.y,
                y => target.position = new Vector3(target.position.x, y, target.position.z),
                (s, e) => Snap(s + (endValue - s) * e, snapping), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTween<Vector3>(target, () => target.localScale, v => target.localScale = v,
                (s, e) => Lerp(s, endValue, e), duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return new ValueTween<float>(target, () => target.localScale.y,
                y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z),
                (s, e) => s + (endValue - s) * e, duration);
        }

        // Fast turns each axis the short way; FastBeyond360 goes from the current angles to the given ones as they are.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new ValueTween<Vector3>(target, () => target.localRotation.eulerAngles,
                v => target.localRotation = Quaternion.Euler(v),
                (s, e) => Lerp(s, mode == RotateMode.Fast ? s + new Vector3(Short(endValue.x - s.x), Short(endValue.y - s.y), Short(endValue.z - s.z)) : endValue, e),
                duration);
        }

        // Swings around the start rotation with a fading amplitude and comes back to it.
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return new ValueTween<Vector3>(target, () => target.localRotation.eulerAngles,
                v => target.localRotation = Quaternion.Euler(v),
                (s, e) =>
                {
                    float k = (float)Math.Sin(e * vibrato * Math.PI);
                    return s + punch * ((k < 0 ? k * elasticity : k) * (1 - e));
                },
                duration);
        }

        // Jitters the scale through random offsets (fading when asked) and comes back to the start scale.
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            // randomness is ignored here: each offset is drawn uniformly per axis in [-f, f],
            // whereas DOTween uses randomness to vary the shake direction.
            int n = Math.Max(2, (int)Math.Round(vibrato * duration));
            Vector3[] offsets = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float f = strength * (fadeOut ? 1f - (float)i / n : 1f);
                offsets[i] = new Vector3(UnityEngine.Random.Range(-f, f), UnityEngine.Random.Range(-f, f), UnityEngine.Random.Range(-f, f));
            }
            Tweener t = new ValueTween<Vector3>(target, () => target.localScale, v => target.localScale = v,
                (s, e) =>
                {
                    int i = Math.Min(n - 1, (int)(e * n));
                    return s + Lerp(offsets[i], offsets[i + 1], e * n - i);
                },
                duration);
            t.ease = Ease.Linear;
            return t;
        }

        // Moves the position through the waypoints (from where it is), at even speed along the way.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D)
        {
            return new ValueTween<Vector3>(target, () => target.position, v => target.position = v,
                (s, e) => PathPoint(s, path, pathType, e), duration);
        }

        private static Vector3 PathPoint(Vector3 start, Vector3[] path, PathType type, float e)
        {
            int n = path.Length;
            if (n == 0)
            {
                return start;
            }
            float total = 0f;
            for (int i = 0; i < n; i++)
            {
                total += (Point(start, path, i + 1) - Point(start, path, i)).magnitude;
            }
            float d = total * Math.Max(0f, Math.Min(1f, e));
            int seg = 0;
            float len = (Point(start, path, 1) - start).magnitude;
            while (seg < n - 1 && d > len)
            {
                d -= len;
                seg++;
                len = (Point(start, path, seg + 1) - Point(start, path, seg)).magnitude;
            }
            float u = len > 0 ? Math.Min(1f, d / len) : 1f;
            Vector3 p1 = Point(start, path, seg), p2 = Point(start, path, seg + 1);
            if (type == PathType.Linear)
            {
                return Lerp(p1, p2, u);
            }
            Vector3 p0 = Point(start, path, Math.Max(0, seg - 1)), p3 = Point(start, path, Math.Min(n, seg + 2));
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
        }

        private static Vector3 Point(Vector3 start, Vector3[] path, int i)
        {
            return i == 0 ? start : path[i - 1];
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        internal static float Snap(float v, bool snapping)
        {
            return snapping ? (float)Math.Round(v) : v;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
        }

        private static float Short(float delta)
        {
            delta %= 360f;
            return delta > 180f ? delta - 360f : delta < -180f ? delta + 360f : delta;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new ValueTween<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = v,
                (s, e) => new Vector2(ShortcutExtensions.Snap(s.x + (endValue.x - s.x) * e, snapping), ShortcutExtensions.Snap(s.y + (endValue.y - s.y) * e, snapping)),
                duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return new ValueTween<Color>(target, () => target.color, c => target.color = c,
                (s, e) => new Color(s.r + (endValue.r - s.r) * e, s.g + (endValue.g - s.g) * e, s.b + (endValue.b - s.b) * e, s.a + (endValue.a - s.a) * e),
                duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new ValueTween<float>(target, () => target.alpha, a => target.alpha = a, (s, e) => s + (endValue - s) * e, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = Math.Max(0f, Math.Min(1f, endValue));
            return new ValueTween<float>(target, () => target.fillAmount, f => target.fillAmount = f, (s, e) => s + (endValue - s) * e, duration);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return new ValueTween<float>(target, () => target.value, v => target.value = v,
                (s, e) => ShortcutExtensions.Snap(s + (endValue - s) * e, snapping), duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.locked && !t.sequenced)
            {
                t.delay = delay;
            }
            return t;
        }

        // -1 loops forever; 0 counts as 1.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (!t.locked && !t.sequenced)
            {
                t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.Add(s.duration, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s.Add(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AddInterval(interval);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // Stops the tween (a nested one is controlled by its sequence); with complete it first jumps to its end and calls OnComplete.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active || t.sequenced)
            {
                return;
            }
            t.Stop();
            if (complete)
            {
                try
                {
                    t.GotoEnd();
                    if (t.onComplete != null)
                    {
                        t.onComplete();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Tweens play as soon as they are made; Pause holds one where it is until Play resumes it.
        public static T Play<T>(this T t) where T : Tween
        {
            t.paused = false;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            t.paused = true;
            return t;
        }
    }
}
