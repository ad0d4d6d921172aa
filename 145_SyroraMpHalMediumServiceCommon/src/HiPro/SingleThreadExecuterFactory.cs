using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;

namespace Syrora.MpHal.MediumService.Common.HiPro;

/// <summary>
/// Hands out one executer whose single worker thread runs every call in turn, so a native driver
/// that must stay on one thread is only ever called from that thread.
/// </summary>
public sealed class SingleThreadExecuterFactory : ISingleThreadExecuterFactory
{
    private readonly object sync = new object();
    private SingleThreadExecuter executer;

    public ISingleThreadExecuter GetOrCreate()
    {
        lock (sync)
        {
            return executer ??= new SingleThreadExecuter();
        }
    }

    public void Dispose()
    {
        lock (sync)
        {
            executer?.Dispose();
            executer = null;
        }
    }

    private sealed class SingleThreadExecuter : ISingleThreadExecuter
    {
        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly Thread thread;

        public SingleThreadExecuter()
        {
            thread = new Thread(() =>
            {
                foreach (var action in work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true, Name = nameof(SingleThreadExecuter) };
            thread.Start();
        }

        public T Invoke<T>(Func<T> func)
        {
            // Calls made on the worker thread itself run at once instead of waiting on themselves.
            if (Thread.CurrentThread == thread)
            {
                return func();
            }

            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception exception)
                    {
                        error = ExceptionDispatchInfo.Capture(exception);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }

            error?.Throw();
            return result;
        }

        public void Invoke(Action action) => Invoke<object>(() =>
        {
            action();
            return null;
        });

        public void Dispose()
        {
            work.CompleteAdding();
        }
    }
}
