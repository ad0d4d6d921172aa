/*
 * Gives MAUI and the app one dedicated main thread. Dispatch adds work to a queue that a single
 * background thread runs in order. InvokeAsync hands back the work's result or exception as a
 * task. DispatchDelayed and the timer wait off the main thread, then queue their work on it. An
 * exception from queued work is written to standard error, and the thread keeps running.
 */
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace OneApp.Start;

/// <summary>
/// The phone's main (UI) thread as the platform gives it to MAUI: one thread running the queued work in order;
/// delayed work and timers queue onto it.
/// </summary>
internal sealed class PhoneDispatcher : IDispatcher, IDispatcherProvider
{
    /// <summary>
    /// Dispatch always queues, even from the main thread, so such work runs after the current
    /// action finishes.
    /// </summary>
    private readonly BlockingCollection<Action> _queue = new();
    private readonly Thread _thread;

    public PhoneDispatcher()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "Main" };
        _thread.Start();
    }

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        _queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        // The action is queued only when the delay ends, so it runs after any work queued before
        // then.
        _ = Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    /// <summary>Runs the function on the main thread and gives its result.</summary>
    public Task<T> InvokeAsync<T>(Func<T> function)
    {
        // Continuations run asynchronously, so awaiting code does not resume inside the main
        // thread's loop and block it.
        var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() =>
        {
            try
            {
                result.SetResult(function());
            }
            catch (Exception e)
            {
                result.SetException(e);
            }
        });
        return result.Task;
    }

    private void Run()
    {
        foreach (var action in _queue.GetConsumingEnumerable())
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"[main thread] {e}");
            }
        }
    }

    private sealed class Timer(PhoneDispatcher dispatcher) : IDispatcherTimer
    {
        private System.Threading.Timer _timer;

        public TimeSpan Interval { get; set; }

        public bool IsRepeating { get; set; } = true;

        public bool IsRunning => _timer != null;

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            // A one-shot timer gets an infinite period, so it fires once, after Interval.
            _timer = new System.Threading.Timer(_ => dispatcher.Dispatch(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void OnTick()
        {
            // The timer stops before Tick is raised, so a handler that calls Start gets a fresh
            // timer.
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
