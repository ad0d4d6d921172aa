using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;

namespace System.Reactive.Linq;

public static class Extensions
{
    /// <summary>
    /// Every source value switches to one inner stream and disposes the previous one. A true value
    /// resubscribes newStream even if the last value was also true. With no fallback, a false value
    /// silences output until a later true value.
    /// </summary>
    public static IObservable<TNew> SwitchStream<T, TNew>(
        this IObservable<T> source,
        Func<T, bool> predicate,
        IObservable<TNew> newStream,
        IObservable<TNew> fallbackStream = null)
    {
        return source
            .Select(value => predicate(value) ? newStream : (fallbackStream ?? Observable.Empty<TNew>()))
            .Switch();
    }

    /// <summary>
    /// Same switching rule, but the new stream is built from the value that triggered it.
    /// </summary>
    public static IObservable<TNew> SwitchStream<T, TNew>(
        this IObservable<T> source,
        Func<T, bool> predicate,
        Func<T, IObservable<TNew>> newStream,
        IObservable<TNew> fallbackStream = null)
    {
        return source
            .Select(value => predicate(value) ? newStream(value) : (fallbackStream ?? Observable.Empty<TNew>()))
            .Switch();
    }

    /// <summary>
    /// Both branches are built from the triggering value. This overload has no default, so
    /// fallbackStream must be supplied.
    /// </summary>
    public static IObservable<TNew> SwitchStream<T, TNew>(
        this IObservable<T> source,
        Func<T, bool> predicate,
        Func<T, IObservable<TNew>> newStream,
        Func<T, IObservable<TNew>> fallbackStream)
    {
        return source
            .Select(value => predicate(value) ? newStream(value) : fallbackStream(value))
            .Switch();
    }

    public static IObservable<Unit> Unitify<T>(this IObservable<T> stream)
    {
        return stream.Select(s => Unit.Default);
    }

    public static IObservable<T> WithValue<T>(this IObservable<T?> source) where T : struct
    {
        return source
            .Where(x => x.HasValue)
            .Select(x => x.Value);
    }

    public static IObservable<T> WithValue<T>(this IObservable<T> source) where T : class
    {
        return source
            .Where(x => x is not null)
            .Select(x => x!);
    }

    /// <summary>
    /// Tasks for different values may overlap, so results come out in completion order, not source
    /// order.
    /// </summary>
    public static IObservable<TResult> SelectAsync<T, TResult>(
        this IObservable<T> source,
        Func<T, Task<TResult>> selector)
    {
        return System.Reactive.Linq.Observable.SelectMany(source, selector);
    }

    /// <summary>
    /// The token passed to the selector is cancelled when the subscription is disposed.
    /// </summary>
    public static IObservable<TResult> SelectAsync<T, TResult>(
        this IObservable<T> source,
        Func<T, CancellationToken, Task<TResult>> selector)
    {
        return System.Reactive.Linq.Observable.SelectMany(source, selector);
    }

    public static IObservable<TResult> SelectAsync<T, TTaskResult, TResult>(
        this IObservable<T> source,
        Func<T, Task<TTaskResult>> selector,
        Func<T, TTaskResult, TResult> resultSelector)
    {
        return System.Reactive.Linq.Observable.SelectMany(source, selector, resultSelector);
    }

    public static IObservable<TResult> SelectAsync<T, TTaskResult, TResult>(
        this IObservable<T> source,
        Func<T, CancellationToken, Task<TTaskResult>> selector,
        Func<T, TTaskResult, TResult> resultSelector)
    {
        return System.Reactive.Linq.Observable.SelectMany(source, selector, resultSelector);
    }

    /// <summary>
    /// The condition is captured once, when the operator is built. It is not re-read for each
    /// element.
    /// </summary>
    public static IObservable<T> DoWhen<T>(this IObservable<T> source, bool condition, Action<T> action)
    {
        return source.Do(element =>
        {
            if (condition)
            {
                action(element);
            }
        });
    }

    /// <summary>
    /// Conditions for different items may run at the same time, so kept items can arrive out of
    /// source order.
    /// </summary>
    public static IObservable<T> WhereAsync<T>(
        this IObservable<T> source,
        Func<T, Task<bool>> condition)
    {
        return source.SelectMany(item =>
            System.Reactive.Linq.Observable.FromAsync(() => condition(item))
                .Where(shouldInclude => shouldInclude)
                .Select(_ => item));
    }

    /// <summary>
    /// Any exception from the selector is swallowed and becomes defaultValue, so the selector never
    /// ends the stream with an error.
    /// </summary>
    public static IObservable<TResult> TrySelect<T, TResult>(
        this IObservable<T> source,
        Func<T, TResult> selector,
        TResult defaultValue = null) where TResult : class
    {
        return source.Select(value =>
        {
            try
            {
                return selector(value);
            }
            catch
            {
                return defaultValue;
            }
        });
    }

    /// <summary>
    /// Throttles the stream N time after being unpaused
    /// </summary>
    public static IObservable<T> PauseThrottle<T>(this IObservable<T> source,
        IObservable<bool> pausedStream,
        TimeSpan delayFirstUnpaused,
        IScheduler scheduler
    ) => Observable.Create<T>(observer =>
    {
        // Replay last (when unpaused) data point
        var replayedStream = source.Replay(1);
        // Connecting here subscribes to the source once, right away. Values that arrive while
        // paused still update the replayed last value. The connection is disposed in Finally when
        // the subscriber leaves.
        var connection = replayedStream.Connect();

        // Each unpause resubscribes to the replay after delayFirstUnpaused, so the last value is
        // emitted again, even one seen during the pause, before live values follow. Pausing
        // switches to Never, which drops the inner subscription.
        return pausedStream // Whether or not we are pausing
            .StartWith(false) // Assume we are not pausing until the pausing stream says otherwise
            .DistinctUntilChanged() // Remove duplicate values in the pauses stream. This essentially converts it into a hot stream where we capture change events.
            .Select(paused => paused // True to pause, False to run
                ? Observable.Never<T>()
                : replayedStream.DelaySubscription(delayFirstUnpaused, scheduler)
            )
            .Switch()
            .Finally(connection.Dispose)
            .Subscribe(observer);
    });

    /// <summary>
    ///     Runs an asynchronous operation for each value and passes the value on once the operation has completed.
    /// </summary>
    /// <typeparam name="T">The type of the elements of input.</typeparam>
    /// <param name="source">Source sequence.</param>
    /// <param name="operation">The operation to await for each element of <paramref name="source" />.</param>
    /// <returns>
    ///     An observable sequence containing the source sequence elements after their operations have completed.
    /// </returns>
    public static IObservable<T> DoAsync<T>(this IObservable<T> source,
        Func<T, Task> operation) => source.SelectMany(async x =>
    {
        // Operations for different values may overlap, so values are passed on in completion
        // order, not source order.
        await operation(x);
        return x;
    });

    /// <summary>
    /// Pair the stream with the previous value. The initial state contains an empty previous value
    /// </summary>
    public static IObservable<(T? previous, T current)> PairWithPrevious<T>(this IObservable<T> source)
    {
        // The seed is (default, default), so the input 1, 2, 3 gives (default, 1), (1, 2), (2, 3).
        // For an unconstrained value type, T? is just T, so the first previous for int is 0, not
        // null.
        return source
            .Scan((previous: (T?)default, current: (T?)default), (acc, current) =>
                (acc.current, current));
    }

    /// <summary>
    /// Start the stream with a null value. Apply to nullable types
    /// </summary>
    public static IObservable<T?> StartWithNullValue<T>(this IObservable<T> source) where T : struct =>
            source.Select(z => new T?(z)).StartWith(new T?[1]);

    /// <summary>
    /// Start the stream with a null value. Apply to reference types
    /// </summary>
    public static IObservable<T?> StartWithNull<T>(this IObservable<T> source) where T : class =>
            source.Select(z => (T?)z!).StartWith(new T?[1]);

    /// <summary>
    /// Create a Synchronous unsubscribe version of FromEvent
    /// Since this the event handler is unsubscribed on the event publisher's thread, rather than the subscriber,
    /// this method is much safer to use over FromEvent which can have large delays
    /// </summary>
    public static IObservable<EventPattern<TEventArgs>> FromEventPatternSynchronous<TEventArgs>(
        Action<EventHandler<TEventArgs>> addHandler,
        Action<EventHandler<TEventArgs>> removeHandler)
    {
        // Every subscriber gets its own handler. The handler is removed inside Dispose, on
        // whichever thread disposes.
        return Observable.Create<EventPattern<TEventArgs>>(observer =>
        {
            // The delegate is kept in a local so that removeHandler receives the same instance
            // that was added. A new lambda would not detach the handler.
            EventHandler<TEventArgs> h = (sender, args) => observer.OnNext(new EventPattern<TEventArgs>(sender, args));
            addHandler(h);
            return Disposable.Create(() => removeHandler(h));
        });
    }

    /// <summary>
    /// Create a Synchronous unsubscribe version of FromEvent
    /// Since this the event handler is unsubscribed on the event publisher's thread, rather than the subscriber,
    /// this method is much safer to use over FromEvent which can have large delays
    /// Version for LegacyEvents
    /// </summary>
    public static IObservable<EventPattern<object>> FromEventPatternSynchronous(
        Action<EventHandler> addHandler,
        Action<EventHandler> removeHandler)
    {
        return Observable.Create<EventPattern<object>>(observer =>
        {
            // The non-generic EventHandler passes EventArgs, which is carried here typed as
            // object.
            EventHandler h = (sender, args) => observer.OnNext(new EventPattern<object>(sender, args));
            addHandler(h);
            return Disposable.Create(() => removeHandler(h));
        });
    }


    /// <summary>
    /// Add a trigger that can be used to "refresh" the stream, whenever it is fired.
    /// The trigger must be an event of type Unit, to signify that refreshing should happen
    /// </summary>
    public static IObservable<T> AddRefreshTrigger<T>(this IObservable<T> stream, IObservable<Unit> trigger)
    {
        // CombineLatest emits nothing until both inputs have a value. Without StartWith, no data
        // would flow before the first trigger. Each trigger then re-emits the latest stream value.
        return stream.CombineLatest(
            trigger.StartWith(Unit.Default),
            (streamData, _) => streamData
        );
    }

    /// <summary>
    /// Run a task "in the background" without wait or marking the fire-and-forget with a discard exclamation mark.
    /// This method will automatically catch and handle any exceptions
    /// </summary>
    public static IDisposable FireAndForget(this Task task, CompositeDisposable? cd = null, Action<Exception>? onError = null)
    {
        // Errors go only to onError. Without onError they are dropped, not rethrown. Disposing the
        // result stops observing but does not cancel the task.
        var handleErrorsTask = task.ToObservable().Subscribe(
            _ => { }, // Default path: Do nothing
            ex => onError?.Invoke(ex)); // Unhandled exception
        // Adding to cd ties the subscription lifetime to that container.
        cd?.Add(handleErrorsTask);
        return handleErrorsTask;
    }
}
