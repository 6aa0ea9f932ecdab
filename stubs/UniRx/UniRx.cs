// Stand-in for UniRx (Reactive Extensions for Unity): only the members the game's scripts call.
// Timers run on the engine stand-in's frames and simulated time, never the wall clock or another thread.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public struct Unit
    {
    }

    class Stream<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;

        public Stream(Func<IObserver<T>, IDisposable> subscribe) => this.subscribe = subscribe;

        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    class Observer<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action onCompleted;

        public Observer(Action<T> onNext, Action onCompleted = null)
        {
            this.onNext = onNext;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value) => onNext(value);

        public void OnCompleted() => onCompleted?.Invoke();

        public void OnError(Exception error) => throw error;
    }

    class Disposable : IDisposable
    {
        Action dispose;

        public Disposable(Action dispose) => this.dispose = dispose;

        public void Dispose()
        {
            dispose?.Invoke();
            dispose = null;
        }
    }

    public static class Observable
    {
        /// <summary>One value after that much game time.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => After(Engine.Frames((float)dueTime.TotalSeconds));

        /// <summary>One value after that many frames.</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount) => After(dueTimeFrameCount);

        static IObservable<long> After(int frames) => new Stream<long>(observer =>
        {
            bool live = true;
            int due = Time.frameCount + frames;
            Engine.ticks.Add(() =>
            {
                if (!live) return false;
                if (Time.frameCount < due) return true;
                observer.OnNext(0);
                observer.OnCompleted();
                return false;
            });
            return new Disposable(() => live = false);
        });

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) =>
            new Stream<T>(observer => source.Subscribe(new Observer<T>(v =>
            {
                if (predicate(v)) observer.OnNext(v);
            }, observer.OnCompleted)));

        public static IObservable<T> Take<T>(this IObservable<T> source, int count) => new Stream<T>(observer =>
        {
            int left = count;
            IDisposable upstream = null;
            upstream = source.Subscribe(new Observer<T>(v =>
            {
                if (left <= 0) return;
                observer.OnNext(v);
                if (--left > 0) return;
                observer.OnCompleted();
                upstream?.Dispose();
            }, observer.OnCompleted));
            if (left <= 0) upstream.Dispose();
            return upstream;
        });

        /// <summary>The stream ends when the component's object is destroyed.</summary>
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target) => new Stream<T>(observer =>
        {
            var upstream = source.Subscribe(observer);
            target.gameObject.OnDestroyed(() =>
            {
                upstream.Dispose();
                observer.OnCompleted();
            });
            return upstream;
        });

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new Observer<T>(onNext));

        /// <summary>The subscription is disposed when that object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            gameObject.OnDestroyed(disposable.Dispose);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable => disposable.AddTo(component.gameObject);

        /// <summary>One value per click; disposing removes the listener.</summary>
        public static IObservable<Unit> OnClickAsObservable(this Button button) => new Stream<Unit>(observer =>
        {
            UnityAction call = () => observer.OnNext(new Unit());
            button.onClick.AddListener(call);
            return new Disposable(() => button.onClick.RemoveListener(call));
        });
    }

    /// <summary>A subscriber gets the current value at once, then each change; the same value again is no change.</summary>
    public class BoolReactiveProperty : IObservable<bool>
    {
        readonly List<IObserver<bool>> observers = new List<IObserver<bool>>();
        bool value;

        public BoolReactiveProperty(bool initialValue) => value = initialValue;

        public bool Value
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                foreach (var observer in observers.ToArray()) observer.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<bool> observer)
        {
            observers.Add(observer);
            observer.OnNext(value);
            return new Disposable(() => observers.Remove(observer));
        }
    }
}
