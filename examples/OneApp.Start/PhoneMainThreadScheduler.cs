using System.Reactive.Concurrency;
using System.Reactive.Disposables;

namespace OneApp.Start;

/// <summary>
/// ReactiveUI's main-thread scheduler as the phone's platform gives it (Android: the main looper's handler): work runs
/// on the phone's main thread, at once when already there, otherwise queued behind the work already on it.
/// </summary>
internal sealed class PhoneMainThreadScheduler(PhoneDispatcher mainThread) : LocalScheduler
{
    public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
    {
        var due = Scheduler.Normalize(dueTime);
        if (due == TimeSpan.Zero && !mainThread.IsDispatchRequired)
            return action(this, state);

        var cancelled = new BooleanDisposable();
        var work = new SingleAssignmentDisposable();
        void Run()
        {
            if (!cancelled.IsDisposed)
                work.Disposable = action(this, state);
        }

        if (due == TimeSpan.Zero)
            mainThread.Dispatch(Run);
        else
            mainThread.DispatchDelayed(due, Run);
        return new CompositeDisposable(cancelled, work);
    }
}
