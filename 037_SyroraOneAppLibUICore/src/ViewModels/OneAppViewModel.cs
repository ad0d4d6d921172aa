/*
 * Base view model that owns a set of subscriptions released on disposal and a command blocker
 * subject that starts as false.
 */
using ReactiveUI;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Lib.UI.Core.ViewModels;

public abstract class OneAppViewModel : ReactiveObject, IDisposable
{
    public CompositeDisposable Subscriptions { get; } = new();

    public BehaviorSubject<bool> CommandExecutionBlocker { get; } = new(false);
    private bool _disposed;
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// The _disposed flag makes repeated calls return early, and Subscriptions is disposed only
    /// when called with disposing true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        _disposed = true;
        if (disposing)
        {
            Subscriptions.Dispose();
        }
    }
}
