// Stand-in for DOTween (DG.Tweening): To, DOMoveY, DORotate, SetLoops, SetEase, Kill, advanced by the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only four of DOTween's eases exist here, and Evaluate treats any ease other than Linear or
    /// InOutSine as OutQuad.
    /// </summary>
    public enum Ease
    {
        Unset, Linear, InOutSine, OutQuad
    }

    public enum LoopType
    {
        Restart, Yoyo
    }

    /// <summary>
    /// Only two of DOTween's rotate modes exist here; FastBeyond360 and WorldAxisAdd are absent.
    /// </summary>
    public enum RotateMode
    {
        Fast, LocalAxisAdd
    }

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.Unset;
        internal Transform target;
        internal bool killed;
        internal bool additive;       // apply gets the change since the last step, not the progress
        internal Action<float> apply; // progress 0..1 from start to end value
        private float elapsed;
        private float last;
        private int loop;

        internal Tween()
        {
        }

        /// <summary>
        /// This takes no complete argument and only marks the tween, which is dropped at the next
        /// Tick. DOTween's Kill(complete) can first jump the tween to its end.
        /// </summary>
        public void Kill()
        {
            killed = true;
        }

        internal bool TargetGone
        {
            get { return !ReferenceEquals(target, null) && target == null; }
        }

        // False once all loops are done.
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            while (elapsed + 1e-5f >= duration)
            {
                Step(1f);
                loop++;
                elapsed = duration > 0f ? Math.Max(elapsed - duration, 0f) : 0f;
                if (loops >= 0 && loop >= loops)
                {
                    return false;
                }
                if (loopType == LoopType.Restart)
                {
                    last = 0f;
                }
                if (duration <= 0f)
                {
                    return true;
                }
            }
            Step(elapsed / duration);
            return true;
        }

        private void Step(float fraction)
        {
            float p = loopType == LoopType.Yoyo && loop % 2 == 1 ? Evaluate(ease, 1f - fraction) : Evaluate(ease, fraction);
            apply(additive ? p - last : p);
            last = p;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutSine:
                    return (1f - MathF.Cos(t * MathF.PI)) / 2f;
                default: // OutQuad, also for Unset
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public class Tweener : Tween
    {
    }

    /// <summary>
    /// This class is empty here, so it cannot chain tweens as a DOTween Sequence does.
    /// </summary>
    public class Sequence : Tween
    {
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = getter();
            return Add(new Tweener { apply = p => setter(start + (endValue - start) * p) }, duration, null);
        }

        internal static Tweener Add(Tweener t, float duration, Transform target)
        {
            t.duration = duration;
            t.target = target;
            tweens.Add(t);
            return t;
        }

        // Scaled time, so timeScale 0 holds every tween where it is.
        internal static void Tick(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                bool alive = !t.killed && !t.TargetGone;
                if (alive && deltaTime > 0f)
                {
                    try
                    {
                        alive = t.Advance(deltaTime);
                    }
                    catch (Exception e)
                    {
                        Engine.LogException(e);
                        alive = false;
                    }
                }
                if (!alive)
                {
                    t.killed = true;
                    tweens.Remove(t);
                }
            }
        }

        internal static void Reset()
        {
            tweens.Clear();
        }
    }

    public static class TweenExtensions
    {
        public static Tweener DOMoveY(this Transform transform, float endValue, float duration)
        {
            float start = transform.position.y;
            return DOTween.Add(new Tweener
            {
                apply = p =>
                {
                    Vector3 pos = transform.position;
                    pos.y = start + (endValue - start) * p;
                    transform.position = pos;
                }
            }, duration, transform);
        }

        // LocalAxisAdd adds endValue (euler degrees) piece by piece, so Restart loops keep turning;
        // Fast turns the shortest way to the target rotation.
        public static Tweener DORotate(this Transform transform, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new Tweener { additive = mode == RotateMode.LocalAxisAdd };
            if (mode == RotateMode.LocalAxisAdd)
            {
                t.apply = d => transform.localRotation = transform.localRotation * Quaternion.Euler(endValue * d);
            }
            else
            {
                Quaternion start = transform.rotation;
                Quaternion end = Quaternion.Euler(endValue);
                t.apply = p => transform.rotation = Quaternion.SlerpUnclamped(start, end, p);
            }
            return DOTween.Add(t, duration, transform);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }
    }
}
