// Stand-in for WPF's System.Windows.Threading.Dispatcher (WindowsBase): only the members the project calls.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public enum DispatcherPriority
    {
        Normal = 9,
    }

    /// <summary>
    /// One dispatcher per thread: queued operations run on that thread, in the order they were queued,
    /// when the thread waits for one of them.
    /// </summary>
    public sealed class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher current;

        private readonly Thread thread = Thread.CurrentThread;
        private readonly Queue<DispatcherOperation> queue = new Queue<DispatcherOperation>();

        private Dispatcher()
        {
        }

        public static Dispatcher CurrentDispatcher => current ??= new Dispatcher();

        public DispatcherOperation BeginInvoke(Delegate method, DispatcherPriority priority)
        {
            var operation = new DispatcherOperation(this, method);
            lock (queue)
            {
                queue.Enqueue(operation);
            }

            return operation;
        }

        internal bool IsOwnThread => Thread.CurrentThread == thread;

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
        private readonly ManualResetEventSlim completed = new ManualResetEventSlim();

        internal DispatcherOperation(Dispatcher dispatcher, Delegate method)
        {
            this.dispatcher = dispatcher;
            this.method = method;
        }

        internal bool IsCompleted => completed.IsSet;

        internal void Invoke()
        {
            try
            {
                method.DynamicInvoke();
            }
            finally
            {
                completed.Set();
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
