/*
 * Implements IDispatcher as a singleton export that forwards each call to the WPF Dispatcher
 * supplied by an IDispatcherProvider.
 */
using System.Windows.Threading;
using Galmeria.Phoenix.Composition;
using Thread = System.Threading.Thread;
using Galmeria.Phoenix.CommonUI.Support.Dispatcher;

namespace Galmeria.Phoenix.CommonUI;

[Export(typeof(IDispatcher), IsSingleton = true)]
public class DispatcherWrapper : IDispatcher
{
    private readonly IDispatcherProvider dispatcherProvider;

    [ImportingConstructor]
    public DispatcherWrapper(IDispatcherProvider dispatcherProvider)
    {
        this.dispatcherProvider = dispatcherProvider;
    }

    public void Invoke(Action action)
    {
        // Blocks the caller until the action has run on the dispatcher's thread.
        dispatcherProvider.UnderlyingDispatcher.Invoke(action);
    }

    public void InvokeAsync(Action action, DispatcherPriority priority)
    {
        // Queues the action and returns at once. The DispatcherOperation that WPF returns is
        // discarded.
        dispatcherProvider.UnderlyingDispatcher.InvokeAsync(action, priority);
    }

    public bool CheckAccess()
    {
        return dispatcherProvider.UnderlyingDispatcher.CheckAccess();
    }

    public IDispatcher FromThread(Thread thread)
    {
        // Always returns a new wrapper, never null, even when the thread has no WPF Dispatcher; in
        // that case Dispatcher.FromThread gives null.
        return new DispatcherWrapper(new ExplicitDispatcherProvider(System.Windows.Threading.Dispatcher.FromThread(thread)));
    }

    public void InvokeShutdown()
    {
        dispatcherProvider.UnderlyingDispatcher.InvokeShutdown();
    }
}
