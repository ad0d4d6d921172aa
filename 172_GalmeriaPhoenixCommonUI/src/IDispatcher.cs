/*
 * Wrapper over WPF dispatching: synchronous invoke, asynchronous invoke at a priority, a thread
 * access check, lookup by thread, and shutdown.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace Galmeria.Phoenix.CommonUI
{
    public interface IDispatcher
    {
        void Invoke(Action action);

        void InvokeAsync(Action action, DispatcherPriority priority);

        bool CheckAccess();

        /// <summary>
        /// Returns the dispatcher wrapper for the given thread.
        /// </summary>
        IDispatcher FromThread(Thread thread);

        void InvokeShutdown();
    }
}
