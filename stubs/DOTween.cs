// Stand-in for the DOTween tweening library: only the members the game calls, run on the stand-in engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Kept for the callers; every tween moves linearly and ends exactly on its end value.
    public enum Ease
    {
        Linear,
        InBack,
        OutBack,
        InBounce,
        OutBounce
    }

    public static class DOTween
    {
        public static void Init(bool recycleAllByDefault)
        {
            // recycleAllByDefault is ignored here; in DOTween it sets whether tweens are recycled
            // by default.
            TweenManager.Touch();
        }

        public static Sequence Sequence()
        {
            TweenManager.Touch();
            return new Sequence();
        }
    }

    // Tweens added to a sequence start at their insert time, counted from the moment they were created.
    public class Sequence
    {
        private float lastInsertTime;

        public Sequence Insert(float atTime, Tween tween)
        {
            tween.delay += atTime;
            lastInsertTime = atTime;
            return this;
        }

        public Sequence Join(Tween tween)
        {
            tween.delay += lastInsertTime;
            return this;
        }
    }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal float delay;
        internal float time;
        internal int loops = 1;
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;
        internal bool started;
        internal bool killed;

        protected Tween(UnityEngine.Object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            TweenManager.Add(this);
        }

        internal abstract void Capture();

        internal abstract void Apply(float progress);

        internal abstract void Rewind();

        // Advances the tween; true when it has reached its end.
        internal bool Step(float deltaTime)
        {
            time += deltaTime;
            if (!started)
            {
                if (time < delay)
                {
                    return false;
                }
                started = true;
                time -= delay;
                Capture();
            }
            if (duration <= 0f)
            {
                return true;
            }
            if (loops != -1 && time >= duration * Math.Max(loops, 1))
            {
                return true;
            }
            Apply((time % duration) / duration);
            return false;
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<Vector3> getter;
        private readonly Action<Vector3> setter;
        private readonly Func<Vector3, float, Vector3> evaluate;
        private Vector3 startValue;

        // evaluate(start, progress) gives the value at progress 0..1; at 1 it must be the exact end value.
        internal Tweener(UnityEngine.Object target, float duration, Func<Vector3> getter, Action<Vector3> setter,
            Func<Vector3, float, Vector3> evaluate) : base(target, duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.evaluate = evaluate;
        }

        internal override void Capture()
        {
            startValue = getter();
        }

        internal override void Apply(float progress)
        {
            setter(evaluate(startValue, progress));
        }

        internal override void Rewind()
        {
            setter(startValue);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // The ease is stored but Step never reads it, whereas DOTween shapes progress by it,
            // so OutBack and the bounce eases here neither overshoot nor bounce.
            t.ease = ease;
            return t;
        }

        // -1 repeats until the tween is killed.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            // Adds to any delay already set; DOTween's SetDelay sets it, so two calls keep the
            // last value there but sum here.
            t.delay += delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Host.TweenUpdate = Update;
            Host.TweenClear = Clear;
        }

        internal static void Touch()
        {
        }

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        // Tweens made during this update (e.g. in an OnComplete) start on the next one.
        internal static void Update(float deltaTime)
        {
            Tween[] current = tweens.ToArray();
            foreach (Tween t in current)
            {
                if (t.killed)
                {
                    continue;
                }
                if (!t.target)
                {
                    t.killed = true;
                    continue;
                }
                bool done;
                try
                {
                    done = t.Step(deltaTime);
                    if (done)
                    {
                        t.Apply(1f);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Tween failed: " + e);
                    t.killed = true;
                    continue;
                }
                if (!done)
                {
                    continue;
                }
                // Still listed while OnComplete runs, so a DORewind there can put it back.
                if (t.onComplete != null)
                {
                    try
                    {
                        t.onComplete();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("Exception in tween OnComplete: " + e);
                    }
                }
                t.killed = true;
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Clear()
        {
            foreach (Tween t in tweens)
            {
                t.killed = true;
            }
            tweens.Clear();
        }

        // Puts the started tweens of a target back to their start values, latest first, and kills all of its tweens.
        internal static int Rewind(UnityEngine.Object target)
        {
            int count = 0;
            for (int i = tweens.Count - 1; i >= 0; i--)
            {
                Tween t = tweens[i];
                if (t.killed || !ReferenceEquals(t.target, target))
                {
                    continue;
                }
                if (t.started)
                {
                    t.Rewind();
                }
                t.killed = true;
                count++;
            }
            return count;
        }
    }

    public static class ShortcutExtensions
    {
        private static readonly System.Random random = new System.Random();

        private static Func<Vector3, float, Vector3> To(Vector3 end)
        {
            return (s, p) => p >= 1f ? end : new Vector3(
                s.x + (end.x - s.x) * p,
                s.y + (end.y - s.y) * p,
                s.z + (end.z - s.z) * p);
        }

        private static Vector3 X(float x)
        {
            return new Vector3(x, 0f, 0f);
        }

        // A tween of one number of the target: only that component is written, so tweens of the
        // other components can run beside it.
        private static Tweener Single(UnityEngine.Object target, float duration, Func<float> getter, Action<float> setter, float endValue)
        {
            return new Tweener(target, duration, () => X(getter()), v => setter(v.x), To(X(endValue)));
        }

        /// <summary>
        /// snapping is ignored by each shortcut that takes it; DOTween rounds the values to whole
        /// numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () => target.position, v => target.position = v, To(endValue));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Single(target, duration, () => target.position.y, v => target.position = new Vector3(target.position.x, v, target.position.z), endValue);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration, () => target.localPosition, v => target.localPosition = v, To(endValue));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Single(target, duration, () => target.localPosition.x, v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Single(target, duration, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () => target.localScale, v => target.localScale = v, To(endValue));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Single(target, duration, () => target.localScale.x, v => target.localScale = new Vector3(v, target.localScale.y, target.localScale.z), endValue);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Single(target, duration, () => target.localScale.y, v => target.localScale = new Vector3(target.localScale.x, v, target.localScale.z), endValue);
        }

        // Random offsets in x and y around the start position, ending exactly on it.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato,
            float randomness, bool snapping, bool fadeOut)
        {
            // vibrato and randomness are ignored and each frame picks a fresh random direction;
            // DOTween uses them to set how many shakes happen and how far their directions vary.
            return new Tweener(target, duration, () => target.position, v => target.position = v,
                (s, p) =>
                {
                    if (p >= 1f)
                    {
                        return s;
                    }
                    float amount = fadeOut ? strength * (1f - p) : strength;
                    double angle = random.NextDouble() * 2.0 * Math.PI;
                    return new Vector3(s.x + amount * (float)Math.Cos(angle), s.y + amount * (float)Math.Sin(angle), s.z);
                });
        }

        // Swings by punch around the start position with a fading amplitude, ending exactly on it.
        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato,
            float elasticity, bool snapping = false)
        {
            // elasticity is ignored; in DOTween it sets how far the punch swings back past the
            // start.
            return new Tweener(target, duration,
                () => new Vector3(target.anchoredPosition.x, target.anchoredPosition.y, 0f),
                v => target.anchoredPosition = new Vector2(v.x, v.y),
                (s, p) =>
                {
                    if (p >= 1f)
                    {
                        return s;
                    }
                    float f = (float)Math.Sin(p * Math.Max(vibrato, 1) * Math.PI) * (1f - p);
                    return new Vector3(s.x + punch.x * f, s.y + punch.y * f, 0f);
                });
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return new Tweener(target, duration,
                () => new Vector3(target.sizeDelta.x, target.sizeDelta.y, 0f),
                v => target.sizeDelta = new Vector2(v.x, v.y),
                To(new Vector3(endValue.x, endValue.y, 0f)));
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Single(target, duration, () => target.color.a, v => target.color = new Color(target.color.r, target.color.g, target.color.b, v), endValue);
        }

        public static int DORewind(this Transform target, bool includeDelay = true)
        {
            // includeDelay is ignored and the tweens are killed; DOTween's DORewind rewinds and
            // pauses them but keeps them, so they could be played again.
            return TweenManager.Rewind(target);
        }
    }
}
