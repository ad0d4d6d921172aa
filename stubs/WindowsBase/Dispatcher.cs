// Stand-in for WPF's System.Windows.Threading.Dispatcher (WindowsBase): only the members the project calls.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace System.Windows.Threading
{
    public enum DispatcherPriority
    {
        Background = 4,
        Normal = 9,
        Send = 10,
    }

    /// <summary>
    /// One dispatcher per thread: queued operations run on that thread, in the order they were queued,
    /// when the thread waits for one of them or runs the dispatcher's loop (<see cref="Run"/>).
    /// </summary>
    public sealed class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher current;

        private static readonly ConditionalWeakTable<Thread, Dispatcher> Dispatchers = new ConditionalWeakTable<Thread, Dispatcher>();

        private readonly Thread thread = Thread.CurrentThread;
        private readonly Queue<DispatcherOperation> queue = new Queue<DispatcherOperation>();
        private bool hasShutdownStarted;

        private Dispatcher()
        {
            Dispatchers.AddOrUpdate(thread, this);
        }

        public static Dispatcher CurrentDispatcher => current ??= new Dispatcher();

        /// <summary>The dispatcher of <paramref name="thread"/>; null when that thread never created one.</summary>
        public static Dispatcher FromThread(Thread thread) => Dispatchers.TryGetValue(thread, out var dispatcher) ? dispatcher : null;

        public Thread Thread => thread;

        public bool HasShutdownStarted => hasShutdownStarted;

        public DispatcherOperation BeginInvoke(Delegate method, DispatcherPriority priority)
        {
            var operation = new DispatcherOperation(this, method);
            Enqueue(operation);
            return operation;
        }

        public DispatcherOperation InvokeAsync(Action callback, DispatcherPriority priority) => BeginInvoke(callback, priority);

        /// <summary>
        /// Runs <paramref name="callback"/> on the dispatcher's thread and returns when it has run: at once on that thread, else
        /// after the dispatcher's thread has run it (an exception it throws is thrown here).
        /// </summary>
        public void Invoke(Action callback)
        {
            if (CheckAccess())
            {
                callback();
                return;
            }

            var operation = new DispatcherOperation(this, callback, keepsException: true);
            Enqueue(operation);
            operation.Wait();
            operation.ThrowIfFailed();
        }

        public bool CheckAccess() => Thread.CurrentThread == thread;

        /// <summary>Ends the dispatcher's loop; operations queued afterwards do not run.</summary>
        public void InvokeShutdown()
        {
            lock (queue)
            {
                hasShutdownStarted = true;
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>Runs the current thread's dispatcher loop until the dispatcher is shut down.</summary>
        public static void Run()
        {
            var dispatcher = CurrentDispatcher;
            while (true)
            {
                DispatcherOperation next;
                lock (dispatcher.queue)
                {
                    while (dispatcher.queue.Count == 0 && !dispatcher.hasShutdownStarted)
                    {
                        Monitor.Wait(dispatcher.queue);
                    }

                    if (dispatcher.hasShutdownStarted)
                    {
                        return;
                    }

                    next = dispatcher.queue.Dequeue();
                }

                next.Invoke();
            }
        }

        internal bool IsOwnThread => Thread.CurrentThread == thread;

        private void Enqueue(DispatcherOperation operation)
        {
            lock (queue)
            {
                queue.Enqueue(operation);
                Monitor.PulseAll(queue);
            }
        }

        /// <summary>
        /// Runs the queued operations up to and including <paramref name="operation"/>.
        /// </summary>
        internal void RunUntil(DispatcherOperation operation)
        {
            while (!operation.IsCompleted)
            {
                DispatcherOperation next;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        return;
                    }

                    next = queue.Dequeue();
                }

                next.Invoke();
            }
        }
    }

    public sealed class DispatcherOperation
    {
        private readonly Dispatcher dispatcher;
        private readonly Delegate method;
        private readonly bool keepsException;
        private readonly ManualResetEventSlim completed = new ManualResetEventSlim();
        private Exception exception;

        internal DispatcherOperation(Dispatcher dispatcher, Delegate method, bool keepsException = false)
        {
            this.dispatcher = dispatcher;
            this.method = method;
            this.keepsException = keepsException;
        }

        internal bool IsCompleted => completed.IsSet;

        internal void Invoke()
        {
            try
            {
                method.DynamicInvoke();
            }
            catch (Reflection.TargetInvocationException e) when (keepsException)
            {
                exception = e.InnerException;
            }
            finally
            {
                completed.Set();
            }
        }

        internal void ThrowIfFailed()
        {
            if (exception != null)
            {
                Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

        /// <summary>
        /// On the dispatcher's own thread the queue is worked off until this operation has run;
        /// another thread blocks until the dispatcher's thread has run it.
        /// </summary>
        public void Wait()
        {
            if (dispatcher.IsOwnThread)
            {
                dispatcher.RunUntil(this);
            }
            else
            {
                completed.Wait();
            }
        }
    }
}
