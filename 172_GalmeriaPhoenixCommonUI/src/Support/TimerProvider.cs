/*
 * Creates a new DispatcherTimerWrapper per call, optionally with a dispatcher priority; like the
 * wrapper itself, each call throws InvalidOperationException unless it is made on a thread with a
 * dispatcher.
 */
using System;
using System.Windows.Threading;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(ITimerProvider), IsSingleton = false)]
    public class TimerProvider : ITimerProvider
    {
        public ITimer CreateDispatcherTimer(TimeSpan interval)
        {
            return new DispatcherTimerWrapper(interval);
        }

        public ITimer CreateDispatcherTimer(TimeSpan interval, DispatcherPriority priority)
        {
            return new DispatcherTimerWrapper(interval, priority);
        }
    }
}
