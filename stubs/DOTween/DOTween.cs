// Stand-in for DOTween (DG.Tweening): only the members the game's scripts call. Tweens run on
// the engine stand-in's frames and simulated time, linearly from the value at their start.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Linear,
    }

    public enum RotateMode
    {
        Fast,
    }

    public class Tween
    {
        readonly Object target;
        readonly Func<Action<float>> begin;
        internal float delay;
        internal readonly float duration;
        TweenCallback onStart, onComplete;
        Action<float> apply;
        int frames;

        /// <summary>begin runs when the tween starts, reads the start value and gives the setter for a 0..1 progress.</summary>
        internal Tween(Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            Engine.ticks.Add(Step);
        }

        /// <summary>A tween whose target has been destroyed stops without a call or an error.</summary>
        bool Step()
        {
            if ((object)target != null && target == null) return false;
            float elapsed = ++frames * Time.deltaTime - delay;
            if (elapsed < -0.0001f) return true;
            if (apply == null)
            {
                onStart?.Invoke();
                apply = begin();
            }
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            apply(t);
            if (t < 1) return true;
            onComplete?.Invoke();
            return false;
        }

        public Tween SetDelay(float delay)
        {
            this.delay += delay;
            return this;
        }

        public Tween SetEase(Ease ease) => this;

        public Tween OnStart(TweenCallback action)
        {
            onStart = action;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }
    }

    /// <summary>Places its tweens in time: Append after what is already in it, Join together with the tween appended last.</summary>
    public class Sequence
    {
        float end, lastAppend;

        public Sequence Append(Tween tween)
        {
            lastAppend = end;
            return Join(tween);
        }

        public Sequence Join(Tween tween)
        {
            tween.delay += lastAppend;
            end = Math.Max(end, tween.delay + tween.duration);
            return this;
        }

        /// <summary>The tweens already run on their own from the frame they were made.</summary>
        public Sequence Play() => this;
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        public static Tween ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            new Tween(null, duration, () =>
            {
                var start = getter();
                return t =>
                {
                    var color = getter();
                    color.a = start.a + (endValue - start.a) * t;
                    setter(color);
                };
            });
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback) =>
            new Tween(null, 0, () => t => { }).SetDelay(delay).OnComplete(callback);
    }

    public static class ShortcutExtensions
    {
        static Tween To(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 endValue) =>
            new Tween(target, duration, () =>
            {
                var start = get();
                return t => set(Vector3.Lerp(start, endValue, t));
            });

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.localScale, v => target.localScale = v, endValue);

        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
            To(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue);

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () => target.position, v => target.position = v, endValue);

        public static Tween DOLocalMoveX(this Transform target, float endValue, float duration) =>
            new Tween(target, duration, () =>
            {
                float start = target.localPosition.x;
                return t => target.localPosition.x = start + (endValue - start) * t;
            });
    }
}
