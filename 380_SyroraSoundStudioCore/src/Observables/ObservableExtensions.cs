using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;

namespace Syrora.SoundStudio.Observables
{
    /// <summary>
    /// Subscriptions that do not keep their target alive, and merging the observables of the items of a list.
    /// </summary>
    public static class ObservableExtensions
    {
        /// <summary>
        /// Subscribes without holding <paramref name="target"/>; once the target is collected the subscription ends.
        /// </summary>
        public static IDisposable SubscribeWeakly<T, TTarget>(this IObservable<T> source, TTarget target, Action<TTarget, T> onNext)
            where TTarget : class
        {
            var reference = new WeakReference<TTarget>(target);
            var subscription = new SingleAssignmentDisposable();
            subscription.Disposable = source.Subscribe(item =>
            {
                TTarget alive;
                if (reference.TryGetTarget(out alive))
                {
                    onNext(alive, item);
                }
                else
                {
                    subscription.Dispose();
                }
            });
            return subscription;
        }

        /// <summary>
        /// Merges the observable that <paramref name="selector"/> gives for each item of the list, following the items
        /// added to and removed from the list.
        /// </summary>
        public static IObservable<TValue> TrackedMerge<TItem, TValue>(this IReactiveList<TItem> list, Func<TItem, IObservable<TValue>> selector)
        {
            return Observable.Create<TValue>(observer =>
            {
                var subscriptions = new Dictionary<object, IDisposable>();
                var gate = new object();

                Action<TItem> add = item =>
                {
                    if (item == null || subscriptions.ContainsKey(item))
                    {
                        return;
                    }

                    subscriptions[item] = selector(item).Subscribe(value =>
                    {
                        lock (gate)
                        {
                            observer.OnNext(value);
                        }
                    });
                };

                Action sync = () =>
                {
                    var current = new HashSet<object>(list.Cast<object>().Where(i => i != null));
                    foreach (var gone in subscriptions.Keys.Where(k => !current.Contains(k)).ToList())
                    {
                        subscriptions[gone].Dispose();
                        subscriptions.Remove(gone);
                    }

                    foreach (var item in list.ToList())
                    {
                        add(item);
                    }
                };

                sync();
                var changes = list.Changed.Subscribe(_ => sync());
                return Disposable.Create(() =>
                {
                    changes.Dispose();
                    foreach (var subscription in subscriptions.Values)
                    {
                        subscription.Dispose();
                    }

                    subscriptions.Clear();
                });
            });
        }
        /// <summary>
        /// Collects the values into one list each time the source has been quiet for <paramref name="inactivity"/>.
        /// </summary>
        public static IObservable<IList<T>> BufferUntilInactive<T>(this IObservable<T> source, TimeSpan inactivity)
        {
            return Observable.Create<IList<T>>(observer =>
            {
                var shared = source.Publish().RefCount();
                return shared.Buffer(() => shared.Throttle(inactivity)).Where(b => b.Count > 0).Subscribe(observer);
            });
        }
    }
}
